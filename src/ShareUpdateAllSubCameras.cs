/*
 * Sends the position, rotation and parent name of every perspective sub-camera and recreates those
 * cameras on receipt. Each camera is written as "x,y,z|qx,qy,qz,qw|Parent" and cameras are
 * separated by ';'. HandleShare turns the "pip" option on, then adds one roaming camera per
 * well-formed entry, resolving the parent by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ShareUpdateAllSubCameras : MonoBehaviour, IShareHandler {

    public RoamingCameras RC;

    public string ShareCommand {
        get {
            return "SHARECAMERAS";
        }
    }

    public string ActionName(string User) {
        return User + " would like to share a set of sub-cameras";
    }

    public bool CloseOnAccept() {
        return false;
    }

    public string GetPayload() {
        //Payload Format: #POS|#ROT|ParentName
        string UpdateString = "SHARECAMERAS^";
        foreach (RoamingCameras.SubCamera SC in RC.cameras) {
            // Only perspective sub-cameras are sent; other types are skipped.
            if (SC.CamType == RoamingCameras.SubCameraType.Perspective) {
                string Position = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", SC.Cam.transform.position.x, SC.Cam.transform.position.y, SC.Cam.transform.position.z);
                // Rotation is sent as raw quaternion components, e.g. a camera at (1,2,3) with no
                // rotation under "Room" gives "1,2,3|0,0,0,1|Room;".
                string LookDirection = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", SC.Cam.transform.rotation.x, SC.Cam.transform.rotation.y, SC.Cam.transform.rotation.z, SC.Cam.transform.rotation.w);
                string Parent = string.Empty;
                if (SC.Cam.transform.parent != null) {
                    Parent = SC.Cam.transform.parent.name;
                } else {
                    // The literal "null" marks an unparented camera and is matched on receipt.
                    Parent = "null";
                }
                UpdateString = UpdateString + Position + "|" + LookDirection + "|" + Parent + ";";
            }
        }
        UpdateString.Remove(UpdateString.Length-1,1);
        return UpdateString;
    }

    public IShareType GetShareType() {
        return IShareType.User;
    }

    public void HandleShare(string Payload) {
        // Turns the "pip" option on before any camera is added.
        IconToolbar.SetOption("pip", true);
        string[] Cams = Payload.Split(';');
        foreach (string C in Cams) {
            string[] Splits = C.Split('|');
            // Entries with fewer than three parts, such as the empty piece after a trailing ';',
            // are skipped.
            if (Splits.Length >= 3) {
                Vector3 Position = ScriptStep.ParseVector3(Splits[0]);
                Quaternion Rotation = ScriptStep.ParseQuaternion(Splits[1]);
                GameObject Parent = null;
                if (Splits[2] != "null") {
                    // The parent is looked up by name, so with duplicate names the lookup decides
                    // which object is used.
                    Parent = VEAssetHierarchy.Find(Splits[2], null);
                }
                RC.AddCamera(Position, Rotation, Parent);
            }
        }
    }

    public string ShareName() {
        return "Share All Sub-cameras";
    }
}
