/*
 * Undoes scripthighlight for the target and everything under it. Each material recorded in
 * scripthighlight.Original gets its colour back and loses its entry, so a later highlight records
 * it afresh.
 */
using UnityEngine;

// <unhighlight Target="name or #id" />: gives the target's materials back their colour.
public class scriptunhighlight : ScriptStep
{
    public override void Begin()
    {
        GameObject G = Target();
        if (G == null)
            return;
        foreach (Renderer R in G.GetComponentsInChildren<Renderer>())
        foreach (Material M in R.materials)
        {
            Color C;
            if (M != null && scripthighlight.Original.TryGetValue(M, out C))
            {
                M.SetColor("_Color", C);
                scripthighlight.Original.Remove(M);
            }
        }
    }
}
