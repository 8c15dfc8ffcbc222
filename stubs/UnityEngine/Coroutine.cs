// Part of the stand-in for the Unity engine: a running coroutine (a stack of iterators).
using System.Collections;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal bool done;

        internal Coroutine() { }
    }
}
