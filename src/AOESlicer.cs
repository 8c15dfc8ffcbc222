/*
 * Cuts the object's mesh with a plane whose normal is +X, placed at a fraction of the mesh bounds,
 * drops the geometry behind the plane and caps the opening. UpdateSlice flags each base vertex,
 * then rebuilds submesh 0 triangle by triangle: kept vertices are appended once and cut points are
 * appended per triangle. It then triangulates the cut points in the plane's (y, z) coordinates
 * with MIConvexHull's Delaunay triangulation to form the cap. The result is put on the MeshFilter
 * as a new mesh while baseMesh is kept for RestoreMesh, and OnEnable, Start and Update decide when
 * a rebuild runs.
 */
using System.Collections.Generic;
using UnityEngine;
public class AOESlicer : MonoBehaviour
{
    public AreaOfEffect[] AOEs;
    public Mesh baseMesh;
    /// <summary>
    /// Fractions of the mesh bounds, each scaled by 1.1, that place the knife point; 0 puts it at
    /// bounds.min and about 0.909 at bounds.max.
    /// </summary>
    public float SliceX = 0.5f;
    public float SliceY = 0.5f;
    public float SliceZ = 0.5f;

    /// <summary>
    /// Slice values of the last build; they start at 0, so the first Update after baseMesh is set
    /// rebuilds when SliceX or SliceY is non-zero.
    /// </summary>
    float LastSliceX;
    float LastSliceY;
    float LastSliceZ;
    /// <summary>
    /// One flag per baseMesh vertex, with the same indexing, set when the vertex is not on the
    /// plane's positive side; rebuilt by each slice.
    /// </summary>
    bool[] Trimmed;
    /// <summary>
    /// Mesh made by the last slice and owned by this component; UpdateSlice destroys it before
    /// assigning its successor.
    /// </summary>
    Mesh SlicedMesh;

    void RestoreMesh()
    {
        // Nothing to restore until Start or the inspector has set baseMesh.
        if (null != baseMesh)
        {
            MeshFilter mf = gameObject.GetComponent<MeshFilter>();
            mf.sharedMesh = baseMesh;
        }
    }

