using UnityEngine;

// Base of the property components an asset carries.
public class SharedProperty : MonoBehaviour
{
    public string Name;
}
