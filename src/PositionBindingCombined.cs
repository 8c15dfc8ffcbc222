using UnityEngine;

// Binding behaviour that moves a part from combined values; stripped from optimised builds.
public class PositionBindingCombined : MonoBehaviour
{
}
