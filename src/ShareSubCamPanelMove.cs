/*
 * Broadcasts the sub-camera panel's offset and applies a received offset to both the panel and its
 * roaming cameras. The payload is "x,y", written and read with the invariant culture so the
 * decimal point is always '.'.
 */
using System;
using System.Globalization;
using UnityEngine;

public class ShareSubCamPanelMove : MonoBehaviour, IShareHandler {

    public SubCameraUI SubCamPanel;
    public string ShareCommand {
        get {
            return "MOVESUBCAMS";
        }
    }

    public string ActionName(string User) {
        return User + " would like to move the sub-camera panel";
    }

    public bool CloseOnAccept() {
        return false;
    }

    public string GetPayload() {
        // Invariant formatting matters because the fields are comma-separated; (12.5, -3) becomes
        // "12.5,-3", whereas a comma decimal separator would split into extra fields.
        return string.Format(CultureInfo.InvariantCulture, "{0},{1}", SubCamPanel.Offset.x, SubCamPanel.Offset.y);
    }

    public IShareType GetShareType() {
        return IShareType.Broadcast;
    }

    public void HandleShare(string Payload) {
        string[] Pos = Payload.Split(',');
        // The same pair is written to the panel and to Roaming so the two offsets stay equal;
        // fewer than two fields throws on the index.
        SubCamPanel.Offset = new Vector2(float.Parse(Pos[0], CultureInfo.InvariantCulture), float.Parse(Pos[1], CultureInfo.InvariantCulture));
        SubCamPanel.Roaming.Offset = new Vector2(float.Parse(Pos[0], CultureInfo.InvariantCulture), float.Parse(Pos[1], CultureInfo.InvariantCulture));
    }

    public string ShareName() {
        return "Move SubCam Panel";
    }
}
