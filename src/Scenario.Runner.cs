using System.Collections.Generic;
using UnityEngine;

// The tutorial that the checks report their completed actions to.
public class Scenario : MonoBehaviour
{
    public static Scenario Instance;
    List<string> Completed = new List<string>();

    // (Re)starts the tutorial: this becomes the running scenario with no action completed.
    public void Initialize()
    {
        Instance = this;
        Completed.Clear();
    }

    // A check reports a completed action; with no running scenario there is nothing to report to.
    public static void ActionComplete(string action)
    {
        if (Instance == null)
            return;
        Instance.Completed.Add(action);
        Debug.Log("Scenario action complete: " + action);
    }
}
