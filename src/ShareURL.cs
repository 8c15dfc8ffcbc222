/*
 * Lets a user send a web link to the group and opens received links. GetPayload shows a text popup
 * and registers HandleText, which sends "SHARE^URL^" plus the entered text itself, so the returned
 * payload is empty. HandleShare records the text for ActionName and opens it only if it parses as
 * an absolute http or https address.
 */
using System;
using UnityEngine;

public class ShareURL : MonoBehaviour, IShareHandler {

    public PopupTextEntry PopupText;

    private string URL = "http://www.google.com.au";
    public string ShareCommand {
        get {
            return "URL";
        }
    }

    public void HandleShare(string Payload) {
        // Stored before validation, so ActionName shows the received text even when it is
        // rejected.
        URL = Payload;
        Uri Link;
        // Surrounding whitespace is trimmed before parsing; relative links and other schemes such
        // as ftp or file are refused.
        if (Payload != null && Uri.TryCreate(Payload.Trim(), UriKind.Absolute, out Link) && (Link.Scheme == Uri.UriSchemeHttp || Link.Scheme == Uri.UriSchemeHttps)) {
            Application.OpenURL(Link.AbsoluteUri);
        } else {
            Debug.LogError("Error: URL format is incorrect");
        }
    }

    public string ActionName(string User) {
        return User + " would like to share a document/web link: " + URL;
    }

    public string ShareName() {
        return "Send A URL";
    }

    public string GetPayload() {
        PopupText.PopupAt(-250, -500, PopupTextEntry.AppearOnSide.left, PopupText.gameObject.transform.GetChild(0).gameObject, "Enter a URL:","http://www.google.com.au");
        PopupText.TextHandler = new PopupTextEntry.HandleTextEntry(HandleText);
        return string.Empty; //Load up the menu
    }

    public IShareType GetShareType() {
        return IShareType.URL;
    }

    public bool CloseOnAccept() {
        return false;
    }

    public void HandleText(string text) {
        // Goes straight to the connection with group argument -1 instead of through the normal
        // share payload.
        CollabConnection.Instance.SendTextMessageToGroup("SHARE^URL^" + text, -1);
    }
}
