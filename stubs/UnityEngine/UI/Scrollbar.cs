// Part of the stand-in for the Unity engine: UI scrollbar; value is kept in [0, 1].
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        float m_Value;
        public float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp01(value);
        }
    }
}
