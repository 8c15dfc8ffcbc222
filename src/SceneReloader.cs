using UnityEngine;

// The scene reload interval, kept as the option text the options page shows. Once the interval
// ("Hourly", "Daily") has passed since the scene loaded, the scene is loaded again; "Never" never is.
public class SceneReloader : MonoBehaviour
{
    string Interval = "Never";
    float LoadedAt;

    void Start()
    {
        LoadedAt = Time.time;
    }

    void Update()
    {
        float Seconds = Interval == "Hourly" ? 3600 : Interval == "Daily" ? 86400 : 0;
        if (Seconds > 0 && Time.time - LoadedAt >= Seconds)
        {
            LoadedAt = Time.time;
            Application.LoadLevel(Application.loadedLevel);
        }
    }

    public string GetReloadInterval()
    {
        return Interval;
    }

    public void SetReloadInterval(string s)
    {
        Interval = s;
    }
}
