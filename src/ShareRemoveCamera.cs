using UnityEngine;

/// <summary>
/// Broadcast share that removes a roaming sub-camera. The payload is parsed as an integer and
/// passed to RemoveCamera, and int.Parse throws on non-numeric text.
/// </summary>
public class ShareRemoveCamera : MonoBehaviour, IShareHandler
{
    public RoamingCameras roaming;

    public string ShareCommand
    {
        get { return "REMOVECAMERA"; }
    }

    public void HandleShare(string Payload)
    {
        //Take the payload

        roaming.RemoveCamera(int.Parse(Payload));
    }

    public string ActionName(string User)
    {
        return User + " would like to remove a sub-camera";
    }

    public string ShareName()
    {
        return "Remove Camera";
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
