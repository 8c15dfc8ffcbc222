// Part of the stand-in for the Unity engine: material as a bag of named colours and textures.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        // stand-in only: Unity builds materials from shaders
        public Material() { }

        // a renderer's own copy (see Renderer.material)
        internal Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, Color> c in source.m_Colors) m_Colors[c.Key] = c.Value;
        }

        // a property never set reads as black with zero alpha
        public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : default;
        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public void SetTexture(string name, Texture value) { }
    }
}
