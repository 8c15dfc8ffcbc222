// Part of the stand-in for the Unity engine: scene object holding a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        Transform m_Transform;
        internal bool activeSelfRaw = true;

        public GameObject() : this("New Game Object") { }

        // a new object is active, at the scene root, with only a Transform
        public GameObject(string name)
        {
            this.name = name;
            m_Transform = new Transform { gameObject = this };
            components.Add(m_Transform);
            Scene.objects.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept as the layer, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
        /// its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => activeSelfRaw;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (Transform t = m_Transform; (object)t != null; t = t.parentRaw)
                    if (!t.gameObject.activeSelfRaw) return false;
                return true;
            }
        }

        // OnEnable / OnDisable cascade through the subtree
        public void SetActive(bool value)
        {
            if (value == activeSelfRaw) return;
            Transform p = m_Transform.parentRaw;
            bool parentActive = (object)p == null || p.gameObject.activeInHierarchy;
            activeSelfRaw = value;
            if (parentActive && !destroyed) Scene.Activated(this, value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return type == typeof(RectTransform) ? ToRect() : m_Transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.requiredType) == null) AddComponent(rc.requiredType);
            // UI components live on a RectTransform
            if (type.Namespace == "UnityEngine.UI") ToRect();
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            c.OnAdded();
            if (c is MonoBehaviour mb && activeInHierarchy) Scene.Awake(mb);
            return c;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (!c.destroyed && c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        // self first, then descendants depth-first; inactive objects are skipped
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            if (activeInHierarchy) Collect(this, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> list)
        {
            foreach (Component c in go.components) if (!c.destroyed && c is T t) list.Add(t);
            foreach (Transform child in go.m_Transform.children)
                if (child.gameObject.activeSelfRaw && !child.gameObject.destroyed) Collect(child.gameObject, list);
        }

        // swaps the plain Transform for a RectTransform, keeping pose, parent slot and children
        internal RectTransform ToRect()
        {
            if (m_Transform is RectTransform r) return r;
            Transform old = m_Transform;
            var rt = new RectTransform { gameObject = this };
            rt.TakeOver(old);
            components[components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.destroyed = true;
            return rt;
        }
    }
}
