// Part of the stand-in for the Unity engine: a running coroutine (a stack of iterators).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int frame;
        internal Coroutine waitFor;
        internal bool done;

        internal Coroutine() { }
    }
}
