/*
 * Shares the main camera's pose and moves the receiver's camera to it. The payload is "x,y,z |
 * qx,qy,qz,qw", both parts written with the invariant culture. The receiver parses the two parts,
 * calls UpdatePosition on the OrbitalCamera that parents the main camera, then passes the pose to
 * BroadcastHandler.
 */
using System;
using System.Globalization;
using UnityEngine;

public class ShareUpdateCamera : MonoBehaviour, IShareHandler {

    public string ShareCommand {
        get {
            return "UPDATECAMERA";
        }
    }

    public string ActionName(string User) {
        return User + " wants to update your camera to a specific position";
    }

    public bool CloseOnAccept() {
        return false;
    }

    public string GetPayload() {
        //Get the position and orientation of the current camera
        string Position, LookDirection;

        Vector3 p = Camera.main.transform.position;
        Quaternion d = Camera.main.transform.rotation;

        Position = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", p.x, p.y, p.z);
        LookDirection = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", d.x, d.y, d.z, d.w);
        // The spaces around '|' survive the split but are allowed by float.Parse, which accepts
        // surrounding whitespace, so "3 " still reads as 3.
        return "UPDATECAMERA^" + Position + " | " + LookDirection;
    }

    public IShareType GetShareType() {
        return IShareType.User;
    }

    public void HandleShare(string Payload) {
        string[] PosDir = Payload.Split('|');
        string[] PosSplit = PosDir[0].Split(',');
        string[] DirSplit = PosDir[1].Split(',');

        Vector3 Pos = new Vector3(float.Parse(PosSplit[0], CultureInfo.InvariantCulture), float.Parse(PosSplit[1], CultureInfo.InvariantCulture), float.Parse(PosSplit[2], CultureInfo.InvariantCulture));
        // Components are read in x, y, z, w order to match GetPayload; fewer than four throws on
        // the index.
        Quaternion Dir = new Quaternion(float.Parse(DirSplit[0], CultureInfo.InvariantCulture), float.Parse(DirSplit[1], CultureInfo.InvariantCulture), float.Parse(DirSplit[2], CultureInfo.InvariantCulture), float.Parse(DirSplit[3], CultureInfo.InvariantCulture));
        // The main camera must have a parent carrying OrbitalCamera, or O is null and the next
        // call throws.
        OrbitalCamera O = Camera.main.transform.parent.GetComponent<OrbitalCamera>();
        // UpdatePosition runs before the new target is passed on.
        O.UpdatePosition();
        BroadcastHandler.UpdateCameraTarget(Pos,Dir);
    }

    public string ShareName() {
        return "Update Camera Position";
    }
}
