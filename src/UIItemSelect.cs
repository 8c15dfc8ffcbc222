using UnityEngine;
using UnityEngine.UI;

// A list of rows of which one is selected: the selected row's Image is highlighted.
public class UIItemSelect : MonoBehaviour
{
    GameObject selected;
    Color normal;

    public void SetSelection(GameObject g)
    {
        if (selected != null)
            selected.GetComponent<Image>().color = normal;
        Image img = g.GetComponent<Image>();
        normal = img.color;
        img.color = Color.yellow;
        selected = g;
    }
}
