using UnityEngine;

public class ShareSelectAsset : MonoBehaviour, IShareHandler
{
    public string ShareCommand
    {

        //Payload here is going to be the object name for the final object
        get { return "SelectAsset"; }
    }

    public void HandleShare(string Payload)
    {
        //be sure to use scriptqueue rather than executes. This should make it thread safe? (not sure)
        ScriptQueue.AddScript("<selectasset Target=\"" + System.Security.SecurityElement.Escape(Payload) + "\" />");
    }

    public string ActionName(string User)
    {
        return User + " would like to show you a specific asset";
    }

    public string ShareName()
    {
        return "Share Selected Information";
    }

    public string GetPayload()
    {
        //We're going to get the name of the selected
        //game object and send the command with this name.
        GameObject currentSelected = VEMouseUI.Instance.GetSelection();

        Identity id = currentSelected != null ? currentSelected.GetComponent<Identity>() : null;

        Debug.Log("Object name is: " + (currentSelected != null ? currentSelected.name : string.Empty));

        //If we have an identity component, use that. If not use the obj name, this is the very strong preference
        if (id != null)
            return "SelectAsset^#" + id.ARDIID;
        else
        {
            string oname = string.Empty;
            if (currentSelected != null)
                oname = currentSelected.name;


            // With nothing selected, this sends an empty name.
            return "SelectAsset^" + oname;
        }
    }

    //Decides which CollabConnection function to call, AddShareButton or AddUserShareButton
    //this is what determines the sender variable
    public IShareType GetShareType()
    {
        return IShareType.Asset;
    }

    //If this share is anonymous, trust it an return true
    public bool CloseOnAccept()
    {
        return false;
    }
}
