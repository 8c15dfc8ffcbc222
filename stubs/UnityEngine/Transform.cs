// Part of the stand-in for the Unity engine: position, rotation and scale in a parent hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;
        internal Transform parentRaw;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = Norm(value); }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            get => (object)parentRaw == null ? m_LocalPosition : parentRaw.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = (object)parentRaw == null ? value : parentRaw.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => (object)parentRaw == null ? m_LocalRotation : parentRaw.rotation * m_LocalRotation;
            set => m_LocalRotation = Norm((object)parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value);
        }

        /// <summary>
        /// The component-wise product of the scales up the chain ignores rotation, while Unity
        /// derives lossyScale from the world matrix, so the two differ under a rotated parent with
        /// non-uniform scale.
        /// </summary>
        public Vector3 lossyScale => (object)parentRaw == null ? m_LocalScale : Vector3.Scale(parentRaw.lossyScale, m_LocalScale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent { get => parentRaw; set => SetParent(value, true); }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.parentRaw != null) t = t.parentRaw;
                return t;
            }
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        // direct child by name ("a/b" walks down)
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.children) if (c.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        // enumerates direct children by index, like Unity
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        public void SetParent(Transform p) => SetParent(p, true);

        // appends as last child; keeps the world pose or the local values; the object itself or one of its
        // descendants as the parent leaves the hierarchy as it was
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == null) parent = null;
            if (ReferenceEquals(parent, parentRaw)) return;
            for (Transform t = parent; (object)t != null; t = t.parentRaw)
                if (ReferenceEquals(t, this)) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Detach();
            if (parent != null) Attach(parent);
            if (worldPositionStays)
            {
                rotation = rot;
                position = pos;
                m_LocalScale = parent == null ? scale : Div(scale, parent.lossyScale);
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive && gameObject.activeSelf) Scene.Activated(gameObject, nowActive);
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            for (Transform t = this; (object)t != null; t = t.parentRaw)
                position = t.m_LocalPosition + t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, position);
            return position;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            if ((object)parentRaw != null) position = parentRaw.InverseTransformPoint(position);
            return Div(Quaternion.Inverse(m_LocalRotation) * (position - m_LocalPosition), m_LocalScale);
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            for (Transform t = this; (object)t != null; t = t.parentRaw)
                vector = t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, vector);
            return vector;
        }

        public Vector3 InverseTransformVector(Vector3 vector)
        {
            if ((object)parentRaw != null) vector = parentRaw.InverseTransformVector(vector);
            return Div(Quaternion.Inverse(m_LocalRotation) * vector, m_LocalScale);
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) =>
            Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        // local +Z towards the target
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        // plumbing
        internal void SetLocal(Vector3 p, Quaternion r, Vector3 s) { m_LocalPosition = p; m_LocalRotation = r; m_LocalScale = s; }

        internal void Attach(Transform p)
        {
            parentRaw = p;
            p.children.Add(this);
        }

        internal void Detach()
        {
            if ((object)parentRaw != null) parentRaw.children.Remove(this);
            parentRaw = null;
        }

        internal void TakeOver(Transform old)
        {
            SetLocal(old.m_LocalPosition, old.m_LocalRotation, old.m_LocalScale);
            parentRaw = old.parentRaw;
            if ((object)parentRaw != null) parentRaw.children[parentRaw.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (Transform c in children) c.parentRaw = this;
            old.children.Clear();
            old.parentRaw = null;
        }

        static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

        static Quaternion Norm(Quaternion q)
        {
            float n = Mathf.Sqrt(Quaternion.Dot(q, q));
            return n > 0f ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : Quaternion.identity;
        }
    }
}
