// Part of the stand-in for the Unity engine: result of a physics ray query.
namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        internal float distance { get; set; }
    }
}
