using UnityEngine;

// The move/rotate gizmo. Panel is its drag plane (a flat collider on the panel layer); while
// LockPlaneToCamera is on it faces the camera, brought forward by the dragged mesh's extents.
public class ConnectorGrid : MonoBehaviour
{
	public GameObject Panel;
	public GameObject SelectedObject; // the asset being edited
	public bool LockPlaneToCamera = false;
	public Vector3 MeshExtents;

	Vector3 PanelPosition;
	Quaternion PanelRotation;

	void Start()
	{
		if (Panel != null)
		{
			PanelPosition = Panel.transform.localPosition;
			PanelRotation = Panel.transform.localRotation;
		}
	}

	void Update()
	{
		if (Panel == null)
			return;

		Camera C = Camera.main;
		if (LockPlaneToCamera && C != null)
		{
			// The plane's up (its normal) points back at the camera
			Panel.transform.rotation = Quaternion.LookRotation(C.transform.up, -C.transform.forward);
			Panel.transform.position = transform.position - C.transform.forward * MeshExtents.magnitude;
		}
		else
		{
			Panel.transform.localPosition = PanelPosition;
			Panel.transform.localRotation = PanelRotation;
		}
	}
}
