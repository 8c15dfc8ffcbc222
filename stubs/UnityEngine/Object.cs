// Part of the stand-in for the Unity engine: base object with fake-null, deferred Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string m_Name;
        internal bool destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject?.m_Name : m_Name;
            set { if (this is Component c) c.gameObject.m_Name = value; else m_Name = value; }
        }

        // a destroyed object compares equal to null
        static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // deferred to the end of the frame
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Scene.pendingDestroy.Add(obj);
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Scene.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.components) if (c is T t && !c.destroyed) found.Add(t);
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be cloned here, because any other Object, such as a component,
            // fails the cast with an InvalidCastException. Unity instead clones a component's
            // whole GameObject and returns the matching component of the copy.
            return (T)(Object)Cloner.Clone((GameObject)(Object)original);
        }

        // deep clone of a GameObject tree: components and their fields, with references inside the tree re-pointed
        static class Cloner
        {
            internal static GameObject Clone(GameObject src)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                GameObject root = Shell(src, null, map);
                root.m_Name = src.m_Name + "(Clone)";
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                if (root.activeSelf) Scene.Activated(root, true);
                return root;
            }

            static GameObject Shell(GameObject src, Transform parent, Dictionary<object, object> map)
            {
                var go = new GameObject(src.m_Name) { layer = src.layer, tag = src.tag };
                go.activeSelfRaw = src.activeSelf;
                map[src] = go;
                Transform st = src.transform;
                if (st is RectTransform srt)
                {
                    var rt = go.ToRect();
                    rt.anchoredPosition = srt.anchoredPosition;
                    rt.sizeDelta = srt.sizeDelta;
                }
                Transform t = go.transform;
                map[st] = t;
                t.SetLocal(st.localPosition, st.localRotation, st.localScale);
                if (parent != null) t.Attach(parent);
                foreach (Component c in src.components)
                {
                    if (c is Transform || c.destroyed) continue;
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.gameObject = go;
                    go.components.Add(copy);
                    map[c] = copy;
                }
                foreach (Transform child in st.children.ToArray()) Shell(child.gameObject, t, map);
                return go;
            }

            static IEnumerable<FieldInfo> Fields(Type t, bool engineBase)
            {
                for (; t != null && t != typeof(object); t = t.BaseType)
                {
                    // engine plumbing of Object/Component/MonoBehaviour is not copied (Behaviour's enabled is)
                    if (engineBase && (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour))) continue;
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        yield return f;
                }
            }

            static void CopyFields(object src, object dst, Dictionary<object, object> map)
            {
                // Here private fields without SerializeField, readonly fields and plain delegate
                // fields are copied as well. Unity's Instantiate copies only serialised fields, so
                // in a Unity copy those fields keep the values their initializers give.
                foreach (FieldInfo f in Fields(src.GetType(), src is Object))
                {
                    object v = f.GetValue(src);
                    if (v == null || Copyable(v.GetType()) || v is Object) f.SetValue(dst, CloneValue(v, map));
                }
            }

            // what Unity serialises: values, engine objects, lists/arrays, [Serializable] and engine data classes, delegates
            // (an event's listener on a component inside the tree calls that component's copy, as a prefab's bound event does)
            static bool Copyable(Type t) =>
                t.IsValueType || t == typeof(string) || typeof(Delegate).IsAssignableFrom(t) || t.IsArray ||
                (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) ||
                (t.IsClass && (t.IsSerializable && !(t.Namespace ?? "").StartsWith("System") || (t.Namespace ?? "").StartsWith("UnityEngine")));

            // a listener on a component of the tree, or a lambda over one, is bound to its copy
            static Delegate Rebind(Delegate d, Dictionary<object, object> map)
            {
                object target = d.Target, copy = null;
                if (target is Object o) map.TryGetValue(o, out copy);
                else if (target != null && target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                {
                    object closure = RuntimeHelpers.GetUninitializedObject(target.GetType());
                    bool moved = false;
                    foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        object v = f.GetValue(target), m = v;
                        if (v is Object fo && map.TryGetValue(fo, out object mo)) m = mo;
                        else if (v is Delegate fd) m = Rebind(fd, map);
                        moved |= !ReferenceEquals(m, v);
                        f.SetValue(closure, m);
                    }
                    if (moved) copy = closure;
                }
                return copy == null ? d : Delegate.CreateDelegate(d.GetType(), copy, d.Method);
            }

            static object CloneValue(object v, Dictionary<object, object> map)
            {
                if (v == null) return null;
                Type t = v.GetType();
                if (t.IsValueType || v is string) return v;
                if (v is Delegate d) return Rebind(d, map);
                if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
                if (map.TryGetValue(v, out object done)) return done;
                if (v is Array a)
                {
                    // Unity does not serialise arrays of more than one dimension, so its copy
                    // leaves such a field at its initializer, while here the array is cloned
                    // shallowly.
                    if (a.Rank > 1) return a.Clone();
                    Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                    map[v] = na;
                    for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
                    return na;
                }
                if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var nl = (IList)Activator.CreateInstance(t);
                    map[v] = nl;
                    foreach (object e in list) nl.Add(CloneValue(e, map));
                    return nl;
                }
                if (!Copyable(t)) return v;
                object n = RuntimeHelpers.GetUninitializedObject(t);
                // Two fields that share one plain object also share one copy here, through the
                // map. Unity serialises such classes inline, so in its copy each field gets its
                // own object.
                map[v] = n;
                CopyFields(v, n, map);
                return n;
            }
        }
    }
}
