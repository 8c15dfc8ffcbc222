using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// On an effect card in the model tweak tool: which effect template and instance the card shows,
// and the labels of the values its enabled condition can take (value -> caption). Its condition
// control (the Linktext) offers Always, "When <caption>" for each value, or Inactive.
public class ScriptOptions : MonoBehaviour
{
    public ModelTweakClicker.ScriptedBehaviour Behaviour;
    public int UID;
    public Dictionary<string, string> ValueLookup = new Dictionary<string, string>();
    public int TogglePropID;

    public ModelTweakClicker Tool;
    public PopupListMenu Popup;

    List<string> Choices = new List<string>();

    public void ChooseCondition()
    {
        Choices.Clear();
        Choices.Add("Always^1");
        foreach (KeyValuePair<string, string> V in ValueLookup)
            Choices.Add("When " + V.Value + "^[" + TogglePropID + "|" + V.Key + "]");
        Choices.Add("Inactive^Inactive");
        Popup.Items = Choices;
        Popup.ClickHandler = new PopupListMenu.HandleClick(Choose);
        Popup.PopupAt(0, 0, PopupListMenu.AppearOnSide.right, gameObject, "Enabled", '^');
    }

    void Choose(int i, string code)
    {
        transform.Find("Linktext").GetComponent<Text>().text = Choices[i].Split('^')[0];
        Tool.BindEnable(Behaviour, code, code, UID);
    }
}
