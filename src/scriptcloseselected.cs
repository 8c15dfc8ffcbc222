using UnityEngine;

// <closeselected />: closes the selected asset's window.
public class scriptcloseselected : ScriptStep
{
    public override void Begin()
    {
        GameObject UI = VEMouseUI.GetSelectedUI();
        if (UI != null)
            UI.SetActive(false);
    }
}
