// Part of the stand-in for the Unity engine: camera with a perspective (or orthographic) projection for ScreenPointToRay.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float FieldOfView = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        internal Camera() { }

        // the first enabled camera tagged "MainCamera" on an active object
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Scene.objects)
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    foreach (Component c in go.components)
                        if (c is Camera cam && cam.enabled && !cam.destroyed) return cam;
                }
                return null;
            }
        }

        // ray from the near plane through the pixel (Screen size, bottom-left origin)
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float w = Screen.width, h = Screen.height, aspect = h > 0 ? w / h : 1f;
            float nx = w > 0 ? 2f * pos.x / w - 1f : 0f, ny = h > 0 ? 2f * pos.y / h - 1f : 0f;
            Transform t = transform;
            if (orthographic)
            {
                Vector3 local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
                return new Ray(t.position + t.rotation * local, t.forward);
            }
            float tan = (float)Math.Tan(FieldOfView * Math.PI / 360.0);
            Vector3 dir = t.rotation * new Vector3(nx * tan * aspect, ny * tan, 1f);
            return new Ray(t.position + dir * nearClipPlane, dir);
        }
    }
}
