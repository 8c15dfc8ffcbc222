// Part of the stand-in for the Unity engine: box collider; fits the mesh bounds when added, as Unity does.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override void OnAdded()
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            if (mf == null || mf.sharedMesh == null) return;
            Bounds b = mf.sharedMesh.bounds;
            center = b.center;
            size = b.size;
        }

        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = size;
            return true;
        }
    }
}
