// Part of the stand-in for the Unity engine: the tint colours of a selectable.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }
}
