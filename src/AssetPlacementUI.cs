using UnityEngine;

// Relocation tool for an asset's default position: the editor sets the asset and enables it.
public class AssetPlacementUI : MonoBehaviour
{
	public int ARDIID;
	public GameObject ToRelocate;
}
