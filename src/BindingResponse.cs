using UnityEngine;

// Binding behaviour that drives a part from a bound value; stripped from optimised builds.
public class BindingResponse : MonoBehaviour
{
}
