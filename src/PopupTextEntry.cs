using UnityEngine;
using UnityEngine.UI;

// Text prompt popup: PopupAt shows the panel, its "Prompt" text and its "Input" field holding the
// default text; the "OK" button hides it and hands the entered text to TextHandler.
public class PopupTextEntry : MonoBehaviour
{
    public delegate void HandleTextEntry(string text);
    public enum AppearOnSide { left }

    public HandleTextEntry TextHandler;

    bool wired;

    public void PopupAt(int x, int y, AppearOnSide side, GameObject anchor, string prompt, string defaultText)
    {
        gameObject.SetActive(true);
        GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        transform.Find("Prompt").GetComponent<Text>().text = prompt;
        InputField input = transform.Find("Input").GetComponent<InputField>();
        input.text = defaultText;

        if (!wired)
        {
            wired = true;
            transform.Find("OK").GetComponent<Button>().onClick.AddListener(() =>
            {
                gameObject.SetActive(false);
                TextHandler(input.text);
            });
        }
    }
}
