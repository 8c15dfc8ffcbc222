using UnityEngine;

/// <summary>
/// Broadcast share that ends a broadcast. The payload is a session ID, and a receiver resets
/// BroadcasterID to -1 only when the ID matches its current broadcaster.
/// </summary>
public class ShareCancelBroadcast : MonoBehaviour, IShareHandler
{
    public string ShareCommand
    {
        get { return "CANCELBROADCAST"; }
    }

    public void HandleShare(string Payload)
    {
        // int.Parse throws on a non-numeric payload.
        int userid =int.Parse( Payload);
        if (userid == CollabConnection.Instance.BroadcasterID)
        {
            CollabConnection.Instance.BroadcasterID = -1;
        }
    }

    public string ActionName(string User)
    {
        return User + " would like to cancel their broadcast";
    }

    public string ShareName()
    {
        return "Cancel Broadcast";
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
