using System;
using UnityEngine;

public class ShareSelectPoint : MonoBehaviour, IShareHandler {

    public string ShareCommand {
        get {
            return "SELECTPOINT";
        }
    }

    public string ActionName(string User) {
        return User + " wants to show you a selected item value";
    }

    public bool CloseOnAccept() {
        return false;
    }

    public string GetPayload() {
        return string.Empty;
    }

    public IShareType GetShareType() {
        return IShareType.Broadcast;
    }

    /// <summary>
    /// Payload is "PropName,GameObjectName"; fewer than two fields throws on the index, and no
    /// matching property leaves the selection as it is.
    /// </summary>
    public void HandleShare(string Payload) {
        string[] PayloadData = Payload.Split(','); //Get the name of the component and the game object name
        string PropName = PayloadData[0];
        string GameObjectName = PayloadData[1];
        

        GameObject UI = VEMouseUI.GetSelectedUI();
        GameObject ValuesUI = UI.GetComponent<NewUIMode>().Values;
        UIItemSelect select = ValuesUI.GetComponentInChildren<UIItemSelect>();
        //Find the property
        NewUIMode.PropLinks p = UI.GetComponent<NewUIMode>().PropertiesToUpdate.Find(x => x.Name == PropName && x.G.name == GameObjectName);
        if (p == null)
            return;

        // The selectable row is the parent of the property's text object, so that parent is what
        // gets selected.
        GameObject Row = p.T.transform.parent.gameObject;

        select.SetSelection(Row);
    }

    public string ShareName() {
        return "Show Selected Point";
    }
}
