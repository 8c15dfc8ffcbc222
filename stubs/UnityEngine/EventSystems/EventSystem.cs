// Part of the stand-in for the Unity engine: the scene's event system. No UI is drawn: the host puts the
// pointer over a UI object, or over none, with SetPointerOver (stand-in only).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        static GameObject pointerOver;

        void OnEnable() => current = this;

        void OnDisable()
        {
            if (current == this) current = null;
        }

        public bool IsPointerOverGameObject() => pointerOver != null && pointerOver.activeInHierarchy;

        // the pointer leaves the object it was over (PointerExit) and enters go (PointerEnter); null is over no UI
        public static void SetPointerOver(GameObject go)
        {
            GameObject old = pointerOver;
            pointerOver = go;
            if (old != null) EventTrigger.Send(old, EventTriggerType.PointerExit);
            if (go != null) EventTrigger.Send(go, EventTriggerType.PointerEnter);
        }

        internal static void ResetState() => pointerOver = null;
    }
}
