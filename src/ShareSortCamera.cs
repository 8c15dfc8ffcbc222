/*
 * Broadcasts a camera reorder to the Roaming camera list. The payload is "UP" or "DOWN" and an
 * index; the receiver refreshes every sub-camera's sort index before applying the move.
 */
using System;
using UnityEngine;

public class ShareSortCamera : MonoBehaviour, IShareHandler {

    public RoamingCameras Roaming;

    public string ShareCommand {
        get {
            return "SORTCAMERA";
        }
    }

    public string ActionName(string User) {
        return User + " would like to sort a camera";
    }

    public bool CloseOnAccept() {
        return false;
    }

    /// <summary>
    /// Sends a fixed request: move the camera at index 0 down.
    /// </summary>
    public string GetPayload() {
        //Format: UP/DOWN,Index
        return "DOWN,0";
    }

    public IShareType GetShareType() {
        return IShareType.Broadcast;
    }

    public void HandleShare(string Payload) {
        //Ensure all indexs are up to date
        foreach (RoamingCameras.SubCamera SC in Roaming.cameras) {
            // Needs every sub-camera to have a SortCanvas with a SortButtons component.
            SC.SortCanvas.GetComponent<SortButtons>().UpdateIndex();
        }
        //Split payload into its component
        string[] Splits = Payload.Split(',');
        // A first field other than "UP" or "DOWN" is ignored; a missing or non-numeric index makes
        // the lookup or int.Parse throw.
        if (Splits[0] == "DOWN") {
            Roaming.SortCameraDown(int.Parse(Splits[1]));
        } else if (Splits[0] == "UP") {
            Roaming.SortCameraUp(int.Parse(Splits[1]));
        }

    }

    public string ShareName() {
        return "Sort Camera";
    }
}
