// Part of the stand-in for the Unity engine: light as state only.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;

        internal Light() { }
    }
}
