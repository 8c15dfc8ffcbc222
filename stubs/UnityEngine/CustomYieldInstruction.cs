// Part of the stand-in for the Unity engine: base of WWW, which a coroutine yields.
namespace UnityEngine
{
    public abstract class CustomYieldInstruction
    {
    }
}
