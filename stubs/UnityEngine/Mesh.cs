// Part of the stand-in for the Unity engine: mesh data with bounds; normals, tangents and colours are not rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];
        Bounds m_Bounds;

        public Mesh() { }

        public Bounds bounds => m_Bounds;

        // copies in and out, as Unity does
        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Vector2[] uv { get; set; }

        // one submesh: the code only uses 0
        public int[] GetTriangles(int submesh) => (int[])m_Triangles.Clone();

        // recalculates the bounds, as Unity does by default
        public void SetTriangles(int[] triangles, int submesh)
        {
            m_Triangles = (int[])triangles.Clone();
            RecalculateBounds();
        }

        public void SetTriangles(List<int> triangles, int submesh) => SetTriangles(triangles.ToArray(), submesh);
        public void SetVertices(List<Vector3> inVertices) => m_Vertices = inVertices.ToArray();
        public void SetColors(List<Color> inColors) { }

        public void SetUVs(int channel, List<Vector2> uvs) => uv = uvs.ToArray();

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }

        // nothing here reads normals or tangents back
        public void RecalculateNormals() { }
        public void RecalculateTangents() { }
    }
}
