using UnityEngine;
using UnityEngine.UI;

// Confirmation popup: PopupAt shows the panel with its "Message" text; the "OK" and "Cancel"
// buttons hide it and hand the answer to ClickHandler.
public class PopupConfirm : MonoBehaviour
{
    public delegate void HandleConfirmResponse(Result r);
    public enum AppearOnSide { left }
    public enum Result { OK, Cancel }

    public HandleConfirmResponse ClickHandler;

    bool wired;

    public void PopupAt(int x, int y, AppearOnSide side, GameObject anchor, string message)
    {
        gameObject.SetActive(true);
        GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        transform.Find("Message").GetComponent<Text>().text = message;

        if (!wired)
        {
            wired = true;
            transform.Find("OK").GetComponent<Button>().onClick.AddListener(() => Respond(Result.OK));
            transform.Find("Cancel").GetComponent<Button>().onClick.AddListener(() => Respond(Result.Cancel));
        }
    }

    // The handler runs while the buttons can still be found under the popup
    void Respond(Result r)
    {
        ClickHandler(r);
        gameObject.SetActive(false);
    }
}
