using UnityEngine;

// Rig that carries the main camera: the orbit turns about it. RemoteEnabled (hardware cursor),
// InvertYAxis and TouchControlsActivated are the options page's settings for the input devices.
public class OrbitalCamera : MonoBehaviour
{
    public PerspectiveUI PerspUI;
    public bool RemoteEnabled;
    public bool InvertYAxis;
    public bool TouchControlsActivated;

    // The orbit keeps no state of its own apart from the rig's pose, so there is nothing to bring up to date
    public void UpdatePosition()
    {
    }
}
