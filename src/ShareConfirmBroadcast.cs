using UnityEngine;

/// <summary>
/// Broadcast share that confirms a broadcast. The payload is the session ID of the user allowed to
/// broadcast, and only the client whose own session ID matches sets IsBroadcasting.
/// ShareRequestBroadcast's handler sends this command with the requester's ID.
/// </summary>
public class ShareConfirmBroadcast : MonoBehaviour, IShareHandler
{
    private string Username = null;

    public string ShareCommand
    {
        get { return "CONFIRMBROADCAST"; }
    }

    public void HandleShare(string Payload)
    {
        if (int.Parse(Payload) == CollabConnection.GetSessionID())
        {
            CollabConnection.Instance.IsBroadcasting = true;
        }
    }

    public string ActionName(string User)
    {
        Username = User;
        return User + " is confirming your broadcast";
    }

    public string ShareName()
    {
        return "Broadcast Request";
    }

    public string GetPayload()
    {
        Debug.Log("Sending request to broadcast on SessionID: " + CollabConnection.GetSessionID());
        // The payload carries this client's own session ID.
        return "CONFIRMBROADCAST^" + CollabConnection.GetSessionID();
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
