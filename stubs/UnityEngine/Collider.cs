// Part of the stand-in for the Unity engine: colliders as local boxes (box: center/size, mesh: its mesh's bounds).
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>
        /// A collider type that does not override this is never hit or overlapped here, whereas in
        /// Unity every collider shape can be.
        /// </summary>
        internal virtual bool LocalBox(out Vector3 center, out Vector3 size)
        {
            center = size = Vector3.zero;
            return false;
        }

        // slab test in local space; a ray starting inside the box does not hit it (as in Unity)
        internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            if (!LocalBox(out Vector3 c, out Vector3 s)) return false;
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformVector(ray.direction);
            float[] O = { o.x, o.y, o.z }, D = { d.x, d.y, d.z }, C = { c.x, c.y, c.z }, E = { Math.Abs(s.x) / 2, Math.Abs(s.y) / 2, Math.Abs(s.z) / 2 };
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float lo = C[i] - E[i], hi = C[i] + E[i];
                if (Math.Abs(D[i]) < 1e-12f)
                {
                    if (O[i] < lo || O[i] > hi) return false;
                    continue;
                }
                float t1 = (lo - O[i]) / D[i], t2 = (hi - O[i]) / D[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; sign = D[i] > 0 ? -1f : 1f; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f || tmin > maxDistance) return false;
            Vector3 n = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            Vector3 ls = t.lossyScale;
            n = new Vector3(n.x / (ls.x == 0 ? 1 : ls.x), n.y / (ls.y == 0 ? 1 : ls.y), n.z / (ls.z == 0 ? 1 : ls.z));
            hit.collider = this;
            hit.point = ray.origin + ray.direction * tmin;
            hit.normal = (t.rotation * n).normalized;
            hit.distance = tmin;
            return true;
        }

        // the box point nearest the centre is within the radius
        internal bool Overlaps(Vector3 p, float radius)
        {
            if (!LocalBox(out Vector3 c, out Vector3 s)) return false;
            Transform t = transform;
            Vector3 q = t.InverseTransformPoint(p), e = new Vector3(Math.Abs(s.x) / 2, Math.Abs(s.y) / 2, Math.Abs(s.z) / 2);
            q = new Vector3(Math.Clamp(q.x, c.x - e.x, c.x + e.x), Math.Clamp(q.y, c.y - e.y, c.y + e.y), Math.Clamp(q.z, c.z - e.z, c.z + e.z));
            return Vector3.Distance(t.TransformPoint(q), p) <= radius;
        }
    }
}
