using UnityEngine;

// <selectasset Target="name or #id" />: the target becomes the selection and its window opens.
public class scriptselectasset : ScriptStep
{
    public override void Begin()
    {
        GameObject G = Target();
        if (G != null && VEMouseUI.Instance != null)
            VEMouseUI.Instance.Select(G, "Values", true);
    }
}
