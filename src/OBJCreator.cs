using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// Builds a GameObject tree from Wavefront OBJ text: faces before any "o"/"g" line form the
// root's mesh, each "o"/"g" group becomes a child part of that name with its own mesh.
// Polygons are fanned into triangles; texture/normal indices and materials are ignored.
public class OBJCreator
{
    public static GameObject CreateFromText(string S, string Name, bool AddColliders)
    {
        List<Vector3> Verts = new List<Vector3>();
        GameObject Root = new GameObject();
        Root.name = Name;
        GameObject Part = Root;
        List<int> Faces = new List<int>();

        foreach (string Raw in S.Split('\n'))
        {
            string[] T = Raw.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (T.Length == 0)
            {
                continue;
            }
            if (T[0] == "v" && T.Length > 3)
            {
                Verts.Add(new Vector3(F(T[1]), F(T[2]), F(T[3])));
            }
            else if (T[0] == "f")
            {
                // "a", "a/b", "a/b/c" or "a//c"; negative indices count back from the last vertex
                for (int i = 3; i < T.Length; i++)
                {
                    Faces.Add(Index(T[1], Verts.Count));
                    Faces.Add(Index(T[i - 1], Verts.Count));
                    Faces.Add(Index(T[i], Verts.Count));
                }
            }
            else if ((T[0] == "o" || T[0] == "g") && T.Length > 1)
            {
                AddMesh(Part, Verts, Faces, AddColliders);
                Part = new GameObject();
                Part.name = Raw.Trim().Substring(2).Trim();
                Part.transform.SetParent(Root.transform, false);
                Faces = new List<int>();
            }
        }
        AddMesh(Part, Verts, Faces, AddColliders);
        return Root;
    }

    internal static float F(string S)
    {
        return float.Parse(S, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    static int Index(string S, int Count)
    {
        int I = int.Parse(S.Split('/')[0], CultureInfo.InvariantCulture);
        return I < 0 ? Count + I : I - 1;
    }

    // Gives G a mesh of the listed triangles (indices into All), keeping only the vertices they use
    internal static void AddMesh(GameObject G, List<Vector3> All, List<int> Triangles, bool AddCollider)
    {
        if (Triangles.Count == 0)
        {
            return;
        }
        Dictionary<int, int> Map = new Dictionary<int, int>();
        List<Vector3> Verts = new List<Vector3>();
        int[] Tris = new int[Triangles.Count];
        for (int i = 0; i < Triangles.Count; i++)
        {
            if (!Map.ContainsKey(Triangles[i]))
            {
                Map[Triangles[i]] = Verts.Count;
                Verts.Add(All[Triangles[i]]);
            }
            Tris[i] = Map[Triangles[i]];
        }
        Mesh M = new Mesh();
        M.name = G.name;
        M.vertices = Verts.ToArray();
        M.SetTriangles(Tris, 0);
        M.RecalculateNormals();
        M.RecalculateBounds();
        G.AddComponent<MeshFilter>().sharedMesh = M;
        G.AddComponent<MeshRenderer>().material = new Material();
        if (AddCollider)
        {
            G.AddComponent<MeshCollider>().sharedMesh = M;
        }
    }
}
