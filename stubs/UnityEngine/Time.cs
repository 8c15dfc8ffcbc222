// Part of the stand-in for the Unity engine: frame clock, advanced by Frame.Tick.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }
}
