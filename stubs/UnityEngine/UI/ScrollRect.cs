// Part of the stand-in for the Unity engine: scroll view (scroll position only).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public Vector2 normalizedPosition { get; set; }
    }
}
