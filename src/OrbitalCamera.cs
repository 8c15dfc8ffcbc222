using UnityEngine;

// Rig that carries the main camera: the orbit turns about it. RemoteEnabled (hardware cursor),
// InvertYAxis and TouchControlsActivated are the options page's settings for the input devices.
public class OrbitalCamera : MonoBehaviour
{
    public PerspectiveUI PerspUI;
    public bool RemoteEnabled;
    public bool InvertYAxis;
    public bool TouchControlsActivated;

    // Called after the rig has been moved; the orbit keeps nothing of its own to take up
    public void UpdatePosition()
    {
    }
}
