using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//Module for placing connection points onto meshes
//One part of controlling the pathfinding editor

public class ConnectionPointEditor : MonoBehaviour {
	/// <summary>
	/// Spawned as a copy for every ConnectionPoint on this object and for the mouse marker, so it
	/// needs a usable transform and may be inactive.
	/// </summary>
	public GameObject TemplatePoint;
	public ConnectionEditor ConEditor;
	public LayerMask EditorMask;
	List<GameObject> Points = new List<GameObject>();
	GameObject MousePoint;
	private BoxCollider OriginalBox;
	private MeshCollider NewMesh;
	private int OriginalLayer;
	//What the camera is linked to
	public GameObject NextObject;
	public PathEditorControl PathEditor;
	/// <summary>
	/// Markers and this object are moved to this layer while editing and the object's layer is
	/// restored on disable or destroy.
	/// </summary>
	public int EditorLayer = 27;
	public Vector3 SourcePoint = Vector3.zero;
	public enum ActiveMode {
		choosing,
		sizing,
		adjusting
	}
	public ActiveMode Mode;
	//Results gleaned from the editor
	public ConnectionPoint.PointInfo Clicked;
	GameObject SelectedPoint;

	//If not using connection points
	GameObject CustomAttach;

	/// <summary>
	/// Gives each existing ConnectionPoint a clickable marker, swaps the box collider for a mesh
	/// collider so clicks land on the real surface, and moves the object onto the editor layer.
	/// </summary>
	void Start () {
		OriginalLayer = gameObject.layer;
		ConnectionPoint[] CPs = gameObject.GetComponents<ConnectionPoint>();
		foreach (ConnectionPoint CP in CPs) {
			GameObject NewPoint = Instantiate<GameObject>(TemplatePoint);
			NewPoint.SetActive(true);
			NewPoint.transform.SetParent(gameObject.transform, false);
            // Position, normal and size are local to this object, which is why the marker is
            // parented with worldPositionStays false first.
            NewPoint.transform.localPosition = CP.Detail.Position;
            NewPoint.transform.localRotation = Quaternion.LookRotation(CP.Detail.Normal);
			NewPoint.transform.localScale = CP.Detail.Size;
			NewPoint.layer = EditorLayer;
			// The added collider is what the choosing raycast hits to pick an existing point.
			BoxCollider C = NewPoint.AddComponent<BoxCollider>();
			Points.Add(NewPoint);
		}
		if(NextObject != null) {
			//Set inital values in the path editor
			PathEditor.Clear();
		}

		MousePoint = Instantiate<GameObject>(TemplatePoint);
        MousePoint.transform.parent = gameObject.transform;
        MousePoint.transform.position = Vector3.zero;
        MousePoint.transform.localRotation = Quaternion.identity;
		MousePoint.transform.localScale = new Vector3(0.15f, 0.15f, 0.15f);
		MousePoint.layer = EditorLayer;
		MousePoint.SetActive(false);
		// Kept only so it can be re-enabled when editing ends.
		BoxCollider OBox = gameObject.GetComponent<BoxCollider>();
		if(OBox != null) {
			OriginalBox = OBox;
		}

		MeshCollider Mesh = gameObject.GetComponent<MeshCollider>();
		if(Mesh == null) {
			MeshFilter MF = gameObject.GetComponent<MeshFilter>();
			if(MF != null) {
				Mesh = gameObject.AddComponent<MeshCollider>();
                Mesh.sharedMesh = MF.sharedMesh;
				// NewMesh is what gets turned off again on exit, and that only happens if a box
				// collider was found.
				NewMesh = Mesh;
			}
			
		} else {
			NewMesh = Mesh;
		}
		if(Mesh != null) {
			Mesh.enabled = true;
		}
		if(OBox != null) {
			OBox.enabled = false;
		}
        
        gameObject.layer = EditorLayer;
		// With no NextObject this editor places the end of the link.
		if(NextObject == null) {
			scriptperspective.Standalone(gameObject, "auto");
			ConEditor.SetText("Click where the connection ends, or choose below...");
		}
	}

