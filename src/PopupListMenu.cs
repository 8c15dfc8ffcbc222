using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Popup list: PopupAt shows the panel with its "Title" text and one button row per entry of Items.
// An entry may read "label<separator>code": the row shows the label and a click hides the popup
// and hands (index, code) to ClickHandler; an entry without the separator is both.
public class PopupListMenu : MonoBehaviour
{
    public delegate void HandleClick(int i, string code);
    public enum AppearOnSide { right }

    public List<string> Items = new List<string>();
    public HandleClick ClickHandler;

    List<GameObject> rows = new List<GameObject>();

    public void PopupAt(int x, int y, AppearOnSide side, GameObject anchor, string title, char separator)
    {
        gameObject.SetActive(true);
        GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        transform.Find("Title").GetComponent<Text>().text = title;

        foreach (GameObject r in rows)
            Destroy(r);
        rows.Clear();

        for (int i = 0; i < Items.Count; i++)
        {
            int index = i;
            string[] parts = Items[i].Split(separator);
            string code = parts[parts.Length - 1];

            GameObject row = new GameObject("Item" + i);
            row.transform.SetParent(transform, false);
            row.AddComponent<Text>().text = parts[0];
            row.AddComponent<Button>().onClick.AddListener(() =>
            {
                gameObject.SetActive(false);
                ClickHandler(index, code);
            });
            rows.Add(row);
        }
    }
}
