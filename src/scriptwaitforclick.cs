using UnityEngine;
using UnityEngine.UI;

// <waitforclick Caption="…" />: shows the caption with a button and holds the queue until it is clicked.
public class scriptwaitforclick : ScriptStep
{
    GameObject Shown;
    bool Clicked;

    public override void Begin()
    {
        Shown = new GameObject("Caption");
        Shown.AddComponent<Text>().text = Attr("Caption");
        Shown.AddComponent<Button>().onClick.AddListener(() => Clicked = true);
    }

    public override bool Done()
    {
        if (!Clicked)
            return false;
        Object.Destroy(Shown);
        return true;
    }
}
