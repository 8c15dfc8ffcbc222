// Part of the stand-in for the Unity engine: layer bit mask (inspector field value).
namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        // lets a host set mask fields as a scene would
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
    }
}
