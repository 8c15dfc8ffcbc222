// Part of the stand-in for the Unity engine: rigidbody as state only (no simulation).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
    }
}
