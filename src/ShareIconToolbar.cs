using UnityEngine;

/// <summary>
/// Broadcast share whose receivers toggle their icon toolbar; the handler ignores the fixed "0"
/// payload.
/// </summary>
public class ShareIconToolbar : MonoBehaviour, IShareHandler
{
    public IconToolbar ICT;

    public string ShareCommand
    {
        get { return "TOGGLETOOLBAR"; }
    }

    public void HandleShare(string Payload)
    {
        ICT.Toggle();
    }

    public string ActionName(string User)
    {
        return User + " would like to toggle the Icon Toolbar";
    }

    public string ShareName()
    {
        return "Toggle Icon Toolbar";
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
        return false;
    }
}
