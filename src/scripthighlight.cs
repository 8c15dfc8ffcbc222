using System.Collections.Generic;
using System.Globalization;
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
            string[] P = Attr("Color").Split(',');
            Tint = new Color(Byte(P[0]), Byte(P[1]), Byte(P[2]));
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

    static float Byte(string s)
    {
        return float.Parse(s.Trim(), CultureInfo.InvariantCulture) / 255f;
    }
}
