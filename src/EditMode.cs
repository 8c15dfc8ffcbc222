using UnityEngine;

//Component we attach to maintain state
public class EditMode : MonoBehaviour, EscapableAction {

    Camera OldCamera;
    public GameObject EditModeBase;
    /// <summary>
    /// Leaves edit mode, then unregisters so escape does not call this again.
    /// </summary>
    public void Escaped()
    {
        End();

        Escapable.RemoveEscapable(this);
    }

    public void Begin()
    {
        // The camera is cached before it is turned off, because Camera.main only finds active
        // cameras. End depends on this reference.
        OldCamera = Camera.main;
        //Turn off original camera
        OldCamera.gameObject.SetActive(false);

        //Make edit mode base active
        EditModeBase.SetActive(true);

        //Setup escape
        Escapable.AddEscapable(this, true);
    }

    public void Begin(GameObject G)
    {
        // Same set-up as Begin().
        OldCamera = Camera.main;
    //Turn off original camera
    OldCamera.gameObject.SetActive(false);

    //Make edit mode base active
    EditModeBase.SetActive(true);

    //Setup escape
    Escapable.AddEscapable(this, true);

        ObjectSelectionUI U = EditModeBase.GetComponentInChildren<ObjectSelectionUI>();
        // The first child of EditModeBase must carry the Camera used for selection.
        U.Select(G, EditModeBase.transform.GetChild(0).GetComponent<Camera>());
    }

    /// <summary>
    /// Begin must have run first, or OldCamera is null.
    /// </summary>
    public void End()
    {
        EditModeBase.SetActive(false);
        //We assume this will only ever appear over this single scene
        OldCamera.gameObject.SetActive(true);
    }
}
