using UnityEngine;

// Level-of-detail distances: Thresholds.z is the distance up to which full detail is shown.
public class AdvancedLOD : MonoBehaviour
{
    public static float MaxDist = 500;
    public Vector3 Thresholds = new Vector3(25, 50, 100);

    // Takes up the distance last chosen on the options page
    void OnEnable()
    {
        int d = PlayerPrefs.GetInt("LODDistance");
        if (d > 0 && Thresholds.z != 0)
            Thresholds = Thresholds * (d / Thresholds.z);
    }

    // Applies a new detail distance to every LOD controller, keeping their nearer thresholds in proportion.
    public static void ChangeThresholdBase(int d)
    {
        foreach (AdvancedLOD L in FindObjectsOfType<AdvancedLOD>())
        {
            if (L.Thresholds.z != 0)
                L.Thresholds = L.Thresholds * (d / L.Thresholds.z);
        }
        PlayerPrefs.SetInt("LODDistance", d);
    }
}
