using UnityEngine;
using UnityEngine.EventSystems;

// Relocation tool for an asset's default position: the editor sets the asset and enables it; the next
// left click places the asset where it hits the scene and saves that as asset ARDIID's location.
public class AssetPlacementUI : MonoBehaviour
{
	public int ARDIID;
	public GameObject ToRelocate;
	public EditorMode Editor;

	// The click is the relocation's, not a selection
	void OnEnable()
	{
		GetComponent<VEMouseUI>().enabled = false;
	}

	void OnDisable()
	{
		GetComponent<VEMouseUI>().enabled = true;
	}

	void Update()
	{
		// editing has ended (Save, Stop) before a click
		if (!Editor.EditInterface.activeSelf)
			enabled = false;
		if (!enabled || !Input.GetMouseButtonDown(0) || EventSystem.current.IsPointerOverGameObject())
			return;
		RaycastHit Hit;
		if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out Hit))
			return;
		ToRelocate.transform.position = Hit.point;
		enabled = false;
		// The editor's save: the edited asset (ToRelocate) to /api/setlocation, kept when editing stops
		Editor.Save();
	}
}
