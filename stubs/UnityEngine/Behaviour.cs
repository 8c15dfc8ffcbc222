// Part of the stand-in for the Unity engine: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool m_Enabled = true;

        // fires OnEnable / OnDisable on scripts of active objects; a disabled script gets no Update
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && !destroyed && gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value) mb.awoken = true;
                    Scene.Send(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }
}
