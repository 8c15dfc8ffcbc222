// Part of the stand-in for the Unity engine: UI scrollbar; value is kept in [0, 1] and a change fires onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }

        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();

        float m_Value;
        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp01(value);
                if (value == m_Value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
