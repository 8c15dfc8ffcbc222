using UnityEngine;

// Animation behaviour that drives an animator; marks an asset mobile and is stripped from optimised builds.
public class MechanimAnimate : MonoBehaviour
{
}
