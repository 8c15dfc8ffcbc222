// Part of the stand-in for the Unity engine: holds the object's mesh (mesh returns the shared mesh, not a copy).
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }

        internal MeshFilter() { }
    }
}
