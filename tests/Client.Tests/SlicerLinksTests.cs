using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class SlicerLinksTests
{
    ITestOutputHelper Out;
    public SlicerLinksTests(ITestOutputHelper o) { Out = o; Frame.Reset(); }

    // A unit cube centred on the origin, four vertices per face as an imported cube has.
    static Mesh Cube()
    {
        var V = new List<Vector3>();
        var T = new List<int>();
        int[][] N = { new[] { 1, 0, 0 }, new[] { -1, 0, 0 }, new[] { 0, 1, 0 }, new[] { 0, -1, 0 }, new[] { 0, 0, 1 }, new[] { 0, 0, -1 } };
        foreach (int[] n in N)
        {
            int b = V.Count;
            foreach (var (a, c) in new[] { (-1, -1), (-1, 1), (1, 1), (1, -1) })
            {
                // n's axis fixed at its sign, the other two axes at a, c
                float[] p = new float[3];
                int k = System.Array.FindIndex(n, x => x != 0);
                p[k] = n[k] * 0.5f; p[(k + 1) % 3] = a * 0.5f; p[(k + 2) % 3] = c * 0.5f;
                V.Add(new Vector3(p[0], p[1], p[2]));
            }
            T.AddRange(new[] { b, b + 1, b + 2, b, b + 2, b + 3 });
        }
        Mesh M = new Mesh();
        M.SetVertices(V);
        M.SetTriangles(T, 0);
        return M;
    }

    [Fact]
    public void Explore()
    {
        GameObject G = new GameObject("Tank");
        Mesh Base = Cube();
        G.AddComponent<MeshFilter>().sharedMesh = Base;
        AOESlicer S = G.AddComponent<AOESlicer>();
        Frame.Tick();
        Mesh M = G.GetComponent<MeshFilter>().sharedMesh;
        Out.WriteLine(M.name);
        Vector3[] v = M.vertices; int[] t = M.GetTriangles(0);
        for (int i = 0; i < v.Length; i++) Out.WriteLine(i + " " + v[i]);
        for (int i = 0; i < t.Length; i += 3) Out.WriteLine(t[i] + "," + t[i + 1] + "," + t[i + 2]);
        foreach (string s in Debug.Logged) if (!s.Contains("=") && !s.Contains("Triangle")) Out.WriteLine(s);
    }
}
