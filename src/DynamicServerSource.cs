using System.Collections.Generic;
using UnityEngine;

// Live data feed: the variables it keeps up to date and their "asset:prop:key" addresses (lives on the DataCore).
public class DynamicServerSource : MonoBehaviour
{
    // 0 = never disable animation of fast-changing values
    public float SmoothingThreshold = 20;

    Dictionary<SharedVariable, string> Addresses = new Dictionary<SharedVariable, string>();

    public void AddData(SharedVariable v, string address, bool subscribe)
    {
        Addresses[v] = address;
    }

    public string GetAddressForProperty(SharedVariable v)
    {
        string A;
        if (v != null && Addresses.TryGetValue(v, out A))
            return A;
        return string.Empty;
    }
}
