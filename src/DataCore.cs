using UnityEngine;

// Marks the persistent core GameObject that carries the shared services
// (ARDIServer, InteractionSystem, DynamicServerSource, ScriptQueue, ...).
public class DataCore : MonoBehaviour
{
    static DataCore Core;

    void OnEnable()
    {
        Core = this;
    }

    // The core, made on first use when the scene has none
    public static GameObject GetCore()
    {
        if (Core == null)
            new GameObject("DataCore").AddComponent<DataCore>();
        return Core.gameObject;
    }
}
