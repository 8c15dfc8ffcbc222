using UnityEngine;
using UnityEngine.EventSystems;

// Rig that carries the main camera: a left drag not over UI turns it. RemoteEnabled (hardware cursor),
// InvertYAxis and TouchControlsActivated are the options page's settings for the input devices.
public class OrbitalCamera : MonoBehaviour
{
    public PerspectiveUI PerspUI;
    public bool RemoteEnabled;
    public bool InvertYAxis;
    public bool TouchControlsActivated;

    // Degrees the rig turns for one unit of a mouse axis
    const float TurnSpeed = 5f;

    // Mouse X turns the rig about the world's up axis, Mouse Y tilts it about its own right axis
    void Update()
    {
        if (!Input.GetMouseButton(0) || EventSystem.current.IsPointerOverGameObject())
            return;
        float Tilt = Input.GetAxis("Mouse Y") * TurnSpeed;
        transform.Rotate(0, Input.GetAxis("Mouse X") * TurnSpeed, 0, Space.World);
        transform.Rotate(InvertYAxis ? Tilt : -Tilt, 0, 0, Space.Self);
    }

    // The orbit keeps no state of its own apart from the rig's pose, so there is nothing to bring up to date
    public void UpdatePosition()
    {
    }
}
