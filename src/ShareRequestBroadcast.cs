using UnityEngine;

/// <summary>
/// User-targeted share by which a user asks to broadcast to this client. The sender's payload is
/// its own session ID. The receiver clears interaction, stores that ID as BroadcasterID and sends
/// CONFIRMBROADCAST with the same ID to the group, so the requester's ShareConfirmBroadcast handler
/// sets IsBroadcasting.
/// </summary>
public class ShareRequestBroadcast : MonoBehaviour, IShareHandler
{
    private string Username = null;

    public string ShareCommand
    {
        get { return "REQUESTBROADCAST"; }
    }

    public void HandleShare(string Payload)
    {
        //Handle a broadcast request from a user to broadcast to yourself. (this client)
        
        VEMouseUI.Interact(null);
        
        // BroadcasterID is set before the confirmation is sent, so the message carries the parsed
        // ID.
        CollabConnection.Instance.BroadcasterID = int.Parse(Payload);

        CollabConnection.Instance.SendTextMessageToGroup("CONFIRMBROADCAST^"+CollabConnection.Instance.BroadcasterID, -1);

    }

    public string ActionName(string User)
    {
        Username = User;
        return User + " is requesting to broadcast to you";
    }

    public string ShareName()
    {
        return "Broadcast to Anyone";
    }

    public string GetPayload()
    {
        Debug.Log("Sending request to broadcast on SessionID: " + CollabConnection.GetSessionID());
        return "REQUESTBROADCAST^" + CollabConnection.GetSessionID();
    }

    public IShareType GetShareType()
    {
        return IShareType.User;
    }


    public bool CloseOnAccept()
    {
        return true;
    }
}
