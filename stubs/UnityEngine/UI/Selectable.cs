// Part of the stand-in for the Unity engine: base of the interactive UI controls (state only).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = new Color(1f, 1f, 1f, 1f) };
        public bool interactable { get; set; } = true;

        // keyboard focus has no effect here
        public virtual void Select() { }
    }
}
