using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The mesh slicer, the tube links, the mouse light and the held object.
public class SlicerLinksTests
{
    public SlicerLinksTests()
    {
        Frame.Reset();
    }

    static float Area(Vector3 a, Vector3 b, Vector3 c)
    {
        Vector3 u = b - a, v = c - a;
        return new Vector3(u.y * v.z - u.z * v.y, u.z * v.x - u.x * v.z, u.x * v.y - u.y * v.x).magnitude / 2;
    }

    // total area of the mesh's triangles, and of those lying in the cut plane x = k
    static void Areas(Mesh M, float k, out float all, out float cap)
    {
        Vector3[] V = M.vertices;
        int[] T = M.GetTriangles(0);
        all = cap = 0;
        for (int i = 0; i < T.Length; i += 3)
        {
            float A = Area(V[T[i]], V[T[i + 1]], V[T[i + 2]]);
            all += A;
            if (Mathf.Abs(V[T[i]].x - k) + Mathf.Abs(V[T[i + 1]].x - k) + Mathf.Abs(V[T[i + 2]].x - k) < 1e-4f)
                cap += A;
        }
    }

    [Fact]
    public void J125_Slicer_CutsAtSliceXAcrossTheBounds_CapsTheWholeCut_AndRestoresTheBaseMesh()
    {
        AOESlicer S = MechanismScene.Slicer();
        MeshFilter F = S.GetComponent<MeshFilter>();
        Mesh Base = F.sharedMesh;
        Frame.Tick();

        Mesh M = F.sharedMesh;
        Assert.Equal("Sliced Mesh", M.name);
        // SliceX 0.5 of 1.1 times the width from the -x side: x 0.05
        Assert.True(M.bounds.min == new Vector3(0.05f, -0.5f, -0.5f) && M.bounds.size == new Vector3(0.45f, 1, 1));
        float All, Cap;
        Areas(M, 0.05f, out All, out Cap);
        // the +x face, 0.45 of each side face, and a cap over the whole 1 x 1 cut
        Assert.Equal(1, Cap, 4);
        Assert.Equal(3.8f, All, 4);

        S.SliceX = 0;
        S.SliceY = 0;
        Frame.Tick();
        Assert.Same(Base, F.sharedMesh);

        S.SliceX = 0.3f;
        Frame.Tick();
        Assert.Equal(-0.17f, F.sharedMesh.bounds.min.x, 4);
        S.enabled = false;
        Assert.Same(Base, F.sharedMesh);
        S.enabled = true;
        Assert.Equal("Sliced Mesh", F.sharedMesh.name);
    }

    [Fact]
    public void J125_Slicer_KeepsAnAssignedBaseMesh_AndDestroysTheMeshItMadeBefore()
    {
        // the base mesh set before the slicer is enabled, as the inspector would
        AOESlicer S = MechanismScene.Slicer();
        MeshFilter F = S.GetComponent<MeshFilter>();
        S.enabled = false;
        Mesh Base = S.baseMesh = F.sharedMesh;
        S.enabled = true;
        Frame.Tick();
        Mesh First = F.sharedMesh;

        S.SliceX = 0.3f;
        Frame.Tick();
        Assert.True(First == null);
        Assert.Equal(-0.17f, F.sharedMesh.bounds.min.x, 4);
        S.SliceX = S.SliceY = 0;
        Frame.Tick();
        Assert.Same(Base, F.sharedMesh);
    }

    [Fact]
    public void J126_CosmeticLinks_BuildsSixVertexRingsThroughThePoints_ShortenedAtTheBend()
    {
        CosmeticLinks L = MechanismScene.Links(new Vector3(0, 1, 0), new Vector3(0, 1, 4), new Vector3(4, 1, 4));
        Frame.Tick();

        Mesh M = L.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal("Pipe Mesh", M.name);
        Assert.Equal("Pipe", L.GetComponent<MeshRenderer>().material.name);
        Vector3[] V = M.vertices;
        // local ring centres: both ends, and either side of the bend pulled back by a quarter turn of radius 0.5
        float Cut = (float)System.Math.PI / 8;
        Vector3[] Centres = { Vector3.zero, new Vector3(0, 0, 4 - Cut), new Vector3(Cut, 0, 4), new Vector3(4, 0, 4) };
        Assert.Equal(24, V.Length);
        for (int i = 0; i < 24; i++)
            Assert.Equal(0.5f, (V[i] - Centres[i / 6]).magnitude, 4);
        int[] T = M.GetTriangles(0);
        Assert.Equal(3 * 36, T.Length);
        Assert.All(T, t => Assert.InRange(t, 0, 23));

        // a straight run is not pulled back at its middle point
        L = MechanismScene.Links(new Vector3(0, 1, 0), new Vector3(0, 1, 2), new Vector3(0, 1, 4));
        Frame.Tick();
        V = L.GetComponent<MeshFilter>().sharedMesh.vertices;
        Assert.Equal(18, V.Length);
        for (int i = 0; i < 18; i++)
            Assert.Equal(0.5f, (V[i] - new Vector3(0, 0, 2 * (i / 6))).magnitude, 4);
    }

    [Fact]
    public void J127_MouseLight_FadesInOverASecondWhileTheMouseHits_AndOutAfter()
    {
        // the wall 10 ahead of the camera, hit 2 short of its centre
        Light Lamp = MechanismScene.Light().Target;
        Input.SetMousePosition(new Vector3(960, 540, 0));

        var Seen = new List<float>();
        for (int i = 0; i < 6; i++)
        {
            if (i == 3)
                Input.SetMousePosition(Vector3.zero);
            Frame.Tick(i == 0 ? 0.02f : 0.5f);
            Seen.Add(Lamp.intensity);
            if (i == 0)
                Assert.True(Lamp.transform.position == new Vector3(0, 0, 8));
            Assert.Equal(i < 5, Lamp.enabled);
        }
        Assert.Equal(new[] { 0, 2.5f, 5, 5, 2.5f, 0 }, Seen.Select(x => (float)System.Math.Round(x, 3)));
    }

    [Fact]
    public void J128_HoldMouse_KeepsTheHeldObjectAtTheWorldOffset()
    {
        // the torch held 1 above the hand
        HoldMouse H = MechanismScene.Hold();
        H.transform.position = new Vector3(1, 2, 3);
        H.transform.rotation = Quaternion.Euler(0, 90, 0);
        Frame.Tick();
        Assert.True(H.HoldInHand.transform.position == new Vector3(1, 3, 3));
        H.transform.position = new Vector3(-2, 0, 0);
        Frame.Tick();
        Assert.True(H.HoldInHand.transform.position == new Vector3(-2, 1, 0));
    }
}