	//Restore the object back to how it was with correct collider settings
	void OnDisable() {
		foreach(GameObject P in Points) {
			Destroy(P);
		}
		if(MousePoint != null) {
			Destroy(MousePoint);
		}
		if(OriginalBox != null) {
			OriginalBox.enabled = true;
			if(NewMesh != null) {
				NewMesh.enabled = false;
			}
		}
		gameObject.layer = OriginalLayer;
	}

	void OnDestroy() {
		foreach(GameObject P in Points) {
			Destroy(P);
		}
		if(MousePoint != null) {
			Destroy(MousePoint);
		}
		if(OriginalBox != null) {
			OriginalBox.enabled = true;
			if(NewMesh != null) {
				NewMesh.enabled = false;
			}
		}
		gameObject.layer = OriginalLayer;
	}

	/// <summary>
	/// The mode runs choosing, then sizing, then adjusting, then commit; sizing is skipped for the
	/// end object.
	/// </summary>
	void Update () {
		if(Mode == ActiveMode.adjusting) {
			Vector3 MoveDir = Vector3.zero;
			if(Input.GetKey(KeyCode.Keypad4)) {
				MoveDir.x = -1;
			}
			if(Input.GetKey(KeyCode.Keypad6)) {
				MoveDir.x = 1;
			}
			if(Input.GetKey(KeyCode.Keypad2)) {
				MoveDir.y = -1;
			}
			if(Input.GetKey(KeyCode.Keypad8)) {
				MoveDir.y = 1;
			}
			if(MoveDir != Vector3.zero) {
				//Take smaller steps
				float MoveSize = 0.1f;
				if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
					MoveSize = 1f;
				}
				// Starts one unit out along the marker's facing direction, shifted by the keypad
				// step, and casts back towards the surface so the marker slides over the mesh. At
				// 60 fps a plain step is 0.1/60, or about 0.0017 units per frame, and shift gives
				// ten times that.
				Ray R = new Ray(SelectedPoint.transform.position + (SelectedPoint.transform.forward) + (MoveDir) * Time.deltaTime * MoveSize, -SelectedPoint.transform.forward);
				RaycastHit Hit = new RaycastHit();
				// Three units reach back past the surface; only the editor layer is hit.
				if(Physics.Raycast(R, out Hit, 3, EditorMask)) {
					if(Hit.collider.gameObject == gameObject) {
						SelectedPoint.transform.position = Hit.point;
						SelectedPoint.transform.rotation = Quaternion.LookRotation(Hit.normal);
					}		
				} else {
					// If the shifted ray misses, for example past an edge, the direction is tilted
					// back against the move so it can catch the surface around the corner.
					Ray R2 = new Ray(R.origin, (R.direction - MoveDir).normalized);
					if(Physics.Raycast(R2, out Hit, 3, EditorMask) && Hit.collider.gameObject == gameObject) {
						SelectedPoint.transform.position = Hit.point;
						SelectedPoint.transform.rotation = Quaternion.LookRotation(Hit.normal);
					}
				}
				
			}
			
			if(Input.GetMouseButtonDown(0)) {
				// A click while adjusting commits the marker's current world pose and scale.
				Commit(gameObject, SelectedPoint.transform.position, SelectedPoint.transform.forward, SelectedPoint.transform.lossyScale);
			}
		} else if(Mode == ActiveMode.sizing) {
			//Use plane trace instead
			//And leave room for adjustment
			Plane SPlane = new Plane(SelectedPoint.transform.forward, SelectedPoint.transform.position);
			Ray R = Camera.main.ScreenPointToRay(Input.mousePosition);
			float I = 0;
			if(SPlane.Raycast(R, out I)) {
				Vector3 RP = R.origin + (R.direction * I);
				Vector3 CR = RP - SelectedPoint.transform.position;
				//Incorporate local object scale
				CR = (CR) * gameObject.transform.lossyScale.magnitude;
				float FScale = 0.1f;
				float LS = CR.magnitude;
				// The scale never drops below 0.1, so the connection always stays visible.
				if(LS > 0.1f) {
					FScale = LS;
				}
				SelectedPoint.transform.localScale = new Vector3 (FScale, FScale, FScale);
			}

			if(Input.GetMouseButtonDown(0)) {
				Mode = ActiveMode.adjusting;
				ConEditor.SetText("Use the keypad to perform any final adjustments on the position of the connector.");
			}
			
		} else {
			RaycastHit Hit = new RaycastHit();	

			Ray R = Camera.main.ScreenPointToRay(Input.mousePosition);
			// Only the editor layer (this object, the target and the markers) is hit.
			if(Physics.Raycast(R, out Hit, Mathf.Infinity, 1 << EditorLayer)) {
				int Iter = -1;
				foreach(GameObject G in Points) {
					Iter ++;
					if(G == Hit.collider.gameObject) {
						//Check the prescense of a connection point and store the info
						Clicked = new ConnectionPoint.PointInfo(G);
						
						if(Input.GetMouseButtonDown(0)) {
							SelectedPoint = G;
							//No longer a placeholder point
							Commit(gameObject, G.transform.position, G.transform.forward, G.transform.lossyScale);
						}
					}
				}
				//If it has traced the mesh itself
				if(Hit.collider.gameObject == gameObject) {
					//Snap to inital points
					AttachToModel(Hit.point, Hit.normal);
					if(Input.GetMouseButtonDown(0)) {
						SelectedPoint = MousePoint;
						Adjustment();
					}
				} else {
					MousePoint.SetActive(false);
				}

			}
		}
	}
	/// <summary>
	/// Only the start object gets a user-chosen size; the end object keeps the size given by
	/// AttachToModel.
	/// </summary>
	void Adjustment() {
		Mode = ActiveMode.sizing;
		//If it's the first node, do not set size, don't want users fiddling too much
		if(NextObject == null) {
			//Set unusable connection size
			Mode = ActiveMode.adjusting;
			ConEditor.SetText("Use the keypad to perform any final adjustments on the position of the connector.");
		} else {
			ConEditor.SetText("Move the mouse to adjust the scale of the connection...");
		}
	}

	//Adjusts camera for next object
	void FocusOnNext() {
		Camera.main.transform.parent.SetParent(NextObject.transform, false);
	}
	//A row of the connection editor's list picks the i-th connection point, as a click on its marker does
	public void Choose(int i) {
		GameObject G = Points[i];
		Commit(gameObject, G.transform.position, G.transform.forward, G.transform.lossyScale);
	}
	//Commits gathered data to the connection editor

	void Commit(GameObject G, Vector3 P, Vector3 V, Vector3 S) {
		SelectedPoint = null;
		if(NextObject != null) {
			PathEditor.SetStartpoint(G, P, V, S);
			// The new editor's NextObject is null, so it becomes the end editor.
			ConnectionPointEditor nextEditor = NextObject.AddComponent<ConnectionPointEditor>();
			nextEditor.PathEditor = PathEditor;
			nextEditor.TemplatePoint = TemplatePoint;
			nextEditor.EditorLayer = EditorLayer;
			nextEditor.EditorMask = EditorMask;
			nextEditor.NextObject = null;
			nextEditor.SourcePoint = G.transform.position;
			nextEditor.ConEditor = ConEditor;
			FocusOnNext();
		} else {
			PathEditor.SetEndpoint(G, P, V);
			PathEditor.ConnectAssets();
			//Edit text
			ConEditor.SetText("Draw the route your pipework takes.\nUse <i>shift</i> to disable clamping.");
		}
		Destroy(this);
	}

	void AttachToModel(Vector3 Point, Vector3 Normal) {
		if(NextObject == null) {
			// On the end object the cursor point is passed through PathEditor.Clipper with 1.5
			// before placing the marker.
			Vector3 NP = PathEditor.Clipper(Point, 1.5f);
			if(NP != Point) {
				Point = NP;
			}
		}
		MousePoint.SetActive(true);
		MousePoint.transform.position = Point;
        MousePoint.transform.rotation = Quaternion.LookRotation(Normal);
        if (NextObject != null) {
            MousePoint.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        } else {
            float S = PathEditor.LineSize();
            
            MousePoint.transform.localScale = new Vector3(S, S, S);
        }
	}
}
