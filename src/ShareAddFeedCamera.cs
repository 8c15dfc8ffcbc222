/*
 * Broadcast share that requests a security feed camera. The receiver passes the payload unchanged
 * to SubCameraUI.AddFeedCamera, and the sender's payload is the fixed "0".
 */
using UnityEngine;

public class ShareAddFeedCamera : MonoBehaviour, IShareHandler
{
    public SubCameraUI SCU;

    public string ShareCommand
    {
        get { return "ADDFEED"; }
    }

    public void HandleShare(string Payload)
    {
        SCU.AddFeedCamera(Payload);
    }

    public string ActionName(string User)
    {
        return User + " would like to add a sub-camera";
    }

    public string ShareName()
    {
        return "Add Security Feed Camera";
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
