/*
 * Shares the current selection and, on receipt, frames and selects that asset through two queued
 * script steps. The payload is "#" plus the ARDIID when the selection has an Identity, otherwise
 * the plain object name.
 */
using System;
using System.Security;
using UnityEngine;

public class ShareShowAsset : MonoBehaviour, IShareHandler {

    public string ShareCommand {
        get {
            return "SHOWASSET";
        }
    }

    public void HandleShare(string Payload) {
        // Escaping keeps quotes and angle brackets in the payload from breaking out of the XML
        // attribute in the script text below.
        string Target = SecurityElement.Escape(Payload);
        // The perspective step is queued before the select step, so the view moves to the target
        // before it is selected.
        ScriptQueue.AddScript("<perspective Target=\"" + Target + "\" />");
        ScriptQueue.AddScript("<selectasset Target=\"" + Target + "\" />");
    }

    public string ActionName(string User) {
        return User + " would like to show you a specific asset";
    }

    public string ShareName() {
        return "Show a Selected Asset";
    }

    public string GetPayload() {
        GameObject Selected = VEMouseUI.Instance.GetSelection();
        // With nothing selected there is no Identity and an empty name is sent.
        Identity id = Selected != null ? Selected.GetComponent<Identity>() : null;
        Debug.Log("Object name is: " + (Selected != null ? Selected.name : string.Empty));
        // The "#" prefix tells an ARDIID apart from a name, e.g. ARDIID 42 gives "SHOWASSET^#42".
        if (id != null)
            return "SHOWASSET^#" + id.ARDIID;
        else {
            string Name = string.Empty;
            if (Selected != null) {
                Name = Selected.name;
            }
            return "SHOWASSET^" + Name;
        }
    }

    public IShareType GetShareType() {
        return IShareType.Asset;
    }

    public bool CloseOnAccept() {
        return false;
    }
}