    void UpdateSlice()
    {
        if (null == baseMesh)
            return;

        // SliceX and SliceY both at zero means no cut, and the base mesh goes back on the filter.
        if (0.0f == SliceX && 0.0f == SliceY)
        {
            RestoreMesh();
            return;
        }

        LastSliceX = SliceX;
        LastSliceY = SliceY;
        LastSliceZ = SliceZ;

        int[] tri = baseMesh.GetTriangles(0);
        Vector3[] verticies = baseMesh.vertices;
        // Knife point = bounds.min + 1.1 × Slice × bounds size, per axis; e.g. min x -1, size x 2,
        // SliceX 0.5 gives x = -1 + 1.1 = 0.1. Only knife.x shapes the cut, since the plane's
        // normal is +X.
        Vector3 knife = new Vector3(baseMesh.bounds.size.x * 1.1f * SliceX, baseMesh.bounds.size.y * 1.1f * SliceY, baseMesh.bounds.size.z * 1.1f * SliceZ);
            knife += baseMesh.bounds.min;

        // The plane has normal +X through the knife. Points with x <= knife.x are on its back side.
        Plane Knife = new Plane(new Vector3(1.0f, 0.0f, 0.0f), knife);

        Debug.Log("Cutting Model Along Knife Edge @ " + Knife.normal + ", " + Knife.distance);

        Trimmed = new bool[verticies.Length];
        for (int i = 0, c = verticies.Length; i < c; i++)
        {
            // GetSide is true only strictly on the normal's side, so vertices lying exactly on the
            // plane are trimmed too.
            if (false == Knife.GetSide(verticies[i]))
                Trimmed[i] = true;
        }

        // Logs every vertex with its flag; has no effect on the build.
        int j = 0;
        foreach (Vector3 V in verticies)
        {
            Debug.Log(j + " = " + V + " - " + Trimmed[j]);
            j++;
        }

        //construct a new vertex list, making sure not to duplicate any verticies
        List<Color> Colors = new List<Color>();
        // Indices into newVertex of the cut points, gathered for the cap triangulation.
        List<int> IntersectedIds = new List<int>();
        // Maps a baseMesh vertex index to its index in newVertex, so a kept vertex shared by
        // several triangles is emitted once; only kept vertices are ever added.
        Dictionary<int, int> NewIDs = new Dictionary<int, int>();
        // Colors gets one entry for each entry appended here, keeping the two lists the same
        // length for SetVertices and SetColors.
        List<Vector3> newVertex = new List<Vector3>();
        List<int> newTriangles = new List<int>();

        // Reads only submesh 0 and picks a case per triangle by how many of its corners are
        // trimmed.
        for (int i = 0, c = tri.Length; i < c; i += 3)
        {
            int v0 = tri[i + 0];
            int v1 = tri[i + 1];
            int v2 = tri[i + 2];

            int trimCount = 0;
            if (Trimmed[v0])
                trimCount++;
            if (Trimmed[v1])
                trimCount++;
            if (Trimmed[v2])
                trimCount++;

            if (3 == trimCount)
            {
                //triangle entirely trimmed! Ignore it!
                Debug.Log("Triangle Eliminated!");
                continue;
            }
            else if (0 == trimCount)
            {
                //triangle not effected, just copy it
                Debug.Log("Triangle Copied!");
                // trimCount is 0 in this branch, so t is 0; the red channel marks the case (1 for
                // two trimmed corners, 0.5 for one).
                float t = ((float)trimCount / 3.0f);

                if (false == NewIDs.ContainsKey(v0))
                {
                    newVertex.Add(verticies[v0]);
                    Colors.Add(new Color(t, 0.0f, 0.0f, 1.0f));
                    NewIDs.Add(v0, newVertex.Count - 1);
                }

                if (false == NewIDs.ContainsKey(v1))
                {
                    newVertex.Add(verticies[v1]);
                    Colors.Add(new Color(t, 0.0f, 0.0f, 1.0f));
                    NewIDs.Add(v1, newVertex.Count - 1);
                }

                if (false == NewIDs.ContainsKey(v2))
                {
                    newVertex.Add(verticies[v2]);
                    Colors.Add(new Color(t, 0.0f, 0.0f, 1.0f));
                    NewIDs.Add(v2, newVertex.Count - 1);
                }

                //use the EXISTING Vertex IDs!
                newTriangles.Add(NewIDs[v0]);
                newTriangles.Add(NewIDs[v1]);
                newTriangles.Add(NewIDs[v2]);
            }
            else if (2 == trimCount)
            {
                //triangle needs to be traced!
                Debug.Log("Triangle Lost Two Points");

                // Rotates the corners so v0New is the single kept vertex, which keeps the winding;
                // at most one of the two tests fires.
                int v0New = v0;
                int v1New = v1;
                int v2New = v2;
                if (false == Trimmed[v1])
                {
                    v0New = v1;
                    v1New = v2;
                    v2New = v0;
                }
                if (false == Trimmed[v2])
                {
                    v0New = v2;
                    v1New = v0;
                    v2New = v1;
                }

                float HitDist = 0.0f;
                // The ray starts at the kept vertex and points away from the trimmed one, hence
                // away from the plane, so Raycast reports a negative distance to the plane behind
                // it; stepping back by its magnitude lands on the edge. E.g. v0New (2,0,0), v1New
                // (0,0,0), knife x 1: direction (1,0,0), HitDist -1, Intersect0 (1,0,0).
                Vector3 direction = (verticies[v0New] - verticies[v1New]).normalized;
                bool Hit = Knife.Raycast(new Ray(verticies[v0New], direction), out HitDist);
                Vector3 Intersect0 = Vector3.zero;
                if (HitDist != 0.0f)
                    Intersect0 = verticies[v0New] - direction * Mathf.Abs(HitDist);

                // Same walk back along the edge toward v2New.
                direction = (verticies[v0New] - verticies[v2New]).normalized;
                Hit = Knife.Raycast(new Ray(verticies[v0New], direction), out HitDist);
                Vector3 Intersect1 = Vector3.zero;
                if (HitDist != 0.0f)
                    Intersect1 = verticies[v0New] - direction * Mathf.Abs(HitDist);

                Debug.Log("Old Triangle: " + verticies[v0New] + " - " + verticies[v1New] + " " + verticies[v2New]);

                if (false == NewIDs.ContainsKey(v0New))
                {
                    newVertex.Add(verticies[v0New]);
                    Colors.Add(new Color(1.0f, 0.0f, 0.0f, 1.0f));
                    NewIDs.Add(v0New, newVertex.Count - 1);
                }

                // NewIDs holds kept vertices only, so the trimmed v1New and v2New pass these tests
                // and each triangle appends its own pair of cut points.
                if (false == NewIDs.ContainsKey(v1New))
                {
                    Colors.Add(new Color(1.0f, 0.0f, 0.0f, 1.0f));
                    newVertex.Add(Intersect0);
                    IntersectedIds.Add(newVertex.Count - 1);
                }
                else
                    Debug.Log("Point Already Exists - " + Intersect0 + " vs " + newVertex[NewIDs[v1New]]);

                if (false == NewIDs.ContainsKey(v2New))
                {
                    Colors.Add(new Color(1.0f, 0.0f, 0.0f, 1.0f));
                    newVertex.Add(Intersect1);
                    IntersectedIds.Add(newVertex.Count - 1);
                }

                //use the EXISTING Vertex IDs!
                newTriangles.Add(NewIDs[v0New]);
                // The two cut points are the last two entries, giving (kept, cut on the v1New
                // edge, cut on the v2New edge) in the original winding.
                newTriangles.Add(newVertex.Count - 2);
                newTriangles.Add(newVertex.Count - 1);
            }
            else if (1 == trimCount)
            {
                Debug.Log("Single Point Trimmed");

                // Rotates so v0New is the single trimmed vertex, keeping the winding.
                int v0New = v0;
                int v1New = v1;
                int v2New = v2;
                if (true == Trimmed[v1])
                {
                    v0New = v1;
                    v1New = v2;
                    v2New = v0;
                }
                if (true == Trimmed[v2])
                {
                    v0New = v2;
                    v1New = v0;
                    v2New = v1;
                }

                float HitDist = 0.0f;
                // Rays start at each kept vertex and point away from the trimmed v0New, so as
                // above the negative distance, stepped back, gives the cut point on that edge.
                Vector3 direction = (verticies[v1New] - verticies[v0New]).normalized;
                bool Hit = Knife.Raycast(new Ray(verticies[v1New], direction), out HitDist);
                Vector3 Intersect0 = Vector3.zero;
                if (HitDist != 0.0f)
                    Intersect0 = verticies[v1New] - direction * Mathf.Abs(HitDist);

                direction = (verticies[v2New] - verticies[v0New]).normalized;
                Hit = Knife.Raycast(new Ray(verticies[v2New], direction), out HitDist);
                Vector3 Intersect1 = Vector3.zero;
                if (HitDist != 0.0f)
                    Intersect1 = verticies[v2New] - direction * Mathf.Abs(HitDist);

                Debug.Log("Old Triangle: " + verticies[v0New] + " - " + verticies[v1New] + " " + verticies[v2New]);

                // Kept corners reuse the index an earlier triangle gave them, if any.
                int v1newID = 0;
                if (false == NewIDs.ContainsKey(v1New))
                {
                    Colors.Add(new Color(0.5f, 0.0f, 0.0f, 1.0f));
                    newVertex.Add(verticies[v1New]);
                    v1newID = newVertex.Count - 1;
                    NewIDs.Add(v1New, newVertex.Count - 1);
                }
                else
                    v1newID = NewIDs[v1New];

                int v2newID = 0;
                if(false == NewIDs.ContainsKey(v2New))
                {
                    Colors.Add(new Color(0.5f, 0.0f, 0.0f, 1.0f));
                    newVertex.Add(verticies[v2New]);
                    NewIDs.Add(v2New, newVertex.Count - 1);
                    v2newID = newVertex.Count - 1;
                }
                else
                    v2newID = NewIDs[v2New];

                // Cut points are always appended, never shared between triangles.
                Colors.Add(new Color(0.5f, 0.0f, 0.0f, 1.0f));
                newVertex.Add(Intersect0);
 
                int IntersectID0 = newVertex.Count - 1;
                IntersectedIds.Add(IntersectID0);

                Colors.Add(new Color(0.5f, 0.0f, 0.0f, 1.0f));
                newVertex.Add(Intersect1);

                int IntersectID1 = newVertex.Count - 1;
                IntersectedIds.Add(IntersectID1);

                //use the EXISTING Vertex IDs!
                newTriangles.Add(IntersectID0);
                newTriangles.Add(v1newID);
                newTriangles.Add(v2newID);

                newTriangles.Add(IntersectID1);
                newTriangles.Add(IntersectID0);
                newTriangles.Add(v2newID);
            }

        }

        List<HullVertex> HullVerts = new List<HullVertex>();

        int verts = 0;
        foreach (int v in IntersectedIds)
        {
            // Keeps a cut point only when no later entry has an equal position (Unity's
            // approximate ==), so the last of each duplicate set survives; IndexOf finds v's own
            // slot because every appended index is distinct.
            bool sortOut = true;
            for (int k = IntersectedIds.IndexOf(v) + 1; k < IntersectedIds.Count; k++)
            {
                if (newVertex[IntersectedIds[k]] == newVertex[v])
                {
                    sortOut = false;
                    break;
                }
            }

            if (false == sortOut)
                continue;

            HullVertex NewVert = new HullVertex();
            // Handed as 2D points (y, z) in the cut plane.
            NewVert.Position = new double[2];
            NewVert.Position[0] = newVertex[v].y;
            NewVert.Position[1] = newVertex[v].z;
            HullVerts.Add(NewVert);

            verts++;
        }


        MIConvexHull.TriangulationComputationConfig Config = new MIConvexHull.TriangulationComputationConfig();

        // With 2D positions each Delaunay cell is a triangle over the cut points.
        var DelaunayTriangulation = MIConvexHull.DelaunayTriangulation<HullVertex, SliceCell>.Create(HullVerts, null);

        // Cap vertices merged across cells; they are appended to newVertex after the loop, so cap
        // index k becomes newVertex.Count + k.
        List<Vector3> HullVertices = new List<Vector3>();
        foreach (SliceCell C in DelaunayTriangulation.Cells)
        {
            C.Verticies = new int[4];

            int[] VertIndex = new int[4];
            for (int i = 0; i < 3; i++)
            {
                bool Matched = false;
                // Lifts the 2D corner back to 3D on the cut plane at x = knife.x.
                Vector3 Test = new Vector3(knife.x, (float)C.Vertices[i].Position[0], (float)C.Vertices[i].Position[1]);
                for (int k = 0; k < HullVertices.Count; k++)
                {
                    Vector3 Dist = HullVertices[k] - Test;
                    // A corner within squared distance 0.05 (about 0.22 units) of an earlier cap
                    // vertex reuses it.
                    if (Mathf.Abs(Dist.sqrMagnitude) < 0.05f)
                    {
                        Matched = true;

                        C.Verticies[i] = k + newVertex.Count;
                        VertIndex[i] = k;
                        break;
                    }
                }

                if (false == Matched)
                {
                    HullVertices.Add(Test);
                    C.Verticies[i] = newVertex.Count + HullVertices.Count - 1;
                    VertIndex[i] = HullVertices.Count - 1;
                }
            }

            // Emits the corners in order 0, 2, 1, the reverse of the cell's order.
            newTriangles.Add(C.Verticies[0]);
            newTriangles.Add(C.Verticies[2]);
            newTriangles.Add(C.Verticies[1]);
        }

        // Runs after the cell loop with newVertex unchanged since, so the indices computed there
        // line up.
        foreach (Vector3 V in HullVertices)
        {
            newVertex.Add(V);
            Colors.Add(new Color(0.0f, 0.0f, 0.0f, 1.0f));
        }

        Mesh NewMesh = new Mesh();
        NewMesh.SetVertices(newVertex);
        NewMesh.SetTriangles(newTriangles, 0);
        NewMesh.SetColors(Colors);
        NewMesh.RecalculateBounds();
        // Cap vertices are separate from the side vertices, so the recomputed normals leave a hard
        // edge along the cut.
        NewMesh.RecalculateNormals();
        NewMesh.name = "Sliced Mesh";

        MeshFilter mf = gameObject.GetComponent<MeshFilter>();
        // Replaces only the shared mesh reference. baseMesh itself is never modified; the mesh the
        // last slice made is destroyed.
        if (null != SlicedMesh)
            Destroy(SlicedMesh);
        mf.sharedMesh = SlicedMesh = NewMesh;
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so on first enable baseMesh is still null unless set in the
        // inspector, and UpdateSlice returns at once.
        UpdateSlice();
    }

    void OnDisable()
    {
        // Puts baseMesh back; SlicedMesh stays alive until the next slice replaces it.
        RestoreMesh();
    }

    void Start()
    {
        MeshFilter mf = gameObject.GetComponent<MeshFilter>();
        // Captures whatever mesh the filter holds at start as the restore target, unless the
        // inspector assigned one (OnEnable has then already put a sliced mesh on the filter).
        if (null == baseMesh)
            baseMesh = mf.sharedMesh;
    }

    private void Update()
    {
        // Only SliceX and SliceY are compared; SliceZ alone triggers no rebuild, and knife.z does
        // not move the plane.
        if (SliceX != LastSliceX || SliceY != LastSliceY)
        {
            UpdateSlice();
        }
    }
}
