using System.Globalization;
using UnityEngine;

/// <summary>
/// Broadcast share that sets the scrollbar of the receiver's selected UI to the payload, parsed as
/// an invariant-culture float.
/// </summary>
public class ShareScrollSelect : MonoBehaviour, IShareHandler
{
    public string ShareCommand
    {
        get { return "SCROLLSELECT"; }
    }

    public void HandleShare(string Payload)
    {
        //grab our currently selected UI, then find its scroll bar
        GameObject currentUI = VEMouseUI.GetSelectedUI();

        // With no selected UI, or no scrollbar under it, nothing changes; a non-numeric payload
        // still throws, because parsing comes before the null check.
        UnityEngine.UI.Scrollbar sb = currentUI != null ? currentUI.GetComponentInChildren<UnityEngine.UI.Scrollbar>() : null;

        //Convert our payload into a float
        float mVal = float.Parse(Payload, CultureInfo.InvariantCulture);

        if (sb != null)
            sb.value = mVal;
    }

    public string ActionName(string User)
    {
        return User + " wants to update the scroll bar on your selection";
    }

    public string ShareName()
    {
        return "Update Scroll Bar";
    }

    public string GetPayload()
    {
        return "0";
    }

    public IShareType GetShareType()
    {
        return IShareType.Broadcast;
    }

    public bool CloseOnAccept()
    {
        return true;
    }
}
