// Part of the stand-in for the Unity engine: legacy animation as state (states by clip name; nothing moves).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }
    }

    public sealed class AnimationState
    {
        public float speed { get; set; } = 1f;
        public float normalizedTime { get; set; }

        internal AnimationState() { }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        internal Animation() { }

        // a state is made for any clip name asked for
        public AnimationState this[string name]
        {
            get
            {
                if (!m_States.TryGetValue(name, out AnimationState s)) m_States[name] = s = new AnimationState();
                return s;
            }
        }

        // nothing plays: the states keep what is set on them
        public bool Play(string animation) => true;
        public void Stop() { }
        public void Stop(string name) { }

        public IEnumerator GetEnumerator() => m_States.Values.GetEnumerator();
    }
}
