// Part of the stand-in for the Unity engine: mesh collider, tested by its mesh's bounds; takes the MeshFilter's mesh when added.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override void OnAdded()
        {
            MeshFilter mf = GetComponent<MeshFilter>();
            if (mf != null) sharedMesh = mf.sharedMesh;
        }

        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = s = Vector3.zero;
            if (sharedMesh == null) return false;
            Bounds b = sharedMesh.bounds;
            c = b.center;
            s = b.size;
            return true;
        }
    }
}
