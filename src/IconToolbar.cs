using UnityEngine;

// The icon toolbar: Toggle shows or hides it; its options are child Toggles named after the
// option ("pip" = picture-in-picture).
public class IconToolbar : MonoBehaviour
{
    static IconToolbar bar;

    void OnEnable()
    {
        bar = this;
    }

    public void Toggle()
    {
        gameObject.SetActive(!gameObject.activeSelf);
    }

    public static void SetOption(string opt, bool on)
    {
        bar.transform.Find(opt).GetComponent<UnityEngine.UI.Toggle>().isOn = on;
    }
}
