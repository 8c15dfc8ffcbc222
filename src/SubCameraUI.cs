using UnityEngine;

// Panel of the sub-cameras: placed at Offset; its controls are hidden in view-all mode, when the
// cameras of Roaming cover the screen.
public class SubCameraUI : MonoBehaviour
{
    public Vector2 Offset;
    public RoamingCameras Roaming;

    // A security-feed camera under that name.
    public void AddFeedCamera(string name)
    {
        Roaming.AddSubCamera(name, RoamingCameras.SubCameraType.Feed);
    }

    public void ToggleViewAllMode()
    {
        foreach (Transform t in transform)
            t.gameObject.SetActive(!t.gameObject.activeSelf);
    }

    void Update()
    {
        GetComponent<RectTransform>().anchoredPosition = Offset;
    }
}
