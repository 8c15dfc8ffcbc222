using UnityEngine;

// Follows a broadcaster's view.
public class BroadcastHandler
{
    // Moves the main camera to the pose the broadcaster sent.
    public static void UpdateCameraTarget(Vector3 pos, Quaternion rot)
    {
        Transform cam = Camera.main.transform;
        cam.position = pos;
        cam.rotation = rot;
    }
}
