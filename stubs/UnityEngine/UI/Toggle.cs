// Part of the stand-in for the Unity engine: UI toggle (state only).
namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public bool isOn = true;
    }
}
