using System.Collections.Generic;
using UnityEngine;

// On an effect card in the model tweak tool: which effect template and instance the card shows,
// and the labels of the values its enabled condition can take (value -> caption)
public class ScriptOptions : MonoBehaviour
{
    public ModelTweakClicker.ScriptedBehaviour Behaviour;
    public int UID;
    public Dictionary<string, string> ValueLookup = new Dictionary<string, string>();
    public int TogglePropID;
}
