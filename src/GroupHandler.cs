/*
 * Drives the new-group button. OnClick reopens a text popup, and the entered text goes to
 * HandleGroupChange. A name longer than three characters is handed to CollabConnection.AddGroup.
 * Anything else shows the shared confirm popup reshaped into a one-button error, and HandleConfirm
 * restores the popup's Yes/Cancel layout once it is answered.
 */
using UnityEngine;
using UnityEngine.UI;

public class GroupHandler : MonoBehaviour 
{
	public PopupTextEntry PopupText;
	public CollabConnection CollabUI;
    public PopupConfirm PopupConf;


    public void OnClick()
	{
		// Switching the popup off and on again makes its disable and enable handlers run even when
		// it is already visible.
		PopupText.gameObject.SetActive(false);
		PopupText.gameObject.SetActive(true);

        PopupText.PopupAt(-650, 250, PopupTextEntry.AppearOnSide.left, gameObject, "Enter a new Group Name:", "Group Name Here");
        PopupText.TextHandler = new PopupTextEntry.HandleTextEntry(HandleGroupChange);

    }



    public void HandleGroupChange(string Name)
    {

        // Only names of four or more characters pass, e.g. "Ops" is rejected and "Crew" is sent.
        if (Name != string.Empty && Name.Length > 3)
        {
            //Create a new group
            CollabConnection.AddGroup(Name);
        }
        else
        {

            PopupConf.PopupAt(-650, 250, PopupConfirm.AppearOnSide.left, gameObject, "Error: The group name you have entered is invalid.");


            // Because the confirm popup is shared, its OK button is relabelled and moved and
            // Cancel is hidden to form a single-button error; HandleConfirm undoes this.
            Transform[] kids = PopupConf.transform.GetComponentsInChildren<Transform>();

            GameObject Cancel = null;
            GameObject OkObj = null;
            foreach (Transform T in kids)
            {
                if (T.name == "Cancel")
                    Cancel = T.gameObject;
                if (T.name == "OK")
                    OkObj = T.gameObject;
            }

            if (OkObj != null) {
                Text OkTxt = OkObj.GetComponentInChildren<Text>();
                OkTxt.text = "OK";

                RectTransform rect = OkObj.GetComponent<RectTransform>();

                Vector2 Pos= rect.anchoredPosition;
                Pos.x = -120;
                rect.anchoredPosition = Pos;

            }

            if (Cancel != null)
            {
                Cancel.SetActive(false);
            }

            PopupConf.ClickHandler = new PopupConfirm.HandleConfirmResponse(HandleConfirm);

        }
    }


    /// <summary>
    /// Whatever the result, OK becomes "Yes" at x -56.2 and Cancel is shown again, so later users
    /// of the popup see the two-button form.
    /// </summary>
    public void HandleConfirm(PopupConfirm.Result result)
    {
        Transform[] kids = PopupConf.transform.GetComponentsInChildren<Transform>();

        GameObject Cancel = null;
        GameObject OkObj = null;
        foreach (Transform T in kids)
        {
            if (T.name == "Cancel")
                Cancel = T.gameObject;
            if (T.name == "OK")
                OkObj = T.gameObject;
        }
        if (OkObj != null)
        {
            Text OkTxt = OkObj.GetComponentInChildren<Text>();
            OkTxt.text = "Yes";

            RectTransform rect = OkObj.GetComponent<RectTransform>();

            Vector2 Pos = rect.anchoredPosition;
            Pos.x = -56.2f;
            rect.anchoredPosition = Pos;

        }

        if (Cancel != null)
        {
            Cancel.SetActive(true);
        }

    }
}
