using UnityEngine;

// Building levels: the children of this object, one per level, known by name.
public class LevelUI : MonoBehaviour
{
    // Shows or hides one level.
    public void MuteLevel(string l)
    {
        foreach (Transform t in transform)
            if (t.name == l)
                t.gameObject.SetActive(!t.gameObject.activeSelf);
    }

    // Shows that level only.
    public void SoloLevel(string l)
    {
        foreach (Transform t in transform)
            t.gameObject.SetActive(t.name == l);
    }
}
