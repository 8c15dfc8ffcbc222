using System.Collections.Generic;
using UnityEngine;

// <highlight Target="name or #id" Color="r,g,b" />: tints the target's materials (0-255, yellow by default).
public class scripthighlight : ScriptStep
{
    // Colour of each tinted material before the first highlight
    internal static Dictionary<Material, Color> Original = new Dictionary<Material, Color>();

    public override void Begin()
    {
        GameObject G = Target();
        if (G == null)
            return;
        Color Tint = Color.yellow;
        if (Attr("Color") != string.Empty)
        {
            Vector3 C = ParseVector3(Attr("Color")) * (1f / 255f);
            Tint = new Color(C.x, C.y, C.z);
        }
        foreach (Renderer R in G.GetComponentsInChildren<Renderer>())
        foreach (Material M in R.materials)
        {
            if (M == null)
                continue;
            if (!Original.ContainsKey(M))
                Original[M] = M.GetColor("_Color");
            M.SetColor("_Color", Tint);
        }
    }
}
