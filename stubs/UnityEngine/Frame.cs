// Part of the stand-in for the Unity engine: the frame loop the host calls (stand-in only) and the scene registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Frame
    {
        // one frame: Start (once) then Update on enabled scripts of active objects, coroutines, deferred Destroy, input edges
        public static void Tick(float deltaTime = 0.02f)
        {
            Scene.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (MonoBehaviour mb in Scene.Behaviours())
                if (!mb.started && Scene.Live(mb))
                {
                    mb.started = true;
                    Scene.Send(mb, "Start");
                }
            foreach (MonoBehaviour mb in Scene.Behaviours())
                if (mb.started && Scene.Live(mb)) Scene.Send(mb, "Update");
            Scene.ResumeCoroutines();
            Scene.FlushDestroy();
            Input.EndFrame();
        }

        // destroys every object at once and clears the engine's static state
        public static void Reset()
        {
            foreach (GameObject go in Scene.objects.ToArray())
                if ((object)go.transform.parentRaw == null) Scene.DestroyNow(go);
            Scene.objects.Clear();
            Scene.pendingDestroy.Clear();
            Scene.coroutines.Clear();
            Scene.frameCount = 0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Input.ResetState();
            Debug.ResetState();
            Screen.ResetState();
            Application.ResetState();
            PlayerPrefs.DeleteAll();
            EventSystems.EventSystem.ResetState();
        }
    }

    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frameCount;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                foreach (Component c in go.components) if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        internal static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        // calls a Unity message at any access level; like Unity, an exception is logged and the loop goes on
        internal static void Send(MonoBehaviour mb, string message)
        {
            Type type = mb.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = m;
            }
            if (m == null) return;
            try
            {
                // Any message that returns an IEnumerator is started as a coroutine here, while
                // Unity does this for Start but not for Update.
                if (m.Invoke(mb, null) is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogError(ex.InnerException.ToString());
            }
        }

        /// <summary>
        /// Despite its name, this never sends an Awake message, only OnEnable. Unity calls Awake
        /// once before the first OnEnable.
        /// </summary>
        internal static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            if (mb.enabled) Send(mb, "OnEnable");
        }

        // the object became active (or inactive) in the hierarchy: cascade to its active subtree
        internal static void Activated(GameObject go, bool on)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (on) Awake(mb);
                    else if (mb.enabled) Send(mb, "OnDisable");
                }
            if (!on) coroutines.RemoveAll(co => co.owner.gameObject == go);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelfRaw) Activated(child.gameObject, on);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            Step(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        // whatever is yielded (a WWW is done already) waits one frame
        static void Step(Coroutine co)
        {
            // Each yield, including WaitForSeconds or a nested coroutine, resumes on the next
            // frame, so these do not wait as long as they do in Unity.
            co.frame = frameCount;
            try { co.done = !co.routine.MoveNext(); }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                co.done = true;
            }
        }

        internal static void ResumeCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.frame >= frameCount) continue;
                // a coroutine ends with its object
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else Step(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void FlushDestroy()
        {
            for (int guard = 0; pendingDestroy.Count > 0 && guard < 100; guard++)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        // OnDisable, then OnDestroy; the object then equals null
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                bool active = go.activeInHierarchy;
                var subtree = new List<GameObject>();
                Gather(go, subtree);
                foreach (GameObject g in subtree)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed && mb.enabled && active && g.activeInHierarchy) Send(mb, "OnDisable");
                foreach (GameObject g in subtree)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) Send(mb, "OnDestroy");
                go.transform.Detach();
                foreach (GameObject g in subtree)
                {
                    foreach (Component c in g.components) c.destroyed = true;
                    g.destroyed = true;
                    objects.Remove(g);
                }
                coroutines.RemoveAll(co => co.owner.destroyed);
            }
            else if (o is Component comp)
            {
                // Destroying a Transform is ignored without a message, while Unity logs an error
                // for it.
                if (comp is Transform) return;
                if (comp is MonoBehaviour mb)
                {
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
                    if (mb.awoken) Send(mb, "OnDestroy");
                    coroutines.RemoveAll(co => co.owner == mb);
                }
                comp.gameObject.components.Remove(comp);
                comp.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void Gather(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform c in go.transform.children) Gather(c.gameObject, into);
        }
    }
}
