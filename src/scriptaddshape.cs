/*
 * Builds a new object for the addshape step. Only Shape="Cube" is built: any other shape logs a
 * warning and adds nothing. The object is named from Name and is placed from Position when that
 * attribute is non-empty. It gets a cube mesh built in code, a renderer and a box collider.
 */
using UnityEngine;

// <addshape Shape="Cube" Name="…" Position="x,y,z" />: creates a primitive in the scene.
public class scriptaddshape : ScriptStep
{
    public override void Begin()
    {
        if (Attr("Shape") != "Cube")
        {
            Debug.LogWarning("addshape: unknown shape " + Attr("Shape"));
            return;
        }
        GameObject G = new GameObject(Attr("Name"));
        if (Attr("Position") != string.Empty)
            G.transform.position = ParseVector3(Attr("Position"));
        G.AddComponent<MeshFilter>().sharedMesh = CubeMesh();
        G.AddComponent<MeshRenderer>();
        G.AddComponent<BoxCollider>();
    }

    // A unit cube around the origin
    static Mesh CubeMesh()
    {
        Mesh M = new Mesh();
        M.name = "Cube";
        Vector3[] V = new Vector3[8];
        for (int i = 0; i < 8; i++)
            V[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
        M.vertices = V;
        M.SetTriangles(new int[] {
            0, 2, 1, 1, 2, 3,   4, 5, 6, 5, 7, 6,
            0, 1, 4, 1, 5, 4,   2, 6, 3, 3, 6, 7,
            0, 4, 2, 2, 4, 6,   1, 3, 5, 3, 7, 5 }, 0);
        M.RecalculateBounds();
        M.RecalculateNormals();
        return M;
    }
}
