// Part of the stand-in for the Unity engine: one-argument event (onValueChanged of the UI controls).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}
