// Part of the stand-in for the Unity engine: ray and sphere queries against the colliders' boxes.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        // every layer except Ignore Raycast (2)
        const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, float maxDistance, int layerMask) => RaycastAll(ray, maxDistance, layerMask).Length > 0;

        // nearest hit
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default;
            return hits.Length > 0;
        }

        // sorted nearest first
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
                if (c.Raycast(ray, maxDistance, out RaycastHit hit)) hits.Add(hit);
            // Unity gives RaycastAll hits in no set order; this stub sorts them, and Raycast
            // relies on that when it takes hits[0] as the nearest.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
                if (c.Overlaps(position, radius)) found.Add(c);
            return found.ToArray();
        }

        // enabled colliders on active objects whose layer is in the mask
        static List<Collider> Colliders(int layerMask)
        {
            var list = new List<Collider>();
            foreach (GameObject go in Scene.objects)
            {
                if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is Collider col && col.enabled && !col.destroyed) list.Add(col);
            }
            return list;
        }
    }
}
