// Part of the stand-in for the Unity engine: pointer events bound on a UI object (EventTrigger entries).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only the two hover events exist here, while Unity's enum also has click, drag and other
    /// pointer events.
    /// </summary>
    public enum EventTriggerType { PointerEnter, PointerExit }

    public class BaseEventData { }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        internal static void Send(GameObject go, EventTriggerType type)
        {
            EventTrigger T = go.GetComponent<EventTrigger>();
            if (T == null || !T.enabled || !go.activeInHierarchy) return;
            // Callbacks get a bare BaseEventData, not the PointerEventData with position and
            // button that Unity passes.
            foreach (Entry E in T.triggers.ToArray())
                if (E.eventID == type) E.callback.Invoke(new BaseEventData());
        }
    }
}
