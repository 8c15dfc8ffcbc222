/*
 * Broadcasts a new size for the sub-camera screens by writing the payload number into
 * Roaming.CamScreenSize.
 */
using UnityEngine;

public class ShareSubCamResize : MonoBehaviour, IShareHandler {

    public RoamingCameras Roaming;
    public string ShareCommand {
        get {
            return "RESIZESUBCAMS";
        }
    }

    public string ActionName(string User) {
        return User + " would like to Resize the sub-camera panel";
    }

    public bool CloseOnAccept() {
        return false;
    }

    public string GetPayload() {
        // The outgoing value is the fixed "0".
        return "0";
    }

    public IShareType GetShareType() {
        return IShareType.Broadcast;
    }

    public void HandleShare(string Payload) {
        // Parsed with the current culture, unlike the other camera shares; a non-number throws.
        Roaming.CamScreenSize = float.Parse(Payload);
    }

    public string ShareName() {
        return "Resize SubCam Panel";
    }
}
