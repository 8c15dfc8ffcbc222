/*
 * Broadcasts a caption and shows it on receipt as a waitforclick script step with a Caption
 * argument.
 */
using System;
using UnityEngine;

public class ShareWaitForClick : MonoBehaviour, IShareHandler {

    public string ShareCommand {
        get {
            return "WAITFORCLICK";
        }
    }

    public void HandleShare(string Payload) {
        // Trailing whitespace and line breaks are dropped before the caption is used.
        Payload = Payload.TrimEnd();
        // Argument names and values are paired by position, so both arrays must have the same
        // length.
        ScriptQueue.AssembleScript("waitforclick", new string[1] { "Caption" }, new string[1] { Payload });
    }

    public string ActionName(string User) {
        return User + " would like to show you a caption";
    }

    public string ShareName() {
        return "Show a caption";
    }

    public string GetPayload() {
        return "Click Next to proceed";
    }

    public IShareType GetShareType() {
        return IShareType.Broadcast;
    }

    public bool CloseOnAccept() {
        return false;
    }
}
