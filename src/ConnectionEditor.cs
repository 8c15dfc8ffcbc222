/*
 * Runs an interactive editor session that links two assets by a physical relationship, lets the
 * user place a polyline of points between them, and posts that path to the server. StartConnecting
 * lists the start asset's physical relationships. RelSelected then fixes Target and
 * ActiveRelationship, fades every other object and moves both assets onto the editor layer.
 * EndPoint switches the list to the target's connection points, and Completed undoes the fade, the
 * layers and the mode. BeginDrawing seeds a LinkEditorAdjustable on ExitPoint whose WorldPoints
 * array DropPoint grows, and FinishDrawing serializes those points relative to the two assets and
 * saves them. SaveDetail, set by Completed, gates both save coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Completed fetches EditorMode with GetComponent, and this attribute makes Unity add that
/// component alongside this one.
/// </summary>
[RequireComponent(typeof(EditorMode))]

public class ConnectionEditor : MonoBehaviour
{
	/// <summary>
	/// Of these states, UpdateUI builds lists only for ChooseType, ChooseStartPoint and
	/// ChooseEndPoint; Copy is entered only from OfferCopyMode.
	/// </summary>
	private enum CurrentState
	{
		Inactive,
		ChooseType,
		ChooseRel,
		ChooseStartPoint,
		Copy,
		Drawing,
		Editing,
		ChooseEndPoint
	}

	private enum MovementDirection
	{
		none,
		right,
		up,
		forward
	}

	/// <summary>
	/// A value of -1 means no camera transition has started; BeginDrawing stores Time.time here,
	/// and Update returns early only while this is -1 and the state is Inactive.
	/// </summary>
	private float TransitionTime = -1;

	private GameObject StartPoint;
	private GameObject Target;

	/// <summary>
	/// ExitPoint carries the LinkEditorAdjustable and is the first world point of the drawn line;
	/// EntryPoint is a snap target in PointClipper and is sent as "epoint" by SaveConnection.
	/// </summary>
	private GameObject ExitPoint;
	private GameObject EntryPoint;

	public GameObject OtherUIs;
	public GameObject ConnectionUI;
	public Text UIHelpText;
	public GameObject UIRelationshipButton;

	public LayerMask ColliderMask;
	public LayerMask EditorMask;
	public LayerMask OffsetMask;
	public LayerMask WidgetMask;

	public int LayerID;

	public Material PointEditMaterial;
	public Mesh PointEditMesh;

	public GameObject PointEditWidget;

	public PathEditorControl PathEditor;

	private CurrentState State;

	private Vector3 OriginalPos;
	private Vector3 DestinationPos;
	private float OriginalOffset;
	private float DestinationOffset;

	private MovementDirection PointMovement;
	private Vector3 PointMovementBase = Vector3.zero;
	private Vector3 PointMovementOriginalPos = Vector3.zero;

	private GameObject PointMovementObject;

	/// <summary>
	/// Set by RelSelected and matched by name against RelationshipDetails when saving; while it is
	/// empty the saved relationship ID is 0.
	/// </summary>
	public string ActiveRelationship = string.Empty;

	public Material OtherRelationshipMaterial;

	/// <summary>
	/// Distance in world units within which a coordinate is pulled onto a snap point, compared per
	/// axis rather than by full 3D distance.
	/// </summary>
	private float ClampThreshold = 0.25f;
	/// <summary>
	/// Cleared and refilled by BeginDrawing with every point after the first of each existing
	/// relationship path.
	/// </summary>
	private List<Vector3> SnapPoints = new List<Vector3>();

	private List<LinkedPoint> LinkedPoints;

	private GameObject Marker;

	private Vector3 MouseClickPos;

	private Quaternion StartPointRotation;
	private Quaternion OriginalRotation;
	private Quaternion DestinationRotation;

	private Vector3 InitialTouch;

	/// <summary>
	/// Origin for the shift-key axis lock in PointClipper and the default position of a point made
	/// by DropPoint.
	/// </summary>
	private Vector3 OriginalExtrudePos;

	private Vector3 LastExtrudePos;

	private bool Extruding;
	private bool PointDropped;

	private LinkEditorAdjustable LEA;
	private List<GameObject> DisplayedLines = new List<GameObject>();

	/// <summary>
	/// Read by both save coroutines before anything is sent; Completed overwrites it with its
	/// SaveIt argument.
	/// </summary>
	private bool SaveDetail = true;
	private int StartLayer, TargetLayer; // the assets' own layers, put back by Completed

	private GameObject LineEditControl;
	public GameObject LineEditPrefab;
	public Material NewLineMaterial;
	public Material FinalLineMaterial;

	/// <summary>
	/// Entry point of the session: the state must be ChooseType before UpdateUI so that it builds
	/// the relationship list for Origin.
	/// </summary>
	public void StartConnecting(GameObject Origin)
	{
		this.State = CurrentState.ChooseType;
		this.StartPoint = Origin;

		this.ConnectionUI.SetActive(true);
		this.UpdateUI();
	}

	public List<string> RelationshipsHit;

	/// <summary>
	/// Enabling and disabling this component swaps which UI is visible, so the connection UI and
	/// the other UIs are never shown together by these two handlers.
	/// </summary>
	void OnEnable()
	{
		this.ConnectionUI.SetActive(true);
		this.OtherUIs.SetActive(false);
	}

	void OnDisable()
	{
		this.OtherUIs.SetActive(true);
		this.ConnectionUI.SetActive(false);
	}

	/// <summary>
	/// Adjusts a raw hit position in three stages: an optional axis lock, a per-axis snap to
	/// SnapPoints that skips locked axes, and a per-axis snap to EntryPoint.
	/// </summary>
	Vector3 PointClipper(Vector3 StrikePos)
	{
		bool x = false, y = false, z = false;

		// With shift held, only the largest component of the offset from OriginalExtrudePos
		// survives, and the other two axes are marked so the SnapPoints loop leaves them alone.
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			Vector3 Offset = StrikePos - this.OriginalExtrudePos;

			Vector3 Result = Offset;
			Vector3 Absolute = new Vector3(Mathf.Abs(Offset.x), Mathf.Abs(Offset.y), Mathf.Abs(Offset.z));

			// Ties fall through to the z branch: an offset of (1, 1, 0) fails both strict
			// comparisons, so Result becomes (0, 0, 0) and the position returns to
			// OriginalExtrudePos.
			if (Absolute.x > Absolute.y && Absolute.x > Absolute.z)
			{
				Result = new Vector3(Offset.x, 0, 0);
				y = true;
				z = true;
			}
			else if (Absolute.y > Absolute.z && Absolute.y > Absolute.x)
			{
				Result = new Vector3(0, Offset.y, 0);
				x = true;
				z = true;
			}
			else
			{
				Result = new Vector3(0, 0, Offset.z);
				x = true;
				y = true;
			}


			StrikePos = this.OriginalExtrudePos + Result;
		}

		// Each axis is tested against every snap point in turn, so a later point within 0.25
		// overrides an earlier one; for example, x = 2.0 next to a point with x = 2.1 becomes 2.1.
		foreach (Vector3 SP in SnapPoints)
		{
			if (Mathf.Abs(StrikePos.x - SP.x) < this.ClampThreshold && !x)
			{
				StrikePos.x = SP.x;
			}

			if (Mathf.Abs(StrikePos.y - SP.y) < this.ClampThreshold && !y)
			{
				StrikePos.y = SP.y;
			}

			if (Mathf.Abs(StrikePos.z - SP.z) < this.ClampThreshold && !z)
			{
				StrikePos.z = SP.z;
			}

		}

		{
			// Unlike the loop above, this snap does not check the lock flags, so EntryPoint
			// coordinates within the threshold are applied on every axis.
			Vector3 SE = this.EntryPoint.transform.position;
			if (Mathf.Abs(StrikePos.x - SE.x) < this.ClampThreshold)
			{
				StrikePos.x = SE.x;
			}
			if (Mathf.Abs(StrikePos.y - SE.y) < this.ClampThreshold)
			{
				StrikePos.y = SE.y;
			}
			if (Mathf.Abs(StrikePos.z - SE.z) < this.ClampThreshold)
			{
				StrikePos.z = SE.z;
			}
		}

		return StrikePos;
	}

	void Update()
	{
		if ((this.State == CurrentState.Inactive) && (TransitionTime == -1))
		{
			return;
		}
	}

	public GameObject ConnectionPointPrefab;

	private List<string> CopyTargets;
	private List<GameObject> TempPoints;

	/// <summary>
	/// Needs StartPoint and ExitPoint already assigned. It records the camera rig's current pose
	/// and the target pose, creates the line edit control at ExitPoint, and draws each existing
	/// relationship path of StartPoint as a tube that also supplies snap points.
	/// </summary>
	void BeginDrawing()
	{
		this.TransitionTime = Time.time;
		this.OriginalPos = Camera.main.transform.parent.position;
		this.OriginalRotation = Camera.main.transform.parent.rotation;
		this.DestinationRotation = this.StartPointRotation;
		this.DestinationPos = ExitPoint.transform.position;

		Debug.Log("Rotating From " + this.OriginalRotation + " to " + this.StartPointRotation);

		this.LineEditControl = Instantiate(this.LineEditPrefab);
		this.LineEditControl.SetActive(true);
		this.LineEditControl.transform.position = this.ExitPoint.transform.position;
		this.LineEditControl.transform.rotation = this.ExitPoint.transform.rotation;
		this.LineEditControl.transform.localScale = new Vector3(1, 1, 1);
		this.LineEditControl.transform.parent = null;

		// The new line starts with one world point, ExitPoint itself; DropPoint inserts further
		// points before the last entry.
		this.LEA = this.ExitPoint.AddComponent<LinkEditorAdjustable>();
		this.LEA.AutoSplit = false;
		this.LEA.MaterialToUse = this.NewLineMaterial;
		this.LEA.WorldPoints = new GameObject[1];
		this.LEA.WorldPoints[0] = this.ExitPoint;

		RelationshipPathCollection RPC = DataCore.GetCore().GetComponent<RelationshipPathCollection>();
		RelationshipPathUser RPU = this.StartPoint.GetComponent<RelationshipPathUser>();

		this.SnapPoints.Clear();

		RelatedTo[] OP = StartPoint.GetComponents<RelatedTo>();
		RelationshipDetails RD = DataCore.GetCore().GetComponent<RelationshipDetails>();

		if (OP != null)
		{
			foreach (RelatedTo Rel in OP)
			{
				// Draw Rel...							
				Vector3[] DrawPoints = RPC.GetPath(this.StartPoint, Rel.Target, RD.GetIDForName(Rel.Relationship));
				// Paths with two or fewer points are neither drawn nor used for snapping.
				if ((DrawPoints == null) || (DrawPoints.Length <= 2))
				{
					continue;
				}

				GameObject G = new GameObject();
				G.name = "Other Relationship";
				G.transform.localPosition = Vector3.zero;
				G.transform.localScale = Vector3.one;
				G.transform.localRotation = Quaternion.identity;

				DisplayedLines.Add(G);

				ShowLinkageSmooth.LinkagePoint Last = null;
				ShowLinkageSmooth SLS = G.AddComponent<ShowLinkageSmooth>();
				SLS.BaseElement = new ShowLinkageSmooth.LinkagePoint();
				SLS.BaseElement.Parent = null;
				SLS.BaseElement.position = DrawPoints[0];
				SLS.BaseElement.rotation = Quaternion.identity;
				SLS.Radius = 0.05f;
				Last = SLS.BaseElement;

				// Builds a singly linked chain from DrawPoints[0]; the first point is the chain
				// base and is not added to SnapPoints.
				for (int i = 1; i < DrawPoints.Length; i++)
				{
					SnapPoints.Add(DrawPoints[i]);
					ShowLinkageSmooth.LinkagePoint Next = new ShowLinkageSmooth.LinkagePoint();
					Next.Parent = Last;
					Next.position = DrawPoints[i];
					Next.rotation = Quaternion.identity;

					Last.Children = new ShowLinkageSmooth.LinkagePoint[1];
					Last.Children[0] = Next;

					Last = Next;
				}

				MeshFilter MF = G.AddComponent<MeshFilter>();
				MeshRenderer MR = G.AddComponent<MeshRenderer>();

				Material[] MS = new Material[1];
				MS[0] = this.OtherRelationshipMaterial;
				MR.materials = MS;
			}
		}
	}

	/// <summary>
	/// Drops a point at the control's current position, then pins the last WorldPoints slot to
	/// ExitPoint and rebuilds the line.
	/// </summary>
	void AutoComplete()
	{
		// Drop current point...
		this.DropPoint(true);
		this.LEA.WorldPoints[this.LEA.WorldPoints.Length - 1] = this.ExitPoint;
		this.LEA.Rebuild();
	}

	/// <summary>
	/// Creates a point at OriginalExtrudePos, or at the line edit control when CurrentPos is true,
	/// copying the control's scale and rotation, and inserts it just before the last element.
	/// </summary>
	void DropPoint(bool CurrentPos = false)
	{
		GameObject NewPoint = new GameObject();
		if (!CurrentPos)
		{
			NewPoint.transform.position = this.OriginalExtrudePos;
		}
		else
		{
			NewPoint.transform.position = this.LineEditControl.transform.position;
		}

		NewPoint.transform.localScale = LineEditControl.transform.localScale;
		NewPoint.transform.rotation = LineEditControl.transform.rotation;

		GameObject[] Base = new GameObject[this.LEA.WorldPoints.Length + 1];

		for (int i = 0; i < this.LEA.WorldPoints.Length; i++)
		{
			Base[i] = this.LEA.WorldPoints[i];
		}

		// The old last element moves one slot on and the new point takes its place: [A, B] becomes
		// [A, New, B], and [A] becomes [New, A].
		Base[this.LEA.WorldPoints.Length] = Base[this.LEA.WorldPoints.Length - 1];
		Base[this.LEA.WorldPoints.Length - 1] = NewPoint;

		this.LEA.WorldPoints = Base;

		this.PointDropped = true;
	}

	/// <summary>
	/// Clears the widgets, preview tubes and marker, then encodes WorldPoints as a '|' separated
	/// string and hands it to SaveConnectionPoints before destroying the edit control.
	/// </summary>
	void FinishDrawing()
	{
		this.LEA.DestroyWidgets();

		if (this.DisplayedLines != null)
		{
			foreach (GameObject D in this.DisplayedLines)
			{
				Destroy(D);
			}
		}

		if (this.Marker != null)
		{
			Destroy(this.Marker);
			this.Marker = null;
		}


		VEMouseUI VEM = Camera.main.GetComponent<VEMouseUI>();
		VEM.ShowControls();

		// Build Path...
		string Path = string.Empty;

		// The first point is written as "A-<start ARDIID>:x,y,z", the last as "|A-<target
		// ARDIID>:x,y,z", and every point between as "|x,y,z", all using invariant culture so the
		// decimal separator is '.'. With a single point only the first form is written.
		int z = -1;
		foreach (GameObject Point in this.LEA.WorldPoints)
		{
			z++;

			if (z == 0)
			{
				// Reparenting before reading localPosition makes the end coordinates relative to
				// the asset they attach to.
				Point.transform.parent = this.StartPoint.transform;
				Path += "A-" + this.StartPoint.gameObject.GetComponent<Identity>().ARDIID;

				Vector3 V = Point.transform.localPosition;
				Path += ":" + V.x.ToString(CultureInfo.InvariantCulture) + "," + V.y.ToString(CultureInfo.InvariantCulture) + "," + V.z.ToString(CultureInfo.InvariantCulture);
			}
			else if (z == this.LEA.WorldPoints.Length - 1)
			{
				Point.transform.parent = this.Target.transform;

				Path += "|A-" + this.Target.gameObject.GetComponent<Identity>().ARDIID;

				Vector3 V = Point.transform.localPosition;
				Path += ":" + V.x.ToString(CultureInfo.InvariantCulture) + "," + V.y.ToString(CultureInfo.InvariantCulture) + "," + V.z.ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				Vector3 V = Point.transform.localPosition;
				Path += "|" + V.x.ToString(CultureInfo.InvariantCulture) + "," + V.y.ToString(CultureInfo.InvariantCulture) + "," + V.z.ToString(CultureInfo.InvariantCulture);
			}

		}

		// The coroutine is started by name, so its single argument is passed as an object array
		// and unpacked there.
		this.StartCoroutine("SaveConnectionPoints", new object[] { Path });
		Destroy(LineEditControl);
	}
	

	/// <summary>
	/// Posts fromid, toid, the encoded points and a relationship ID to the ARDIServer WebURL, and
	/// logs the response text and any error.
	/// </summary>
	private IEnumerator SaveConnectionPoints(object[] Ob)
	{
		if (SaveDetail)
		{

			Debug.Log("Saving Connection Between Items");

			string Path = (string)Ob[0];

			string ServerName = DataCore.GetCore().GetComponent<ARDIServer>().WebURL;

			WWWForm WF = new WWWForm();
			WF.AddField("fromid", this.StartPoint.GetComponent<Identity>().ARDIID);
			WF.AddField("toid", this.Target.GetComponent<Identity>().ARDIID);
			WF.AddField("points", Path);

			int RelID = 0;
			Debug.Log("Searching For Active Relationship: " + ActiveRelationship);
			// The last RelDetail whose Name matches wins; with no match, or no active
			// relationship, rel is sent as 0.
			if (this.ActiveRelationship != string.Empty)
			{				
				RelationshipDetails RD = DataCore.GetCore().GetComponent<RelationshipDetails>();
				foreach (RelDetail Det in RD.Relationships)
				{
					if (Det.Name == this.ActiveRelationship)
					{						
						RelID = Det.ID;
					}
				}
			}
			

			WF.AddField("rel", RelID);

			Debug.Log("FromID = " + StartPoint.GetComponent<Identity>().ARDIID + " to " + Target.GetComponent<Identity>().ARDIID + " via relationship " + RelID);
			Debug.Log("Points = " + Path);
			WWW www = new WWW("http://" + ServerName + "/api/saveconnection", WF);

			// Waits for the request to finish before reading text or error.
			yield return www;

			Debug.Log("Saved Connection via http://" + ServerName + "/api/saveconnection - " + www.text);

			if (string.IsNullOrEmpty(www.error) != true)
			{
				Debug.LogError("Failure: " + www.error);
			}
		}
	}

	/// <summary>
	/// Removes every sibling of the template button under its parent, keeping the template itself
	/// so later calls can still clone it.
	/// </summary>
	void EraseUIList()
	{
		Transform T = this.UIRelationshipButton.transform.parent;

		for (int i = T.childCount - 1; i >= 0; i--)
		{
			GameObject G = T.GetChild(i).gameObject;
			if (G == this.UIRelationshipButton)
			{
				continue;
			}

			Destroy(G);
		}
	}

	/// <summary>
	/// G is not used; this always finishes with saving enabled.
	/// </summary>
	public void Complete(GameObject G)
	{
		this.Completed();
	}

	/// <summary>
	/// Rebuilds the button list for the current state, stacking each clone 5 units below the
	/// previous one from y = 0 downwards.
	/// </summary>
	void UpdateUI()
	{
		if (this.State == CurrentState.ChooseType)
		{
			float ypos = 0;
			int index = -1;

			this.UIHelpText.text = "Draw the relationship where this asset...";
			EraseUIList();

			RelatedTo[] Rels = this.StartPoint.GetComponents<RelatedTo>();

			foreach (ARDIServer.Rel R in DataCore.GetCore().GetComponent<ARDIServer>().ARDIRelationships)
			{
				index++;

				// Only relationships whose Style is "physical", in any letter case, produce
				// buttons, one for each RelatedTo on the start asset with the same name.
				if (R.Style.ToLower() == "physical")
				{
					int z = -1;
					foreach (RelatedTo Rel in Rels)
					{
						z++;
						if (Rel.Relationship != R.Name)
						{
							continue;
						}

						// The lambdas capture this copy rather than z, so each button keeps its
						// own index; the index counts every RelatedTo component, including
						// unmatched ones, which is what RelSelected expects.
						int indx = z;

						GameObject Button = Instantiate(this.UIRelationshipButton);
						Button.transform.SetParent(this.UIRelationshipButton.transform.parent, false);
						RectTransform BT = Button.GetComponent<RectTransform>();
						BT.anchoredPosition = new Vector3(0, ypos);

						Text T = Button.transform.Find("AssetName").gameObject.GetComponent<Text>();
						Identity ID = Rel.Target.GetComponent<Identity>();
						T.text = ID.Name;
						UnityEngine.UI.Button B = T.gameObject.GetComponent<UnityEngine.UI.Button>();
						B.onClick.AddListener(() => { this.RelSelected(indx); });

						T = Button.transform.Find("RelatedBy").gameObject.GetComponent<Text>();
						// The label is the downstream wording when the relation runs forwards from
						// this asset and the upstream wording otherwise.
						if (Rel.Forwards)
						{
							T.text = R.Downstream;
						}
						else
						{
							T.text = R.Upstream;
						}

						B = T.gameObject.GetComponent<UnityEngine.UI.Button>();
						B.onClick.AddListener(() => { this.RelSelected(indx); });

						Image C = Button.transform.Find("LeftColour").gameObject.GetComponent<Image>();
						C.color = R.Colour;

						// With two buttons 30 units tall, ypos goes 0, -35, -70, and the container
						// below is sized to 75.
						ypos -= (BT.sizeDelta.y + 5);
						Button.SetActive(true);
					}
				}

				// Runs on every pass of the outer loop, so the final height reflects all buttons
				// placed so far.
				RectTransform RT = this.UIRelationshipButton.transform.parent.GetComponent<RectTransform>();
				RT.sizeDelta = new Vector2(RT.sizeDelta.x, (-ypos) + 5);
			}
		}

		if (this.State == CurrentState.ChooseStartPoint)
		{
			EraseUIList();

			float ypos = 0;

			ConnectionPoint[] Rels = this.StartPoint.GetComponents<ConnectionPoint>();

			int z = -1;
			foreach (ConnectionPoint Rel in Rels)
			{
				z++;

				int indx = z;

				GameObject Button = Instantiate(this.UIRelationshipButton);
				Button.transform.SetParent(this.UIRelationshipButton.transform.parent, false);
				RectTransform BT = Button.GetComponent<RectTransform>();
				BT.anchoredPosition = new Vector3(0, ypos);

				Text T = Button.transform.Find("AssetName").gameObject.GetComponent<Text>();
				T.text = Rel.Name;
				UnityEngine.UI.Button B = T.gameObject.GetComponent<UnityEngine.UI.Button>();
				// Clicking either text forwards the index to the ConnectionPointEditor that
				// RelSelected added to the start asset.
				B.onClick.AddListener(() => { this.StartPoint.GetComponent<ConnectionPointEditor>().Choose(indx); });

				T = Button.transform.Find("RelatedBy").gameObject.GetComponent<Text>();
				T.text = "Connection Point";

				B = T.gameObject.GetComponent<UnityEngine.UI.Button>();
				B.onClick.AddListener(() => { this.StartPoint.GetComponent<ConnectionPointEditor>().Choose(indx); });

				ypos -= (BT.sizeDelta.y + 5);

				Button.SetActive(true);
			}

			// When the asset has connection points, the prompt set by RelSelected stays in place.
			if (Rels.Length == 0)
			{
				this.UIHelpText.text = "Click where you would like to begin the connection.";
			}
		}

		if (this.State == CurrentState.ChooseEndPoint)
		{
			EraseUIList();

			float ypos = 0;

			ConnectionPoint[] Rels = this.Target.GetComponents<ConnectionPoint>();

			int z = -1;
			foreach (ConnectionPoint Rel in Rels)
			{
				z++;

				int indx = z;

				GameObject Button = Instantiate(this.UIRelationshipButton);
				Button.transform.SetParent(this.UIRelationshipButton.transform.parent, false);
				RectTransform BT = Button.GetComponent<RectTransform>();
				BT.anchoredPosition = new Vector3(0, ypos);

				Text T = Button.transform.Find("AssetName").gameObject.GetComponent<Text>();
				T.text = Rel.Name;
				UnityEngine.UI.Button B = T.gameObject.GetComponent<UnityEngine.UI.Button>();
				// These buttons look up a ConnectionPointEditor on Target rather than on the start
				// asset.
				B.onClick.AddListener(() => { this.Target.GetComponent<ConnectionPointEditor>().Choose(indx); });

				T = Button.transform.Find("RelatedBy").gameObject.GetComponent<Text>();
				T.text = "Connection Point";

				B = T.gameObject.GetComponent<UnityEngine.UI.Button>();
				B.onClick.AddListener(() => { this.Target.GetComponent<ConnectionPointEditor>().Choose(indx); });

				ypos -= (BT.sizeDelta.y + 5);

				Button.SetActive(true);
			}

			if (Rels.Length == 0)
			{
				this.UIHelpText.text = "Click where you would like to terminate the connection.";
			}
		}
	}

	/// <summary>
	/// Finds the RelatedTo at index i among the start asset's components. If none matches, the
	/// state is unchanged and the list is only rebuilt.
	/// </summary>
	public void RelSelected(int i)
	{
		Debug.Log("Starting With Relationship " + i);

		int z = -1;
		RelatedTo[] Rels = StartPoint.GetComponents<RelatedTo>();
		foreach (RelatedTo Rel in Rels)
		{
			z++;

			if (z != i)
			{
				continue;
			}

			this.State = CurrentState.ChooseStartPoint;
			this.Target = Rel.Target;

			// Everything except the two assets is faded to alpha 0.4 until Completed calls Cancel.
			FaderSystem FS = DataCore.GetCore().GetComponent<FaderSystem>();
			FS.DefaultAlpha = 0.4f;
			FS.AddException(this.Target);
			FS.AddException(this.StartPoint);
			FS.AllBut(true);

			this.ActiveRelationship = Rel.Relationship;

			this.UIHelpText.text = "Click where the connection begins, or choose below...";
			EraseUIList();

			// Attaches the point picker to the start asset, giving it the next object, the prefab
			// for new points and the editor layer and mask.
			ConnectionPointEditor CPE = this.StartPoint.AddComponent<ConnectionPointEditor>();
			CPE.PathEditor = PathEditor;
			CPE.NextObject = Target;
			CPE.TemplatePoint = ConnectionPointPrefab;
			CPE.ConEditor = this;
			CPE.EditorLayer = this.LayerID;
			CPE.EditorMask = this.EditorMask;

			// The original layers are saved here before both assets move to LayerID; Completed
			// restores them, so Completed relies on this having run.
			StartLayer = StartPoint.layer;
			TargetLayer = Target.layer;
			StartPoint.layer = this.LayerID;
			Target.layer = this.LayerID;

			this.UpdateUI();
			return;
		}

		this.UpdateUI();
	}

	public void SetText(string S)
	{
		this.UIHelpText.text = S;
		this.EraseUIList();
	}

	public void EndPoint()
	{
		this.State = CurrentState.ChooseEndPoint;
		this.UpdateUI();
	}

	/// <summary>
	/// Collects the names of other relationships between StartPoint and Targ that already have a
	/// stored path of more than two points. If any exist, it enters Copy state and returns true.
	/// </summary>
	bool OfferCopyMode(GameObject Targ, string Relname)
	{
		Debug.LogWarning("Checking For Copy Targets!");
		this.CopyTargets = new List<string>();

		RelationshipPathCollection RPC = DataCore.GetCore().GetComponent<RelationshipPathCollection>();
		RelationshipDetails RD = DataCore.GetCore().GetComponent<RelationshipDetails>();

		int ID = RD.GetIDForName(Relname);

		RelatedTo[] Rels = StartPoint.GetComponents<RelatedTo>();

		foreach (RelatedTo R in Rels)
		{
			if (R.Target == Targ)
			{
				Debug.Log("Checking Relationship " + R.Relationship);
				if (Relname != R.Relationship)
				{
					int RID = RD.GetIDForName(R.Relationship);
					Vector3[] Pnts = RPC.GetPath(StartPoint, Targ, RID);
					if ((Pnts != null) && (Pnts.Length > 2))
					{
						this.CopyTargets.Add(R.Relationship);
					}
				}
			}
		}

		if (this.CopyTargets.Count > 0)
		{
			this.State = CurrentState.Copy;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Destroys any temporary points and resets the list to null, so calling it twice is harmless.
	/// </summary>
	void KillConnectionPoints()
	{
		if (this.TempPoints != null)
		{
			foreach (GameObject G in this.TempPoints)
			{
				Destroy(G);
			}
		}

		TempPoints = null;
	}

	void ShowConnectionPoints()
	{
		
	}

	/// <summary>
	/// Ends the session: stores SaveIt for the save coroutines, hides the UI, cancels the fade,
	/// restores both layers, switches the editor to Translate, and destroys ExitPoint.
	/// </summary>
	void Completed(bool SaveIt = true)
	{
		this.KillConnectionPoints();
		this.SaveDetail = SaveIt;
		this.ConnectionUI.SetActive(false);

		FaderSystem FS = DataCore.GetCore().GetComponent<FaderSystem>();
		FS.Cancel();
		StartPoint.layer = StartLayer;
		Target.layer = TargetLayer;



		EditorMode EDT = this.GetComponent<EditorMode>();
		EDT.SetMode(EditorMode.EditingMode.Translate);

		this.State = CurrentState.Inactive;

		scriptperspective.Standalone(StartPoint, "auto");
		
		// An exception from a missing renderer is swallowed so that ExitPoint is still destroyed.
		try
		{
			this.ExitPoint.GetComponent<Renderer>().material = this.FinalLineMaterial;
		}
		catch { }

		Destroy(this.ExitPoint);
	}

	/// <summary>
	/// One path node returned by the server: its ID, its position, and an anchor asset number that
	/// stays 0 for free points.
	/// </summary>
	class Chunk
	{
		public Vector3 Vector;
		public int ID;
		public int Anchor;
	}

	/// <summary>
	/// Posts the end transforms and world points to the ARCCCollaboration server, then parses the
	/// reply into chunks and registers them with RelationshipPathCollection as an output, interior
	/// points and an input.
	/// </summary>
	IEnumerator SaveConnection()
	{
		if (this.SaveDetail)
		{
			Debug.Log("Saving Connection Between Items");

			string ServerName = DataCore.GetCore().GetComponent<ARCCCollaboration>().WebServerURL;

			WWWForm WF = new WWWForm();
			WF.AddField("fromid", this.StartPoint.GetComponent<Identity>().ARDIID);
			WF.AddField("toid", this.Target.GetComponent<Identity>().ARDIID);

			// Shave strips the outer parentheses from each "(…)" transform string, giving
			// "position|rotation|scale".
			string Loc = Shave(ExitPoint.transform.position.ToString("R")) + "|" + Shave(ExitPoint.transform.rotation.ToString("R")) + "|" + Shave(ExitPoint.transform.lossyScale.ToString("R"));
			WF.AddField("spoint", Loc);

			Loc = Shave(EntryPoint.transform.position.ToString("R")) + "|" + Shave(EntryPoint.transform.rotation.ToString("R")) + "|" + Shave(EntryPoint.transform.lossyScale.ToString("R"));
			WF.AddField("epoint", Loc);

			Loc = string.Empty;

			// World positions are joined with '|' and keep their parentheses; the separator is
			// added only once Loc is non-empty.
			for (int i = 0; i < this.LEA.WorldPoints.Length; i++)
			{
				if (Loc != string.Empty)
				{
					Loc += "|";
				}

				Loc += this.LEA.WorldPoints[i].transform.position.ToString("R");
			}

			WF.AddField("points", Loc);
			WWW www = new WWW("http://" + ServerName + "/api/saveconnection", WF);

			yield return www;

			if (string.IsNullOrEmpty(www.error) != true)
			{
				Debug.LogError("Failure: " + www.error);
				yield break;
			}

			Debug.Log("Saved Connection - " + www.text);

			RelationshipPathCollection RPC = DataCore.GetCore().GetComponent<RelationshipPathCollection>();

			List<Chunk> ChunkSet = new List<Chunk>();

			// Parse Chunk back...
			string[] Lines = www.text.Split('\n');
			foreach (string L in Lines)
			{
				string T = L.Trim();
				// Each reply line is expected as "ID=S|P"; lines without '=' are skipped.
				string[] Sides = T.Split('=');
				if (Sides.Length < 2)
				{
					continue;
				}

				string[] Items = Sides[1].Split('|');
				string S = string.Empty;
				string P = string.Empty;

						// A line with no '|' after '=', or with a non-numeric ID, throws here,
						// which stops the coroutine.
						S = Items[0];
						P = Items[1];

				Vector3 V = OptimisedEnvBuild.StrToVector(P);

				Chunk C = new Chunk();
				C.ID = int.Parse(Sides[0]);
				C.Vector = V;
				C.Anchor = 0;

				// An anchor such as "A-17" yields 17 by parsing from the third character onwards.
				if ((S.Length > 0) && (S[0] == 'A'))
				{					
					C.Anchor = int.Parse(S.Substring(2));
				}

				ChunkSet.Add(C);
			}

			// Build the path...			

			int Rel = 0;
			if (ActiveRelationship != string.Empty)
			{
				RelationshipDetails RD = DataCore.GetCore().GetComponent<RelationshipDetails>();
				foreach (RelDetail Det in RD.Relationships)
				{
					if (Det.Name == this.ActiveRelationship)
					{
						Rel = Det.ID;
					}
				}
			}

			// Fewer than two chunks cannot form an output and an input, so nothing is registered.
			if (ChunkSet.Count < 2)
			{
				yield break;
			}
			RPC.AddOutput(ChunkSet[0].ID, Rel, ChunkSet[0].Vector, ChunkSet[1].ID, this.StartPoint);


			// For IDs 10, 11, 12 and 13: the output 10 links to 11, point 11 links to 12, point 12
			// gets Next 0, and 13 is added as the input.
			for (int i = 1; i < (ChunkSet.Count - 1); i++)
			{
				int Next = 0;
				if (i < (ChunkSet.Count - 2))
				{
					Next = ChunkSet[i + 1].ID;
				}

				RPC.AddPoint(ChunkSet[i].ID, Rel, ChunkSet[i].Vector, Next);
			}

			RPC.AddInput(ChunkSet[ChunkSet.Count - 1].ID, Rel, ChunkSet[ChunkSet.Count - 1].Vector, 0, this.Target);


		}
	}

	/// <summary>
	/// Drops the first and last characters; the input must be at least two characters long, so "(1,
	/// 2, 3)" becomes "1, 2, 3".
	/// </summary>
	private string Shave(string S)
	{
		return S.Substring(1, S.Length - 2);
	}

	/// <summary>
	/// Starts SaveConnection as a coroutine on this component.
	/// </summary>
	private void SaveDetails()
	{
		StartCoroutine(SaveConnection());
	}

	/// <summary>
	/// Pairs a point object with an axis, which defaults to z until the constructor sets it.
	/// </summary>
	private class LinkedPoint
	{
		public enum LinkType
		{
			x, y, z
		}

		public LinkType By = LinkType.z;
		public GameObject Point;

		public LinkedPoint(GameObject P, LinkType L)
		{
			By = L;
			Point = P;
		}
	}
}
