using UnityEngine;

// Name bar of the edit interface (the editor only holds a reference to it).
public class UIToggleDisplay : MonoBehaviour
{
}
