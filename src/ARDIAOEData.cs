using UnityEngine;

// Area of effect of an asset, from an "AOE" property.
public class ARDIAOEData : MonoBehaviour
{
    public float Radius;
    public bool DontCluster;
}
