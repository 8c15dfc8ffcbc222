using UnityEngine;

// Binding behaviour that rotates a part from combined values; stripped from optimised builds.
public class RotationBindingCombined : MonoBehaviour
{
}
