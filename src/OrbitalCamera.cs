using UnityEngine;

// Rig that carries the main camera: with the right mouse button held the mouse turns it about
// its pivot (vertically inverted by InvertYAxis). RemoteEnabled (hardware cursor) and
// TouchControlsActivated are the options page's settings for the other input devices.
public class OrbitalCamera : MonoBehaviour
{
    public PerspectiveUI PerspUI;
    public bool RemoteEnabled;
    public bool InvertYAxis;
    public bool TouchControlsActivated;

    float yaw, pitch;

    void Start()
    {
        UpdatePosition();
    }

    void Update()
    {
        if (!Input.GetMouseButton(1))
            return;
        yaw += Input.GetAxis("Mouse X") * 3f;
        pitch += (InvertYAxis ? 3f : -3f) * Input.GetAxis("Mouse Y");
        transform.rotation = Quaternion.Euler(pitch, yaw, 0);
    }

    // Takes up the rig's present heading, so orbiting goes on from wherever it was moved to.
    public void UpdatePosition()
    {
        Vector3 e = transform.rotation.eulerAngles;
        pitch = e.x;
        yaw = e.y;
    }
}
