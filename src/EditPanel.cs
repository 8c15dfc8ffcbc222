/*
 * Routes the edit panel's buttons to the editor. Most buttons switch the EditorMode controller to
 * a mode. The animating and appearance buttons first copy the selected object's Identity ARDIID
 * into InterScene, along with the builder's AroundAsset and the ARDIServer's URL and credentials,
 * and then load another scene. Tooltip shows or hides a tooltip panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditPanel : MonoBehaviour
{
    public EditorMode EditController;

    public OptimisedEnvBuild Builder;
    public GameObject TTControl;

    //Keep the tooltip up at least as long as the mouse has been over the button
    float LastChange = -1;

    public void StartMoving()
    {
        EditController.SetMode(EditorMode.EditingMode.Translate);
    }

    public void StartAnimating()
    {
        InterScene S = InterScene.Get();

        // All InterScene fields are set before LoadLevel, so they are already filled in when the
        // scene changes.
        S.FocusAsset = EditController.UserInterface.GetSelection().GetComponent<Identity>().ARDIID;
        S.AssetNumber = Builder.AroundAsset;

        //Get server info
        ARDIServer A = DataCore.GetCore().GetComponent<ARDIServer>();
        S.ServerURL = A.WebServerURL;
        S.Username = A.Username;
        S.Password = A.Password;

        Application.LoadLevel("ModelTweak");
    }

    public void StartChangeAppearance()
    {
        InterScene S = InterScene.Get();

        S.FocusAsset = EditController.UserInterface.GetSelection().GetComponent<Identity>().ARDIID;
        S.AssetNumber = Builder.AroundAsset;

        //Get server info
        ARDIServer A = DataCore.GetCore().GetComponent<ARDIServer>();
        S.ServerURL = A.WebServerURL;
        S.Username = A.Username;
        S.Password = A.Password;

        Application.LoadLevel("ModelAppearance");
    }

    public void StartRelocating()
    {
        EditController.SetMode(EditorMode.EditingMode.Relocate);
    }

    public void Tooltip(string S)
    {
        // A non-empty string shows the panel with that text and records the frame's time.
        if (S != string.Empty)
        {
            TTControl.SetActive(true);
            Text T = TTControl.GetComponentInChildren<Text>();
            T.text = S;
            LastChange = Time.time;
        }
        if (S == string.Empty)
        {
            // Time.time does not change within a frame. So if the tooltip was shown earlier in
            // this same frame, an empty string leaves it visible instead of hiding it.
            if (LastChange == Time.time)
                return;
            TTControl.SetActive(false);
        }
    }

    public void StartScaling()
    {
        EditController.SetMode(EditorMode.EditingMode.Scale);
    }

    public void StartRotating()
    {
        EditController.SetMode(EditorMode.EditingMode.Rotate);
    }

    public void StartLinking()
    {
        EditController.SetMode(EditorMode.EditingMode.Connect);
    }

    public void StartCopying()
    {
        EditController.SetMode(EditorMode.EditingMode.Copy);
    }

    public void StopEditing()
    {
        // The editor's changes are reverted before the mode drops back to None. SaveEditing
        // follows the same order but saves instead.
        EditController.Revert();
        EditController.SetMode(EditorMode.EditingMode.None);
    }

    public void SaveEditing()
    {
        EditController.Save();
        EditController.SetMode(EditorMode.EditingMode.None);
    }
}
