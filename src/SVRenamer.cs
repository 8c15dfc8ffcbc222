using UnityEngine;

// Shows a model's own variable (Property) under an ARDI property name (NewName).
public class SVRenamer : MonoBehaviour
{
    public SharedVariable Property;
    public string NewName;
}
