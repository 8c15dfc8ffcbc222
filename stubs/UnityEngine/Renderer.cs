// Part of the stand-in for the Unity engine: renderers hold materials (their own copies once read); bounds are the world box of the MeshFilter's mesh.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool m_Copied;

        public bool enabled { get; set; } = true;

        // the first read gives the renderer its own copies of its materials, used from then on; assigning sets them
        Material[] Own()
        {
            if (!m_Copied && m_Materials.Length > 0)
            {
                for (int i = 0; i < m_Materials.Length; i++)
                    if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]);
                m_Copied = true;
            }
            return m_Materials;
        }

        public Material material
        {
            get => Own().Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] materials
        {
            get => (Material[])Own().Clone();
            set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
        }

        // world-space AABB of the mesh bounds under the current transform
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                MeshFilter mf = GetComponent<MeshFilter>();
                Mesh m = mf != null ? mf.sharedMesh : null;
                if (m == null) return new Bounds(t.position, Vector3.zero);
                Bounds lb = m.bounds;
                Vector3 c = lb.center, e = lb.extents;
                var b = new Bounds(t.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, value);
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }
}
