using UnityEngine;

// <visionmode Name="…" />: records the vision mode (nothing in the scene renders one yet).
public class scriptvisionmode : ScriptStep
{
    public static string Mode = "None";

    public override void Begin()
    {
        Mode = Attr("Name");
        Debug.Log("Vision mode: " + Mode);
    }
}
