/*
 * Broadcasts a vision-mode name and applies it on receipt by queuing a visionmode script step
 * named by the payload.
 */
using System.Security;
using UnityEngine;

public class ShareVisionMode : MonoBehaviour, IShareHandler {

    public string ShareCommand {
        get {
            return "VISIONMODE";
        }
    }

    public string ActionName(string User) {
        return User + " would like to set your vision mode";
    }

    public bool CloseOnAccept() {
        return false;
    }

    public string GetPayload() {
        // Sends the fixed name "None".
        return "None"; //Get from the Icon menu
    }

    public IShareType GetShareType() {
        return IShareType.Broadcast;
    }

    public void HandleShare(string Payload) {
        //Perform a ScriptQueue Operation
        string Script = "<visionmode Name=\"" + SecurityElement.Escape(Payload) + "\" />";
        // The payload is XML-escaped before being placed in the Name attribute, so quotes cannot
        // end the attribute early.
        ScriptQueue.AddScript(Script);
    }

    public string ShareName() {
        return "Set Vision Mode";
    }
}
