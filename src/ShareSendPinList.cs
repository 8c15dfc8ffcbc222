/*
 * Builds and reads a list of pinned shared variables. GetPayload walks the pins held by PUI and,
 * for each one, finds the nearest Identity on the pin's object or one of its ancestors. It then
 * asks the core's DynamicServerSource for the property's address and appends an
 * "objectName,propName,address,format,ARDIID" record, with records separated by ';' after the
 * "SENDPINLIST^" prefix. HandleShare splits received text on ';' and then ',', looks each property
 * up as "object.property", and pins it again through PUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShareSendPinList : MonoBehaviour, IShareHandler {

    public PinnedUI PUI;

    public string ShareCommand {
        get {
            return "SENDPINLIST";
        }
    }

    public string ActionName(string User) {
        return User + " is asking to send you a list of pins";
    }

    public bool CloseOnAccept() {
        return true;
    }

    public string GetPayload() {
        List<PinnedUI.MyPin> Pins = PUI.GetList();
        //Make a list
        string Data = "SENDPINLIST^";
        foreach (PinnedUI.MyPin P in Pins) {
            Identity ThisID = P.Var.gameObject.GetComponent<Identity>();
            // The loop body is empty; all the work is in the iterator, which climbs one parent per
            // step until an Identity is found or the root has been passed, leaving ThisID null.
            for (GameObject G = P.Var.gameObject; ThisID == null && G != null; G = (G.transform.parent != null ? G.transform.parent.gameObject : null), ThisID = (G != null ? G.GetComponent<Identity>() : null)) {
            }
            if (ThisID != null) {
                //For this, all properties must be first in the hierarchical list
                DynamicServerSource DSS = DataCore.GetCore().GetComponent<DynamicServerSource>();
                if (DSS != null) {
                    string Address = DSS.GetAddressForProperty(P.Var);
                    // A pin with no server address is left out of the payload entirely, so the
                    // receiver never sees it.
                    if (Address == string.Empty) {
                        continue;
                    }
                    Data += P.Var.gameObject.name + "," + P.Var.Name;
                    Data = Data  + "," + Address + "," + P.Var.Format + "," +ThisID.ARDIID;
                    Data = Data + ";";
                }
            }
        }
        // Drops the separator after the last record. With no usable pins, Data stays
        // "SENDPINLIST^" and nothing is removed.
        if (Data.EndsWith(";")) {
            Data = Data.Remove(Data.Length-1);
        }
        Debug.Log("Sending Share List: " + Data);
        return Data;
    }

    public IShareType GetShareType() {
        return IShareType.User;
    }

    public void HandleShare(string Payload) {
        //Split by ;
        string[] Pins = Payload.Split(';');

        foreach (string P in Pins) {
            string[] CompSplit = P.Split(',');
            // Only the first two fields (object name and property name) are used on receipt;
            // address, format and ARDIID are carried but not read here.
            if (CompSplit.Length > 1) {
                //First is the go, second is the property.
                string Src = CompSplit[0] + "." + CompSplit[1];
                IAttribute A = InteractionSystem.GetProp(Src);
                // If the looked-up attribute is not a SharedVariable, the cast yields null and
                // that null is what reaches AddTag.
                SharedVariable SV = A as SharedVariable;
                PUI.AddTag(SV);
                
            } else {
                Debug.LogError("Error: Pin Format is incorrect");
            }
        }
    }

    public string ShareName() {
        return "Send Pin List";
    }
}
