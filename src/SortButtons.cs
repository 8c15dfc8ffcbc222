using UnityEngine;

// Control strip of one sub-camera (its SortCanvas): keeps its place in the list and attaches
// its camera to an asset.
public class SortButtons : MonoBehaviour
{
    internal RoamingCameras Roaming;

    int index;

    public void UpdateIndex()
    {
        index = Roaming.cameras.FindIndex(c => c.SortCanvas == gameObject);
    }

    // The camera keeps its view and moves with the asset from now on.
    public void SelectObject(int i, string name)
    {
        GameObject asset = VEAssetHierarchy.Find(name, null);
        Roaming.cameras[index].Cam.transform.SetParent(asset.transform, true);
    }
}
