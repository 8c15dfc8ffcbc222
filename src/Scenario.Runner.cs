using UnityEngine;

// The tutorial that the checks report their completed actions to.
public class Scenario : MonoBehaviour
{
    public static Scenario Instance;

    // (Re)starts the tutorial: this becomes the running scenario.
    public void Initialize()
    {
        Instance = this;
    }

    // A check reports a completed action; with no running scenario there is nothing to report to.
    public static void ActionComplete(string action)
    {
        if (Instance == null)
            return;
        Debug.Log("Scenario action complete: " + action);
    }
}
