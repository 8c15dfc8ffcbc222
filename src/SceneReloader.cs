using UnityEngine;

// The scene reload interval, kept as the option text the options page shows.
public class SceneReloader : MonoBehaviour
{
    string Interval = "Never";

    public string GetReloadInterval()
    {
        return Interval;
    }

    public void SetReloadInterval(string s)
    {
        Interval = s;
    }
}
