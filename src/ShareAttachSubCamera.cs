using UnityEngine;

/// <summary>
/// Broadcast share that attaches a roaming sub-camera to an asset. The payload is
/// "cameraIndex,assetName"; the receiver finds that camera's SortButtons and selects the named
/// asset in slot 0.
/// </summary>
public class ShareAttachSubCamera : MonoBehaviour, IShareHandler
{
    public RoamingCameras Roaming;

    public string ShareCommand
    {
        get { return "ATTACHSUBCAM"; }
    }

    public void HandleShare(string Payload)
    {
        //Take the payload
        string[] mVals = Payload.Split(',');

        //Fetch the camera controller
        int camNum = int.Parse(mVals[0]);

        // camNum indexes Roaming.cameras directly, so it must be a valid index, and mVals needs a
        // second field.
        SortButtons sb = Roaming.cameras[camNum].SortCanvas.GetComponent<SortButtons>();

        //Set the select on this thing
       sb.SelectObject(0, mVals[1]);
    }

    public string ActionName(string User)
    {
        return User + " would like to attach a sub-camera to another asset";
    }

    public string ShareName()
    {
        return "Attach SubCam to Asset";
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
