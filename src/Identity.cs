using UnityEngine;

// Marks a GameObject as an ARDI asset.
public class Identity : MonoBehaviour
{
    /// <summary>
    /// Public fields, so Unity serializes them and shows them in the Inspector.
    /// </summary>
    public int ARDIID;
    public string Name;
    public string TagName;          //ERN
    public bool Searchable = true;
    public bool Secondary;          //A further representation of an asset that lives elsewhere
    public GameObject Redirect;     //The object that really represents the asset
}
