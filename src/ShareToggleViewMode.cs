/*
 * Broadcasts a switch of the sub-camera view-all mode, flipping both the panel and the roaming
 * cameras on receipt.
 */
using UnityEngine;

public class ShareToggleViewMode : MonoBehaviour, IShareHandler {

    public SubCameraUI SCU;

    public string ShareCommand {
        get {
            return "TOGGLECAMVIEW";
        }
    }

    public string ActionName(string User) {
        return User + " would like to change view camera view mode";
    }

    public bool CloseOnAccept() {
        return false;
    }

    public string GetPayload() {
        // The payload content is ignored by HandleShare.
        return "0";
    }

    public IShareType GetShareType() {
        return IShareType.Broadcast;
    }

    public void HandleShare(string Payload) {
        // Both calls toggle, so receiving the share twice returns to the starting mode; UI and
        // camera mode are flipped together to keep them matching.
        SCU.ToggleViewAllMode();
        SCU.Roaming.SwitchViewMode();
    }

    public string ShareName() {
        return "Toggle View All Cameras Mode";
    }
}
