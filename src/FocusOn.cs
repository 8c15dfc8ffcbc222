using UnityEngine;

// Context-menu action that focuses the camera on this asset; Name is its caption.
public class FocusOn : MonoBehaviour
{
    public string Name;
}
