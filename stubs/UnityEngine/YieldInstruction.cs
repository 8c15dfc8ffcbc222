// Part of the stand-in for the Unity engine: base of what a coroutine may yield.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
