// Part of the stand-in for the Unity engine: base of scripts; messages are found by reflection.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public MonoBehaviour() { }

        // runs to the first yield now; Frame.Tick resumes it
        public Coroutine StartCoroutine(IEnumerator routine) => Scene.StartCoroutine(this, routine);

        // finds the method by name at any access level and passes value if it takes a parameter
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (System.Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(all))
                {
                    if (m.Name != methodName || m.GetParameters().Length > 1) continue;
                    object r = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
                    return r is IEnumerator e ? StartCoroutine(e) : null;
                }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
    }
}
