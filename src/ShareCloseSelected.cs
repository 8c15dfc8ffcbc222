using UnityEngine;

public class ShareCloseSelected : MonoBehaviour, IShareHandler
{
    //This is the command the user before the payload is sent (at the same time, we're going to append some stuff)
    public string ShareCommand
    {
        get { return "CLOSESELECTED"; }
    }

    //This is the "CODE" for the command received
    public void HandleShare(string Payload)
    {
        // The payload is ignored, and the same closeselected script is always queued.
        ScriptQueue.AddScript("<closeselected />");

    }

    //This is the description of the action that would
    public string ActionName(string User)
    {
        // Unlike the other handlers, this text leaves out the sender's name.
        return "Close the currently selected asset window";
    }

    //This is the shared button name
    public string ShareName()
    {
        return "Close Window";
    }

    //This is the payload when another user has clicked a share button
    public string GetPayload()
    {
        return "0";
    }

    //Decides which CollabConnection function to call, AddShareButton or AddUserShareButton
    //this is what determines the sender variable
    public IShareType GetShareType()
    {
        return IShareType.Broadcast;

    }

    //If this share is anonymous, trust it an return true
    public bool CloseOnAccept()
    {
        return false;
    }
}
