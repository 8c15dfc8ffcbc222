// Part of the stand-in for the Unity engine: UI text with a deterministic height estimate.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        const float FontSize = 14f, LineHeight = FontSize * 1.15f, CharWidth = FontSize * 0.5f;

        public string text { get; set; } = "";

        // lines x line height; rich-text tags are not counted and lines wrap at the rect width
        public float preferredHeight
        {
            get
            {
                float width = transform is RectTransform rt ? rt.sizeDelta.x : 0f;
                int lines = 0;
                foreach (string line in Regex.Replace(text ?? "", "<[^>]*>", "").Split('\n'))
                    lines += width > 0f ? Math.Max(1, (int)Math.Ceiling(line.Length * CharWidth / width)) : 1;
                return lines * LineHeight;
            }
        }
    }
}
