using UnityEngine;

// Animation behaviour that turns a part to an absolute angle; marks an asset mobile and is stripped from optimised builds.
public class AbsoluteAngle : MonoBehaviour
{
}
