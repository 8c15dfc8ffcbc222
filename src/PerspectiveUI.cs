using UnityEngine;

// View control of the camera rig: a rig locked onto an asset rides as its child.
public class PerspectiveUI : MonoBehaviour
{
    // Frees the rig from the asset it was locked to, leaving the view where it is.
    public void UnlockCameraFromAsset()
    {
        Camera.main.transform.parent.SetParent(null, true);
    }
}
