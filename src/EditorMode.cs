/*
 * Implements an in-scene asset editor: the user selects an object, picks a tool (move, rotate,
 * scale, connect, copy or relocate) and edits it with the keypad, mouse drags over a grid gizmo,
 * or numeric fields, then saves it to the server. Update runs the per-frame work for whichever
 * tool CurrentMode holds, and SetMode switches tools and sets up their panels, instructions and
 * helper components. Store and Revert keep a baseline local transform for LastSelected so unsaved
 * edits can be undone. SaveDetails converts the transform into server coordinates and sends it
 * through the SavePosition coroutine. Other objects can join the selection as AdditionalItems,
 * which are parented under it, and mouse drags can snap to nearby identical tagged objects.
 */
using UnityEngine;
using UnityEngine.UI;

using Mumble;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Many public fields are inspector references that the methods use without null checks, for
/// example Line, Line2, SnapIndicator, ControlDisplay and the panel input fields, so they must be
/// assigned in the scene.
/// </summary>
public class EditorMode : MonoBehaviour
{

	public enum EditingMode
	{
		/// <summary>
		/// None means editing is off. While CurrentMode is None, Update only handles the open-menu
		/// key and skips all per-tool work.
		/// </summary>
		None = 0, Translate = 1, Rotate = 2, Scale = 3, Connect = 4, Copy = 5, Relocate = 6
	}

	public UIToggleDisplay NameBar;

	public GameObject EditInterface;         //Shows whilst in edit mode
	public VEMouseUI UserInterface;          //So we can turn is off during mouselook
	public OptimisedEnvBuild Builder;

	/// <summary>
	/// Tool buttons: SetMode makes them all transparent and then tints the one for the active tool.
	/// </summary>
	public GameObject MoveButton, ScaleButton, RotButton, LinkButton, CopyButton, RelocButton;

	/// <summary>
	/// Start takes its ConnectorGrid, and Update uses its first child as the plane that orients
	/// keypad moves, stretches and rotations.
	/// </summary>
	public GameObject AssetAdjuster;         //The Grid we use to move stuff about

	/// <summary>
	/// Only SetMode assigns this. SwitchToEditMode and Activate read it to toggle between None and
	/// Translate.
	/// </summary>
	private EditingMode CurrentMode;         //Current Mode

	public GameObject ArrowPrefab;
	public GameObject Arrows;                //Visible object in the scene

	[Header("Our Current Selected Object")]
	public GameObject LastSelected = null;   //Last Selected Object - Not neccesarily in edit mode / ourselves

	/**** Controls Panels ****/
	[Header("Editor Panels")]
	public GameObject EditorPanelScale;
	public GameObject EditorPanelTranslate;
	public GameObject EditorPanelRotate;

	[Header("Input Fields - Translate")]
	public InputField TranslatePanelX, TranslatePanelY, TranslatePanelZ;
	[Header("Input Fields - Scale")]
	public InputField ScalePanelX, ScalePanelY, ScalePanelZ;
	public Image ScalePanelLock;
	[Header("Input Fields - Rotate")]
	public InputField RotatePanelX, RotatePanelY, RotatePanelZ;
	/**** ******** ******** ******** ****/

	public float MoveScaling = 1.0f;
	/// <summary>
	/// Chooses where keypad moves, rotations and saved offsets go: either the transform itself or
	/// the Offset/ROffset of the component held in TranslateApply. It is set when entering
	/// Translate and whenever Update sees a new selection.
	/// </summary>
	private TranslateApplyMode TranslateMode;

	/// <summary>
	/// Per-second step for the +/- scale keys, and the base for keypad rotation speed in rotate
	/// mode.
	/// </summary>
	public float ScaleScaling = 0.01f;

	public OrbitalCamera OrbitalCam;

	//Related to moving things
	public GameObject MI_SelectedObject;
	/// <summary>
	/// True from the mouse-down that grabs an object until mouse-up. While it is set, the gizmo
	/// stops following the selection.
	/// </summary>
	public bool MI_MovingObject = false;
	public Vector3 MI_RotateOrigin = Vector3.zero; //The centre of the circle we are going to use
	public bool MI_RotatingObject = false;
	public Vector3 MI_RotateUp = Vector3.up; //What 'up' is for rotations
	public Quaternion MI_RotateBase; //The base rotation we will start from when we rotate

	public LayerMask ObjectLayer; //What layer we are looking for collisions against
	public LayerMask PanelLayer; //What layer holds the panels

	public GameObject HitPanel; //The panel we hit on last raycast
	public Vector3 HitUpVector = Vector3.zero; //The normal of the panel we hit on last raycast

	/// <summary>
	/// A temporary object created when a drag rotation starts and destroyed on release. The rotated
	/// object is parented to it so that turning the Rotator turns the object.
	/// </summary>
	private GameObject Rotator; //The Game Object we use to transition rotations and parenting
	private Transform oldParent; //Used to store the parent whilst we parent our item

	public float SnapDistance = 5.0f; //How close to get to another item before snapping to any alignment point

	/// <summary>
	/// Refilled from the whole scene each time a drag starts.
	/// </summary>
	public Tagged[] PossibleFriends; //List of things we can align to
	public GameObject target, targetNeighbour; //Our current target Game Object and our neighbour 
	public LineRenderer Line; //The line we use to draw the end-to-end distance
	public bool HighlightNearest = true; //Whether we paint everything to a visible colour - or just the first one...

	public bool CopyHeight = false; //Whether we 'match' heights or 'align' heights - symmetry of height differences 

	public Material HighlightMat; //A material highlighting a located target
	/// <summary>
	/// Hold the materials saved when the target and its neighbour are given HighlightMat. They are
	/// put back on the next drag frame, on mouse release, or on Revert.
	/// </summary>
	private Material OldMaterial, OldMaterialNeighbour; //The material we set over

	public GameObject SnapIndicator; //The indicator of where we will snap 
	public Material IndicatorMat; //Material for that Indicator

	public float RayDistance = 1000.0f; //How far we can display raytraces
	public float CollideDistance = 1000.0f; //The distance to look for neighbours

	public LineRenderer Line2; //The second debug line
	/// <summary>
	/// Multiply the scroll wheel amount while the camera lock is on: the orthographic size, or the
	/// near clip plane when Control is held.
	/// </summary>
	public float OrthoSensitivity = 1.0f, NearClipSensitivity = 1.0f;
	public OrbitalCamera OC;

	private ConnectorGrid CG;

	public PopupListMenu PopupMenu;
	/// <summary>
	/// Only GetTranslateMode sets this, as a side effect. The casts in Update and SaveDetails
	/// assume it holds the component type that matches TranslateMode.
	/// </summary>
	private MonoBehaviour TranslateApply; // Current Script being applied to

	[System.Serializable]
	public class AdditionalItem
	{
		public GameObject Object;
		public Transform OldParent;
		public Vector3 OldPosition;
		public Vector3 OldScale;
	};
	/// <summary>
	/// Objects grouped with the selection. Each one is a child of LastSelected while it is listed,
	/// so moving the primary carries them along.
	/// </summary>
	public List<AdditionalItem> AdditionalItems = new List<AdditionalItem> ();

	/// <summary>
	/// The gap between the grab point on the panel and the primary's position when the drag starts.
	/// Each frame subtracts it from the panel hit, so the object keeps its offset from the cursor.
	/// </summary>
	private Vector3 MovementOffset = Vector3.zero;

	private Vector3 ScaleRatio = Vector3.one;

	private ARDIServer Srv; // Local ARDI Server instance

	private bool ScaleLockedRatio = false;
	/// <summary>
	/// Assigned on every editing frame from the gizmo's first child while a move, rotate or scale
	/// tool is active.
	/// </summary>
	private GameObject AssetAdjusterPlane; // holds default plane

	private bool ReloadOnSave = false; // Should move GizMoo if CHANGES SAVED

	/// <summary>
	/// Recomputed on every scale-mode frame, so any inspector value is overwritten.
	/// </summary>
	public float ScaleSpeed = 1.0f; // The speed to scale GizMoo per frame

	public GameObject ControlDisplay; // Control layout diagram & instructions

	/// <summary>
	/// Reusable result buffer for the GetAssociated searches. The string overload clears it on each
	/// top-level call, while the single-argument overload only appends.
	/// </summary>
	private List<GameObject> Associated = new List<GameObject>();

	/// <summary>
	/// Baseline local transform of LastSelected, captured by Store or ConfirmChanges and restored
	/// by Revert. Because it is local, it is applied relative to whatever parent the object has
	/// when it is reverted.
	/// </summary>
	private Vector3 OldPosition;
    private Quaternion OldRotation;
    private Vector3 OldScale;

    private enum TranslateApplyMode
	{
		direct =         0,
		followasset =    1, //Update followasset
		followrel =      2, //Update dynamicpath
		parent =         3, //SetLocal on parent
		connected =      4, //Update connection
	}

	/// <summary>
	/// Update uses the cached CG without a null check, so AssetAdjuster must carry a ConnectorGrid.
	/// </summary>
	public void Start ()
	{
		if (Line != null)
			Line.enabled = false;

		if (Line2 != null)
			Line2.enabled = false;

		CG = AssetAdjuster.GetComponent<ConnectorGrid> ();     //Connector Grid on the Gizmo
	}

	/// <summary>
	/// Moves the revert baseline to LastSelected's current local transform, so a later Revert
	/// (including leaving edit mode) keeps the current edits. It does nothing when nothing is
	/// selected.
	/// </summary>
	public void ConfirmChanges ()
	{
		
		if (LastSelected != null) {
            OldPosition = LastSelected.transform.localPosition;
            OldRotation = LastSelected.transform.localRotation;
            OldScale = LastSelected.transform.localScale;
        }
    }

	/// <summary>
	/// Checks G for FollowPosition, then DynamicPath, then ConnectAssets. The first one found sets
	/// TranslateApply and decides the mode.
	/// </summary>
	private TranslateApplyMode GetTranslateMode (GameObject G)
	{
		//Returns whether we are working with an asset attached to a gameobject or not
		FollowPosition FP = G.GetComponent<FollowPosition> ();
		if (FP != null) {
			TranslateApply = FP;
			return TranslateApplyMode.followasset;
		}

		DynamicPath DP = G.GetComponent<DynamicPath> ();
		if (DP != null) {
			TranslateApply = DP;
			return TranslateApplyMode.followrel;
		}

		ConnectAssets CA = G.GetComponent<ConnectAssets> ();
		if (CA != null) {
			TranslateApply = CA;
			return TranslateApplyMode.connected;
		}

		// Searches children depth-first, and the first descendant that gives a non-direct mode
		// wins. TranslateApply then holds that child's component. Example: a plain root whose
		// first child has a DynamicPath returns followrel.
		for (int i = 0; i < G.transform.childCount; i++) {
			TranslateApplyMode TAM = GetTranslateMode(G.transform.GetChild(i).gameObject);
			if (TAM != TranslateApplyMode.direct)
				return TAM;
		}

		return TranslateApplyMode.direct;
	}
		
	/// <summary>
	/// Makes the scale uniform using the smallest absolute component and keeps each axis's sign, or
	/// resets it to (1,1,1) with Shift held. Example: (2,-3,4) has absolutes (2,3,4); x is
	/// smallest, so the result is (2,-2,2).
	/// </summary>
	public void ToggleScaleLock ()
	{
		//--Toggle a lock to stop uneven scaling in all directions
		//Could use this to give a max/min bound e.g. no uneven ratios with two paths

		//Scale to smallest
		GameObject Selected = GetBase (UserInterface.GetSelection ());

		Vector3 Scl = Selected.transform.localScale;
		Vector3 Old = Scl;
		Scl.x = Mathf.Abs (Scl.x);
		Scl.y = Mathf.Abs (Scl.y);
		Scl.z = Mathf.Abs (Scl.z);

		if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift)) {
			Debug.Log ("Restoring Asset to Native Scale");
			Selected.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		} else if (Scl.x <= Scl.y && Scl.x <= Scl.z) {
			Vector3 T = new Vector3 (Scl.x, Scl.x, Scl.x);

			if (Old.x < 0)
				T.x = -(Scl.x);
			if (Old.y < 0)
				T.y = -(Scl.x);
			if (Old.z < 0)
				T.z = -(Scl.x);


			Selected.transform.localScale = T;
		} else {
			if (Scl.y < Scl.z)
				Scl.z = Scl.y; // the smaller of y and z
			Vector3 T = new Vector3 (Scl.z, Scl.z, Scl.z);

			if (Old.x < 0)
				T.x = -(Scl.z);
			if (Old.y < 0)
				T.y = -(Scl.z);
			if (Old.z < 0)
				T.z = -(Scl.z);

			Selected.transform.localScale = T;
		}

		UpdateScaleText ();
	}

	/// <summary>
	/// Switches tools. A missing selection forces None. Entering a real tool resets the guide
	/// lines, turns off right-click selection, shows the edit interface, repaints the buttons and
	/// sets up that tool's panel and instructions. None tears all of this down and reverts unsaved
	/// changes.
	/// </summary>
	public void SetMode(EditingMode EM)
	{
		GameObject Selection = GetBase (UserInterface.GetSelection ()); // What is currently selected/scoped
		if (Selection == null)
			EM = EditingMode.None; //We must have something selected...

		if (EM != EditingMode.None) {
			Line.enabled = false;
			Line.positionCount = 0;
			Line2.enabled = false;
			Line2.positionCount = 0;
			VEMouseUI.DisableSelection = true; // turn OFF need for RightClick to see menu
			EditInterface.SetActive (true);
			// Every button first gets a transparent normal colour, then only the button for EM is
			// tinted half-transparent yellow. Each non-None tool has exactly one button.
			var colors = MoveButton.GetComponent<Button>().colors;
			colors.normalColor = new Color (0.0f, 0.0f, 0.0f, 0.0f);

			MoveButton.GetComponent<Button>().colors = colors;
			ScaleButton.GetComponent<Button>().colors = colors;
			RotButton.GetComponent<Button>().colors = colors;
			LinkButton.GetComponent<Button>().colors = colors;
			CopyButton.GetComponent<Button>().colors = colors;
			RelocButton.GetComponent<Button>().colors = colors;

			EditorPanelTranslate.SetActive (false);
			EditorPanelScale.SetActive (false);
			EditorPanelRotate.SetActive (false);

			colors.normalColor = new Color (1f, 1f, 0f, 0.5f);

			if (EM == EditingMode.Translate)
				MoveButton.GetComponent<Button>().colors = colors;
			if (EM == EditingMode.Scale)
				ScaleButton.GetComponent<Button>().colors = colors;
			if (EM == EditingMode.Rotate)
				RotButton.GetComponent<Button>().colors = colors;
			if (EM == EditingMode.Connect)
				LinkButton.GetComponent<Button>().colors = colors;
			if (EM == EditingMode.Copy)
				CopyButton.GetComponent<Button>().colors = colors;
			if (EM == EditingMode.Relocate)
				RelocButton.GetComponent<Button>().colors = colors;

			// All panels and the instruction display are hidden first, so only the chosen tool's
			// panel and instructions appear. Connect, Copy and Relocate show neither.
			ControlDisplay.SetActive (false);

			if (EM == EditingMode.Translate) {
				UpdateTranslateText ();

				ControlDisplay.SetActive (true); //Open Instructions Diagram / Protocol
				Instructionator IIN = ControlDisplay.GetComponent<Instructionator> ();
				// Clearing the queue before adding this tool's entries keeps a previous tool's
				// instructions out of it.
				IIN.Queue.Clear ();

				EditorPanelTranslate.SetActive (true);

				Instructionator.QueueItem QInfo = new Instructionator.QueueItem ();
				QInfo.Name = "Move";
				QInfo.Highlight = "46"; // "."
				IIN.Queue.Add (QInfo);
				QInfo = new Instructionator.QueueItem ();
				QInfo.Name = "Move";
				QInfo.Highlight = "82"; // "R"
				IIN.Queue.Add (QInfo);
				TranslateMode = TranslateApplyMode.direct;

				// Decides whether keypad moves go to the transform or into a follow, path or
				// connection component, and stores that component in TranslateApply.
				TranslateMode = GetTranslateMode (Selection);

				ConnectorGrid CGscript = AssetAdjuster.GetComponent<ConnectorGrid> ();

				if (CGscript != null) {
					CGscript.SelectedObject = Selection;
				}

				IIN.Restart ();
			}

			if (EM == EditingMode.Scale) {
				ControlDisplay.SetActive (true); //Open Instructions Diagram / Protocol
				Instructionator IIN = ControlDisplay.GetComponent<Instructionator> ();
				IIN.Queue.Clear ();

				UpdateScaleText();

				EditorPanelScale.SetActive (true);

				Instructionator.QueueItem QInfo = new Instructionator.QueueItem ();
				QInfo.Name = "Adjust Size";
				QInfo.Highlight = "46"; // "."
				IIN.Queue.Add (QInfo);
				QInfo = new Instructionator.QueueItem ();
				QInfo.Name = "Adjust Size";
				QInfo.Highlight = "82"; // "R"
				IIN.Queue.Add (QInfo);
				QInfo = new Instructionator.QueueItem ();
				QInfo.Name = "Bigger / Smaller";
				QInfo.Highlight = "PM"; // "+" or "-"
				IIN.Queue.Add (QInfo);

				IIN.Restart ();
			}

			if (EM == EditingMode.Rotate) {
				ControlDisplay.SetActive (true); //Open Instructions Diagram / Protocol
				Instructionator IIN = ControlDisplay.GetComponent<Instructionator> ();
				IIN.Queue.Clear ();

				UpdateRotateText ();

				EditorPanelRotate.SetActive (true);

				Instructionator.QueueItem QInfo = new Instructionator.QueueItem ();
				QInfo.Name = "Adjust Angle";
				QInfo.Highlight = "46"; // "."
				IIN.Queue.Add (QInfo);

				IIN.Restart ();
			}

			// Arrows is destroyed on every mode change, in both branches.
			if (Arrows != null) {
				Destroy (Arrows);
				Arrows = null;
			}

			if (EM == EditingMode.Copy) {
				//Must have a target item in the Scene... Waiting For User
				Debug.LogWarning ("Entering Copy Mode...");
			}
			// Another tool ends a relocation not yet clicked; Relocate enables it again below
			Camera.main.GetComponent<AssetPlacementUI> ().enabled = false;
			// Hands control to the ConnectionEditor on this object, which is enabled without a
			// check, and hides the normal controls.
			if (EM == EditingMode.Connect) {
				//We need to enter a form of chain selection, when one is selected we need to lock the translation-to-path & path
				//  to it. Enabling us to seamlessly move things in the direction we want, while maintaining a connection

				ConnectionEditor CS = this.gameObject.GetComponent<ConnectionEditor>();

				CS.enabled = true;
				CS.StartConnecting( Selection );

				UserInterface.HideControls ();
			} else if (EM == EditingMode.Relocate) {
				//This is intended to edit 'Default Position' of a Specific Asset
				AssetPlacementUI APU = Camera.main.GetComponent<AssetPlacementUI> (); //We use this to retrigger stuff we have edited
				// The selection must carry an Identity. Its id and object are handed to
				// AssetPlacementUI, which was disabled just above and is enabled again with this
				// setup.
				GameObject Pointed = GetBase (UserInterface.GetSelection ());
				APU.ARDIID = Pointed.GetComponent<Identity> ().ARDIID;
				APU.ToRelocate = Pointed;
				APU.enabled = true;
			}
		} else {
			// Leaving edit mode: right-click selection is allowed again and the selection is
			// unhighlighted. Revert then restores LastSelected to its baseline and ungroups the
			// additional items. It must run before LastSelected is cleared, because it works on
			// LastSelected.
			Line.enabled = false;
			Line.positionCount = 0;
			Line2.enabled = false;
			Line2.positionCount = 0;
			VEMouseUI.DisableSelection = false;
			if (LastSelected != null) {
				Identity I = LastSelected.GetComponent<Identity> ();
				if (I != null)
				{
					ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + I.ARDIID + "\" /></script>", string.Empty);
				}
			}
			EditInterface.SetActive (false);
			if (Arrows != null) {
				Destroy (Arrows);
				Arrows = null;
			}
			Revert ();
			LastSelected = null;
			AssetAdjuster.SetActive (false);
			UserInterface.ShowControls ();		//Restore Original Control for mouselook
		}
		// Assigned last; from the next frame on, Update uses it to pick which per-tool block runs.
		CurrentMode = EM;

	}

	/// <summary>
	/// Applies the translate fields as a world position after converting them with
	/// EnvironmentConstraints.ARDIToUnity. If any field fails float.Parse, the fields are refilled
	/// from the object instead, so a bad entry is never partly applied.
	/// </summary>
	public void SyncTranslateText ()
	{
		GameObject Selected = GetBase (UserInterface.GetSelection ());
		if (Selected == null) //Make sure we have something to work with...
			return;

		Vector3 T;
		T = new Vector3 (0, 0, 0);

		//Test Parsing
		try {
			T = EnvironmentConstraints.ARDIToUnity(new Vector3 (float.Parse (TranslatePanelX.text), float.Parse (TranslatePanelY.text), float.Parse (TranslatePanelZ.text)));
		} catch {
			UpdateTranslateText ();
			return;
		}

		Selected.transform.position = T;
	}

	/// <summary>
	/// The fields hold scale relative to OriginalScale, so each value is multiplied back. Example:
	/// a field of 2 with OriginalScale.x 0.5 sets localScale.x to 1. A parse failure, or an
	/// exception from a missing OriginalScaling, refreshes the fields instead.
	/// </summary>
	public void SyncScaleText (int Channel = 0)
	{
		//Sync Scale Fields With Object
		GameObject Selected = GetBase (UserInterface.GetSelection ());
		if (Selected == null) //Make sure we have something to work with...
			return;
		Vector3 T;
		T = new Vector3 (0, 0, 0);

		//Test Parsing
		try {
			OriginalScaling OS = Selected.GetComponent<OriginalScaling> ();

			Debug.Log ("Current Scaling: " + Selected.transform.localScale);

			//Multiple neccesary values to scalings
			T.x = float.Parse (ScalePanelX.text) * OS.OriginalScale.x;
			T.y = float.Parse (ScalePanelY.text) * OS.OriginalScale.y;
			T.z = float.Parse (ScalePanelZ.text) * OS.OriginalScale.z;

			Selected.transform.localScale = T;

			Debug.Log ("New Scaling " + T);

		} catch {
			UpdateScaleText ();
			return;
		}

	}

	/// <summary>
	/// The fields are Euler degrees for the local rotation. All three must parse before anything is
	/// applied; otherwise the fields are refreshed from the object.
	/// </summary>
	public void SyncRotateText ()
	{
		//Sync Rotate Fields With Object
		GameObject Selected = GetBase (UserInterface.GetSelection ());
		if (Selected == null) //Make sure we have something to work with...
			return;
		Vector3 T;
		T = new Vector3 (0, 0, 0);

		//Test Parsing
		try {
			T.x = float.Parse (RotatePanelX.text);
			T.y = float.Parse (RotatePanelY.text);
			T.z = float.Parse (RotatePanelZ.text);
		} catch {
			UpdateRotateText ();
			return;
		}

		Selected.transform.localRotation = Quaternion.Euler (T);
	}

	/// <summary>
	/// Writes the world position in the fields' coordinate system. Plain string concatenation
	/// formats with the current culture, which matches float.Parse in SyncTranslateText, so values
	/// round-trip.
	/// </summary>
	public void UpdateTranslateText ()
	{
		GameObject Selected = GetBase (UserInterface.GetSelection ());
		if (Selected == null) //Make sure we have something to work with...
			return;
		//Sync Translate Fields With Object

		Vector3 T = EnvironmentConstraints.UnityToARDI (Selected.transform.position);
		TranslatePanelX.text = T.x + "";
		TranslatePanelY.text = T.y + "";
		TranslatePanelZ.text = T.z + "";
	}

	/// <summary>
	/// Shows scale as a multiple of OriginalScale. Example: localScale.x 3 with OriginalScale.x 1.5
	/// shows 2. The selection must have an OriginalScaling component.
	/// </summary>
	public void UpdateScaleText ()
	{
		//Sync Scale Fields With Object
		GameObject Selected = GetBase (UserInterface.GetSelection ());
		if (Selected == null) //Make sure we have something to work with...
			return;
		OriginalScaling os = Selected.GetComponent<OriginalScaling> ();
		ScalePanelX.text = (Selected.transform.localScale.x * (1.0f / os.OriginalScale.x)) + "";
		ScalePanelY.text = (Selected.transform.localScale.y * (1.0f / os.OriginalScale.y)) + "";
		ScalePanelZ.text = (Selected.transform.localScale.z * (1.0f / os.OriginalScale.z)) + "";
	}

	/// <summary>
	/// Computes each axis's ratio of current scale to OriginalScale, storing the z ratio in
	/// BestRatio.y and the y ratio in BestRatio.z. It then calls SyncScaleText with 0, 1 or 2,
	/// depending on which stored ratio is smallest.
	/// </summary>
	private void CalculateNativeRatioScale ()
	{
		//Calculate the ratio of an item to its native dimensions
		GameObject Selected = GetBase (UserInterface.GetSelection ());
		if (Selected == null) //Make sure we have something to work with...
			return;
		OriginalScaling os = Selected.GetComponent<OriginalScaling> ();

		Vector3 BestRatio;
		BestRatio = new Vector3 (0, 0, 0);
		BestRatio.x = Selected.transform.localScale.x * (1.0f / os.OriginalScale.x);
		BestRatio.y = Selected.transform.localScale.z * (1.0f / os.OriginalScale.z);
		BestRatio.z = Selected.transform.localScale.y * (1.0f / os.OriginalScale.y);

		if (BestRatio.x <= BestRatio.y && BestRatio.x <= BestRatio.z)
			SyncScaleText (0);
		else if (BestRatio.z <= BestRatio.y && BestRatio.z <= BestRatio.x)
			SyncScaleText (1);
		else
			SyncScaleText (2);

	}

	/// <summary>
	/// Shows the local Euler angles as Unity reports them, each between 0 and 360. So -90 typed
	/// into a field reads back as 270.
	/// </summary>
	public void UpdateRotateText ()
	{
		//Sync Rotate Fields With Object
		GameObject Selected = GetBase (UserInterface.GetSelection ());
		if (Selected == null) //Make sure we have something to work with...
			return;

		Vector3 T = Selected.transform.localRotation.eulerAngles;
		RotatePanelX.text = T.x + "";
		RotatePanelY.text = T.y + "";
		RotatePanelZ.text = T.z + "";
	}

	/// <summary>
	/// Appends G, then depth-first every object reached through forward Int_Connected
	/// relationships, without clearing Associated first.
	/// </summary>
	private void GetAssociated (GameObject G)
	{
		Associated.Add (G);
		RelatedTo[] RT = G.GetComponents<RelatedTo> ();

		foreach (RelatedTo R in RT) {
			if (R.Relationship == "Int_Connected" && R.Forwards == true) {
				GetAssociated (R.Target);
			}
		}
	}

	/// <summary>
	/// Gathers G plus everything reachable through forward RelType relationships. Only the
	/// top-level call (Recursive false) clears the list, and recursive calls pass true so results
	/// accumulate. Example: A→B→C gives [A, B, C].
	/// </summary>
	private void GetAssociated (GameObject G, string RelType, bool Recursive = false)
	{
		if (!Recursive)
			Associated.Clear ();

		Associated.Add (G);
		RelatedTo[] RT = G.GetComponents<RelatedTo> ();

		foreach (RelatedTo R in RT) {
			if (R.Relationship == RelType && R.Forwards == true) {
				GetAssociated (R.Target, RelType, true);
			}
		}
	}

	/// <summary>
	/// Climbs to the ancestor whose parent is a scene root. Example: Root/Group/Item/Part returns
	/// Group, while a root or a direct child of a root comes back unchanged. A null input throws
	/// inside the try, the exception is swallowed, and null is returned.
	/// </summary>
	private GameObject GetBase (GameObject G)
	{
		try {
			while (G.transform.parent != null && G.transform.parent.parent != null) {
				G = G.transform.parent.gameObject;
			}
		} catch {
		}

		return G;
	}

	/// <summary>
	/// Callback for the copybehaviours API call in copy mode. It only logs and ignores the
	/// response.
	/// </summary>
	private void CopyComplete (string S)
	{
		Debug.Log ("Copying Complete!");
	}

	/// <summary>
	/// Toggles between None and Translate for the current selection, and forces None when nothing
	/// is selected. Unlike Activate, it changes no highlights.
	/// </summary>
	public void SwitchToEditMode() {
		UserInterface.HideControls ();
		GameObject Selection = GetBase (UserInterface.GetSelection ()); // What is currently selected/scoped
		if (Selection == null) {
			SetMode (EditingMode.None);
			return;
		}

		if (CurrentMode != EditingMode.None) {
			SetMode (EditingMode.None);
		} else {
			SetMode (EditingMode.Translate);
		}
	}

	/// <summary>
	/// Popup handler. An entry starting with "Type:" adds every other Tagged object with that tag. Any
	/// other entry is treated as a relationship type and expands from the selection and from items
	/// already added. The menu builds type entries as "Type: tag", so the remainder is trimmed.
	/// </summary>
	public void SelectRelated(int i, string s)
	{
		AdditionalItem A = null;
		if (s.Length > 5 && s.Substring(0,5) == "Type:") {
			//Congratulations!  You have a type...
			string SubStr = s.Substring (5).Trim ();
			// Scans every Tagged object in the scene. Each one with the chosen tag and an
			// Identity, other than the selection, is recorded, highlighted and parented under
			// LastSelected, the same grouping a shift-click makes.
			Tagged[] Alloc = GameObject.FindObjectsOfType<Tagged> ();
			foreach (Tagged T in Alloc) {
				foreach (string TagName in T.Tags) {
					if (TagName == SubStr) {
						Identity I = T.GetComponent<Identity>();
						if (I != null && T.gameObject != LastSelected)
						{	
							A = new AdditionalItem();
							A.Object = T.gameObject;
							A.OldPosition = A.Object.transform.position;
							A.OldParent = A.Object.transform.parent;
							A.OldScale = A.Object.transform.localScale;
							ScriptSystem2.Run(DataCore.GetCore(), "<script><highlight Target=\"#" + I.ARDIID + "\" /></script>", string.Empty);
							A.Object.transform.parent = LastSelected.transform;
							AdditionalItems.Add(A);
						}
					}
				}
			}


		} else {

		// ToLink is a snapshot taken before the loop, so items added during this expansion are not
		// expanded again in this call.
		List<GameObject> ToLink = new List<GameObject> ();
		ToLink.Add (LastSelected);
		foreach (AdditionalItem Item in AdditionalItems)
			ToLink.Add (Item.Object);
		
		foreach (GameObject G in ToLink) {
			// Called with a relationship type, GetAssociated clears Associated, so each G's
			// results replace the previous G's before they are read.
			GetAssociated (G, s);
			foreach (GameObject Linked in Associated) {
				if (Linked == G)
					continue; // Ignore the one we're dealing with
				
				Identity I = Linked.GetComponent<Identity> ();
				if (I != null) {
		
					A = new AdditionalItem ();
					A.Object = Linked;
					A.OldPosition = A.Object.transform.position;
					A.OldParent = A.Object.transform.parent;
					A.OldScale = A.Object.transform.localScale;
					ScriptSystem2.Run (DataCore.GetCore (), "<script><highlight Target=\"#" + I.ARDIID + "\" /></script>", string.Empty);
					// Parenting under LastSelected makes the group move with the primary. Revert
					// and Save restore OldParent later.
					A.Object.transform.parent = LastSelected.transform;
					AdditionalItems.Add (A);
				}
			}
		}
		}
	}

	/// <summary>
	/// Shows a popup with LastSelected's distinct relationship types, followed by one "Type: tag"
	/// entry per tag, and routes the choice to SelectRelated(int, string). No popup appears when
	/// the selection has neither.
	/// </summary>
	public void SelectRelated ()
	{
		if (LastSelected != null) {
			List<string> Options = new List<string> (); // List of Relationship Types

			RelatedTo[] Type = LastSelected.GetComponents<RelatedTo> ();
			foreach (RelatedTo T in Type) {
				if (!Options.Contains (T.Relationship)) {
					Options.Add (T.Relationship);
				}
			}

			Tagged T2 = LastSelected.GetComponent<Tagged> ();
			if (T2 != null) {
				foreach (string Tag in T2.Tags)
					Options.Add ("Type: " + Tag);
			}

			if (Options.Count > 0) {
				PopupMenu.Items = Options;
				PopupMenu.ClickHandler = new PopupListMenu.HandleClick (SelectRelated);
				PopupMenu.PopupAt (0, 0, PopupListMenu.AppearOnSide.right, RotatePanelZ.gameObject, "Please select a Relationship type", '#');
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// L toggles the grid's camera lock only while editing. The main camera is orthographic
		// exactly while the lock is on.
		if (Input.GetKeyDown (KeyCode.L) && CurrentMode != EditingMode.None) {

			CG.LockPlaneToCamera = !CG.LockPlaneToCamera; // Toggle camera lock


			if (Camera.main != null) {
				if (CG.LockPlaneToCamera) { // Set orthographic if LockPlaneToCamera

					Camera.main.orthographic = true;

                } else {
					Camera.main.orthographic = false;
				}
			}
		}

		// Fetched on the first frame and cached.
		if (Srv == null) {
			Srv = DataCore.GetCore().GetComponent<ARDIServer>();
		}

		//-- Open Edit Menu

		if (!ControlSystem.IsUIElementActive () && Input.GetKeyDown(KeyCode.KeypadDivide))
		{
			// Users who are not editors are sent to login, with EditLogin flagged, instead of
			// opening the editor.
			if (!Srv.IsEditor) {
				Debug.LogWarning("Your user is not signed in as an editor - please login and try again.");
				Administration.Login();
				Administration.EditLogin = true;
			} else {
				// The previous selection is unhighlighted before Activate highlights the new one
				// and toggles the mode.
				if (LastSelected != null)
				{
					Identity I = LastSelected.GetComponent<Identity>();
					if (I != null)
					{
						ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + I.ARDIID + "\" /></script>", string.Empty);
					}
				}
				Activate();
			}
		}

		if (CurrentMode != EditingMode.None) {

			// While the plane is locked to the camera, the scroll wheel resizes the orthographic
			// view, or moves the near clip plane when Control is held.
			if (CG.LockPlaneToCamera) {
				//--Updating the size of the orthographich camera
				float amount = Input.GetAxis ("Mouse ScrollWheel");

				if (amount != 0.0f) {
					Camera C = Camera.main;

					if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl)) {
						C.nearClipPlane += amount * NearClipSensitivity;
					} else {
						C.orthographicSize += amount * OrthoSensitivity;
					}
				}
			}

			// Resolved through GetBase every frame, so picking a part selects the object just
			// below the scene root.
			GameObject Selected = GetBase (UserInterface.GetSelection ()); //Select related parent

			if (LastSelected != null) {
				if (LastSelected != Selected) {
					// In copy mode, picking a different object copies onto LastSelected: it is
					// selected again, the tool returns to Translate, and it takes the picked
					// object's rotation and scale.
					if (CurrentMode == EditingMode.Copy) {

						//--Used for Copy
						UserInterface.Select (LastSelected, "Values", true);
						SetMode (EditingMode.Translate);
						Vector3 Ray = LastSelected.transform.position - Selected.transform.position;
						float threshold;
						Vector3 CamRay = Camera.main.transform.position - LastSelected.transform.position;
						// Axes where the two objects are already within 2.5% of the camera
						// distance are aligned to the picked object; the others keep
						// LastSelected's value. Example: a camera 40 units away gives a threshold
						// of 1, so an x gap of 0.6 is closed and a z gap of 3 is kept.
						threshold = CamRay.magnitude * 0.025f;
						Vector3 pos = LastSelected.transform.position;

						if (Mathf.Abs (Ray.x) < threshold)
							pos.x = Selected.transform.position.x;
						if (Mathf.Abs (Ray.y) < threshold)
							pos.y = Selected.transform.position.y;
						if (Mathf.Abs (Ray.z) < threshold)
							pos.z = Selected.transform.position.z;
						
						LastSelected.transform.position = pos;

						LastSelected.transform.rotation = Selected.transform.rotation;
						LastSelected.transform.localScale = Selected.transform.localScale;

						//Get Associated Data
						ARDIServer AS = DataCore.GetCore ().GetComponent<ARDIServer> ();
						try {
							// Asks the server to copy behaviours from the picked asset to
							// LastSelected. A missing Identity or any other exception is only
							// logged.
							AS.CallAPI ("asset/copybehaviours?to=" + LastSelected.GetComponent<Identity> ().ARDIID + "&from=" + Selected.GetComponent<Identity> ().ARDIID, CopyComplete);
						} catch {
							Debug.LogWarning ("Exception trying to copy behaviours between assets.");
						}

						ReloadOnSave = true;

						// The rest of this frame works on LastSelected instead of the picked
						// object.
						Selected = LastSelected; //Update our desired Selection

					} else {
						// Outside copy mode, Revert first restores the old object and ungroups,
						// then Store takes the new baseline and highlight. In the other order, the
						// wrong object would be reverted.
						Revert ();
						Store (Selected);
						if (Selected != null)
							TranslateMode = GetTranslateMode (Selected); // the new selection's own way of applying edits
					}
				}
			} else {
				Store (Selected); // First Selection since startup...
			}

			// Losing the selection leaves edit mode entirely.
			if (Selected == null) {
				SetMode (EditingMode.None);
				AssetAdjuster.SetActive (false);
				UserInterface.ShowControls ();
				return;
			}

			// The gizmo appears only for the move, rotate and scale tools, and follows the
			// selection unless a drag is positioning the object. The later blocks need
			// AssetAdjusterPlane, so it is fetched here first.
			if (CurrentMode == EditingMode.Translate || CurrentMode == EditingMode.Rotate || CurrentMode == EditingMode.Scale) {
				AssetAdjuster.SetActive (true);
				if (!MI_MovingObject)
					AssetAdjuster.transform.position = Selected.transform.position; // Move to selected Position
				AssetAdjusterPlane = AssetAdjuster.transform.GetChild (0).gameObject;
			} else {
				AssetAdjuster.SetActive (false); // Disable Moving GameObject
			}

			if (CurrentMode == EditingMode.Translate) // Keys Only
			{
				// Shift multiplies the speed by 10 and Control by 0.5, so holding both gives 5
				// times MoveScaling.
				float MovementSpeed = MoveScaling; // Speed in Unity Centimeters

				if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift)) //Multipled if holding
					MovementSpeed *= 10.0f;
				if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl)) // / if Control
					MovementSpeed *= 0.5f;

				Vector3 DirectionOfTravel = Vector3.zero;

				// Directions are in the gizmo plane's local space (8 is -z, 2 is +z). They add up
				// and are normalised later, so a diagonal moves at the same speed as a single key.
				if (Input.GetKey (KeyCode.Keypad8))
					DirectionOfTravel += new Vector3 (0, 0, -1);
				if (Input.GetKey (KeyCode.Keypad2))
					DirectionOfTravel += new Vector3 (0, 0, 1);
				if (Input.GetKey (KeyCode.Keypad4))
					DirectionOfTravel += new Vector3 (-1, 0, 0);
				if (Input.GetKey (KeyCode.Keypad6))
					DirectionOfTravel += new Vector3 (1, 0, 0);

				// Opens the same relationship popup as SelectRelated(), but without the tag-type
				// entries.
				if (Input.GetKeyDown(KeyCode.R) && LastSelected != null) { // If R is pressed that means we should open the Relationships Panel if allowed
					List<string> Options = new List<string> (); // List of Relationship Types

					RelatedTo[] Type = LastSelected.GetComponents<RelatedTo> ();
					foreach (RelatedTo T in Type) {
						if (!Options.Contains (T.Relationship)) {
							Options.Add (T.Relationship);
						}
					}

					if (Options.Count > 0) {
						PopupMenu.Items = Options;
						PopupMenu.ClickHandler = new PopupListMenu.HandleClick (SelectRelated);
						PopupMenu.PopupAt (0, 0, PopupListMenu.AppearOnSide.right, RotatePanelZ.gameObject, "Please select a Relationship type", '#');
					}
				}

				if (Input.GetMouseButtonDown (0)) // On Click if mouse is not over UI
				{
					if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject ()) {
						Ray R = Camera.main.ScreenPointToRay (Input.mousePosition); // Cast a ray from the camera at the selected position

						//Get everything in one layer regardless of z-position
						RaycastHit RH;

						bool PreferManualOverride = false;
						bool Override = false;

						// A hit on a grouped item counts as grabbing the primary (Override), so
						// the whole group is dragged. A hit on LastSelected also grabs it, and
						// anything else is resolved with InteriorRaycast.
						if (Physics.Raycast (R, out RH, Mathf.Infinity)) {
							//Check if we can manually drag!
							foreach (AdditionalItem A in AdditionalItems) {
								if (A.Object == RH.collider.gameObject) {
									PreferManualOverride = true;
									Override = true;
									MI_SelectedObject = LastSelected;
									break;
								}
							}
							if (RH.collider.gameObject == LastSelected) {
								MI_SelectedObject = LastSelected;
								PreferManualOverride  = true;
							}
						}

						if (!PreferManualOverride) {
							MI_SelectedObject = InteriorRaycast.Cast (R, Mathf.Infinity);
						}

						// Starting a drag disables orbit camera and UI input until mouse-up, and
						// refreshes PossibleFriends for the neighbour searches.
						if (!MI_MovingObject && MI_SelectedObject != null) {
							if (LastSelected == MI_SelectedObject || Override) { // Did we hit our selected asset or one of our additional targets
								MI_MovingObject = true; // Move the Object 

								R = Camera.main.ScreenPointToRay (Input.mousePosition);
								if (Physics.Raycast (R, out RH, Mathf.Infinity, PanelLayer)) {
									MovementOffset = RH.point - (LastSelected.transform.position); // De-Allow teleporting of objects clean to mouse
								}
								
								OrbitalCam.PerspUI.UnlockCameraFromAsset ();
								OrbitalCam.enabled = false;
								UserInterface.enabled = false;
								PossibleFriends = FindObjectsOfType<Tagged>();
							} else {
								// Shift-click on another object with an Identity toggles it in the
								// group. A new object is recorded, highlighted and parented under
								// LastSelected. One already listed gets back its old position,
								// parent and scale and is unhighlighted.
								Identity I = MI_SelectedObject.gameObject.GetComponent<Identity> ();
								if (I != null) {
								  if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift)) { // Shift-Key - Set to Appendable Mode
										AdditionalItem A = null;
										bool IsIn = false;
										foreach (AdditionalItem F in AdditionalItems) {
											if (F.Object == MI_SelectedObject) {
												IsIn = true;
												A = F;
												break;
											}
										}
										if (!IsIn) {
											A = new AdditionalItem ();
											A.Object = MI_SelectedObject;
											A.OldPosition = A.Object.transform.position;
											A.OldParent = A.Object.transform.parent;
											A.OldScale = A.Object.transform.localScale;
											ScriptSystem2.Run (DataCore.GetCore (), "<script><highlight Target=\"#" + I.ARDIID + "\" /></script>", string.Empty);
											A.Object.transform.parent = LastSelected.transform;
											AdditionalItems.Add (A);
										} else {
											A.Object.transform.position = A.OldPosition;
											A.Object.transform.SetParent (A.OldParent);
											A.Object.transform.localScale = A.OldScale;
											ScriptSystem2.Run (DataCore.GetCore (), "<script><unhighlight Target=\"#" + I.ARDIID + "\" /></script>", string.Empty);
											AdditionalItems.Remove (A);
										}
								    }
								}
							}
						}
					}
				}

				// With the camera lock on, the grid is given the dragged mesh's half-size;
				// otherwise it gets zero. A missing MeshFilter is only logged.
				if (MI_SelectedObject != null && CG.LockPlaneToCamera) {
					MeshFilter MF = MI_SelectedObject.GetComponent<MeshFilter> ();
					if (MF != null)
						CG.MeshExtents = MF.mesh.bounds.extents;
					else
						Debug.LogError ("Error: No Mesh Filter attached to " + MI_SelectedObject.name);
				} else {
					CG.MeshExtents = Vector3.zero;
				}

				//---------Mouse Movement---------//
				if (MI_MovingObject) {
					// Of the panel-layer hits, the first whose parent chain (not the hit object
					// itself) includes AssetAdjuster is used. The loop then breaks, so there is
					// one position update per frame.
					Ray R = Camera.main.ScreenPointToRay (Input.mousePosition);
					RaycastHit[] Hits = Physics.RaycastAll (R, 1000, PanelLayer);
					foreach (RaycastHit H in Hits) {
						bool Cont = false;
						Transform Root = H.collider.gameObject.transform;
						while (Root != null) {
							Root = Root.parent;
							if (Root != null && Root.gameObject == AssetAdjuster) {
								Cont = true;
								break;
							}
						}
						if (Cont) {
							if (MI_SelectedObject != null) {
								bool IsPrimary = false;
								// When the dragged object is the primary, its highlight is cleared
								// and reissued in green.
								if (LastSelected == MI_SelectedObject)
								{
									IsPrimary = true;
								}

								Identity I;
								if (IsPrimary)
								{
									if (LastSelected != null)
									{
										I = LastSelected.GetComponent<Identity>();
										ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + I.ARDIID + "\" /></script>", string.Empty);
									}
									I = MI_SelectedObject.GetComponent<Identity>();
									if (I != null)
									{
										ScriptSystem2.Run(DataCore.GetCore(), "<script><highlight Target=\"#" + I.ARDIID + "\" Color=\"0,255,0\" /></script>", string.Empty);
									}
									LastSelected = MI_SelectedObject;
								}

								HitPanel = H.collider.gameObject;
								HitUpVector = H.normal;
								Debug.Log("MovementOffset = " + MovementOffset);
								Vector3 NewPosition = H.point - MovementOffset;

								// Last frame's target and neighbour get their materials back
								// before new ones are searched for, so at most one pair is
								// highlighted.
								if (target != null) {
									//Reset the material - the weird thing is we are currently resetting for a diferent target than that required!
									MeshRenderer MR = target.GetComponent<MeshRenderer>();
									if (MR != null) {
										MR.material = OldMaterial;

										target = null;
										if(targetNeighbour != null) {
											 MR = targetNeighbour.GetComponent<MeshRenderer>();
											if (MR != null) {
												MR.material = OldMaterialNeighbour;
											}
											targetNeighbour = null;
										}
									}
								}

								// Candidates are ObjectLayer colliders within CollideDistance of
								// the cursor. The nearest identical Tagged one, measured ignoring
								// height and excluding the dragged object, becomes the target.
								Collider[] CC = Physics.OverlapSphere(H.point, CollideDistance, ObjectLayer);
								target = FindNearestIdenticalNeighbour(H.point, MI_SelectedObject.GetComponent<Tagged>(), CC, MI_SelectedObject);

								// Ignore if we're multidragging
								if (AdditionalItems.Count > 0) {
									Debug.Log("Multiple Items Selected - Alignment Disabled");
									target = null;
								}

								if (target != null) {
									// Find Vertical distance of selected mesh & snap to that distance!
									float Vertical = 0.0f;
									Ray Find;
									Find = new Ray ();
									Find.origin = target.transform.position;
									Find.direction = -HitUpVector;
									RaycastHit RH;
									Vector3 Offset = Vector3.zero;

									if (CG.LockPlaneToCamera) {
										Mesh M = target.GetComponent<Mesh>();
										if (M != null) {
											Offset = M.bounds.extents;
										}
									}

									if (Physics.Raycast (Find, out RH, Mathf.Infinity, PanelLayer)) {
										Vertical = Vector3.Distance (target.transform.position, RH.point);
									}

									NewPosition = H.point + ((HitUpVector) * Vertical) + Offset;
									OldMaterial = target.GetComponentInChildren<MeshRenderer> ().material;
									target.GetComponentInChildren<MeshRenderer> ().material = HighlightMat;

									//Find Idenitical Neighbour On The Same Plane...
									Ray Outline;
									// A ray from the target's render centre, pointing from the
									// drag position through the target, looks for another
									// identical object beyond it. Line2 draws this ray.
									Outline = new Ray ();
									MeshRenderer MR = target.transform.GetComponent<MeshRenderer> ();
									if (MR != null)
										Outline.origin = MR.bounds.center; // This might act wrong with different forms 
																		   // of totem pole
									Outline.direction = target.transform.position - (NewPosition);
									Line2.enabled = true;
									if (Line2.positionCount == 0) {
										Line2.positionCount = 2;
									}
										Line2.SetPosition (0, Outline.origin);
										Line2.SetPosition (1, Outline.origin + Outline.direction * RayDistance);
										RaycastHit[] Hits2 = Physics.RaycastAll (Outline, RayDistance, ObjectLayer);

										float CurrentNeighbourDistance = Mathf.Infinity;

										// Among the ray hits, the identical object nearest the
										// target, other than the target or the dragged object,
										// becomes targetNeighbour.
										foreach (RaycastHit RH2 in Hits2) {
											if (RH2.collider.gameObject != target && RH2.collider.gameObject != MI_SelectedObject) {
												if (RH2.collider.GetComponent<Tagged> () != null) {
													if (RH2.collider.GetComponent<Tagged> ().IsIdentical (MI_SelectedObject.GetComponent<Tagged> ()) && Vector3.Distance (RH2.collider.transform.position, target.transform.position) < CurrentNeighbourDistance) {
														targetNeighbour = RH2.collider.gameObject;
														CurrentNeighbourDistance = Vector3.Distance (RH2.collider.transform.position, target.transform.position);
													}
												}
											}
										}

										Vector3 SnapPosition = Vector3.zero;

										if (targetNeighbour != null) {
											//targetNeighbour Found!
											OldMaterialNeighbour = targetNeighbour.GetComponent<MeshRenderer> ().material;
											targetNeighbour.GetComponent<MeshRenderer> ().material = HighlightMat;

											// The snap point continues the pair's spacing: target
											// plus (target − neighbour). Example: a neighbour at
											// (0,0,0) and a target at (5,0,0) give (10,0,0).
											Vector3 TargetOffset = target.transform.position - targetNeighbour.transform.position;

											SnapPosition = target.transform.position + TargetOffset;
										} else {
											if (SnapIndicator.activeSelf)
												SnapIndicator.SetActive (false);
											Line2.enabled = false;
											Line2.positionCount = 0;
											Line.enabled = false;
											Line.positionCount = 0;
										}

										if (targetNeighbour == null) { // We're not snapping
											SnapPosition = H.point - MovementOffset; // Instead, Keep the offset
											if (SnapIndicator.activeSelf) {
												SnapIndicator.SetActive (false);
											}

										}

										// Line runs from the target to SnapPosition whether or not
										// a neighbour was found.
										Line.enabled = true;
									if (Line.positionCount == 0) {
										Line.positionCount = 2;
									}

									Line.SetPosition (0, target.transform.position);
										Line.SetPosition (1, SnapPosition);

										// Farther than SnapDistance from the snap point, a ghost
										// copy of the dragged mesh in IndicatorMat marks where the
										// object would snap; within that distance the ghost is
										// hidden.
										float BindDistance = SnapDistance;
										if (Vector3.Distance (NewPosition, SnapPosition) < SnapDistance) {
											Debug.Log ("Moving MI_Selected-3");

											if (SnapIndicator.activeSelf) {
												SnapIndicator.SetActive (false);
											}
										} else {
											//Reset Object When Changing Location
											SnapIndicator.GetComponent<MeshFilter> ().mesh = MI_SelectedObject.GetComponent<MeshFilter> ().mesh;
											SnapIndicator.GetComponent<MeshRenderer> ().material = IndicatorMat;
											SnapIndicator.transform.position = SnapPosition;
											SnapIndicator.transform.localScale = MI_SelectedObject.transform.localScale;
											SnapIndicator.transform.rotation = MI_SelectedObject.transform.rotation;
											SnapIndicator.SetActive (true);
										}
										// Within SnapDistance the object snaps to SnapPosition (with no
										// neighbour the cursor point less the grab offset); farther away
										// it stays at the cursor, aligned to the target's height.
										MI_SelectedObject.transform.position = (Vector3.Distance (NewPosition, SnapPosition) < SnapDistance) ? SnapPosition : NewPosition;

								} else {
									// With no alignment target, either because none is near or
									// because a group is being dragged, the guides are hidden and
									// the object follows the cursor directly.
									Line.enabled = false;
									Line.positionCount = 0;
									Line2.enabled = false;
									Line2.positionCount = 0;
									if (SnapIndicator.activeSelf)
										SnapIndicator.SetActive (false);
									
									MI_SelectedObject.transform.position = NewPosition;
									Debug.Log ("Moving MI_Selected-2");
									Debug.LogError("MovementOffset = " + MovementOffset);
									UpdateTranslateText ();
								}
							}
							break;
						}
					}
				}

				// Releasing the mouse ends the drag: camera and UI input come back, guides and
				// materials are restored, and each grouped item's highlight is cleared and
				// reissued.
				if (Input.GetMouseButtonUp (0) && MI_MovingObject) {
					Line.enabled = false;
					Line.positionCount = 0;
					Line2.enabled = false;
					Line2.positionCount = 0;
					OrbitalCam.enabled = true;
					UserInterface.enabled = true;
					MI_MovingObject = false;
					MI_SelectedObject = null;
					if (SnapIndicator.activeSelf)
						SnapIndicator.SetActive (false);
					if (target != null) {
						target.GetComponent<MeshRenderer> ().material = OldMaterial;
						if (targetNeighbour != null) {
							targetNeighbour.GetComponent<MeshRenderer> ().material = OldMaterialNeighbour;
						}
					}
					UpdateTranslateText ();
					foreach (AdditionalItem A in AdditionalItems) {
						ScriptSystem2.Run (DataCore.GetCore (), "<script><unhighlight Target=\"#" + A.Object.GetComponent<Identity> ().ARDIID + "\" /></script>", string.Empty);
						ScriptSystem2.Run (DataCore.GetCore (), "<script><highlight Target=\"#" + A.Object.GetComponent<Identity> ().ARDIID + "\" /></script>", string.Empty);
					}
				}

				// The summed direction is turned into the plane's world space, normalised and
				// scaled by speed and frame time. Example: MoveScaling 1 with Shift at 50 fps
				// moves 0.2 units per frame.
				if (DirectionOfTravel.sqrMagnitude != 0) {
					//Calculate Direction To Move
					Transform ForwardTrans = AssetAdjusterPlane.transform;
					Vector3 Converted = ForwardTrans.TransformVector (DirectionOfTravel);

					DirectionOfTravel = Converted.normalized * MovementSpeed * Time.deltaTime;

					//Edit According to Tranlation Procedures - Movement Update Code with differences in applying
					if (TranslateMode == TranslateApplyMode.direct || TranslateMode == TranslateApplyMode.parent)
						Selected.transform.position += DirectionOfTravel;
					else {
						// Followed, path and connected assets take the move as an Offset instead.
						// The follow offset goes through its object's TransformVector, the path
						// offset takes the world delta unchanged, and the connection offset takes
						// the negated delta through the connected object's TransformVector.
						switch (TranslateMode) {
						case TranslateApplyMode.followasset:
							FollowPosition FP = (FollowPosition)TranslateApply;
							Vector3 Converted2 = FP.gameObject.transform.TransformVector (DirectionOfTravel);
							FP.Offset += Converted2;
							break;
						case TranslateApplyMode.followrel:
							DynamicPath DP = (DynamicPath)TranslateApply;
							DP.Offset += (DirectionOfTravel);
							break;
						case TranslateApplyMode.connected:
							ConnectAssets CA = (ConnectAssets)TranslateApply;
							DirectionOfTravel = CA.ConnectedTo.transform.TransformVector(-DirectionOfTravel); // Probably Not neccesary for multiple items, but for now we are going to do this.
							CA.Offset += DirectionOfTravel;
							break;
						}
					}
					UpdateTranslateText ();
				}
			}

			if (CurrentMode == EditingMode.Scale) // Scale CG
			{
				float ScaleSpd = ScaleScaling;
				if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift))
					ScaleSpd *= 10.0f;

				Vector3 DirectionOfTravel = Vector3.zero;

				// Stretch speed grows with size and frame time and never drops below 0.00001.
				// Example: scale (1,1,1) at 0.02 s per frame gives about 0.0000346, which is
				// multiplied by frame time again below.
				ScaleSpeed = Mathf.Abs (Selected.transform.localScale.magnitude * Time.deltaTime) / 1000.0f; // Dynamic speed by which to apply scale to CG

					if (ScaleSpeed < 0.00001f)
						ScaleSpeed = 0.00001f;

				if (Input.GetKey (KeyCode.Keypad8))
					DirectionOfTravel.z -= ScaleSpeed;
				if (Input.GetKey (KeyCode.Keypad2))
					DirectionOfTravel.z += ScaleSpeed;
				if (Input.GetKey (KeyCode.Keypad6))
					DirectionOfTravel.x += ScaleSpeed;
				if (Input.GetKey (KeyCode.Keypad4))
					DirectionOfTravel.x -= ScaleSpeed;

				if (DirectionOfTravel != Vector3.zero) {
					//Calculate Direction To Move
					Transform ForwardTrans = AssetAdjusterPlane.transform;
					// Turned by the plane's orientation, so keypad axes follow the gizmo rather
					// than the object's own axes.
					DirectionOfTravel = ForwardTrans.TransformVector (DirectionOfTravel) * Time.deltaTime;

					Selected.transform.localScale += DirectionOfTravel;
					UpdateScaleText ();
				}

				if (Input.GetKey (KeyCode.KeypadPlus)) {
					Selected.transform.localScale += Vector3.one * ScaleSpd * Time.deltaTime;
					UpdateScaleText();
				}

				// Minus flips the step on any negative axis, so every axis moves toward zero.
				// Example: (2,-2,1) becomes (2-d, -2+d, 1-d).
				if (Input.GetKey (KeyCode.KeypadMinus)) {
					Vector3 Calc = -Vector3.one * ScaleSpd * Time.deltaTime;
					if (Selected.transform.localScale.x < 0)
						Calc.x = -Calc.x;
					if (Selected.transform.localScale.y < 0)
						Calc.y = -Calc.y;
					if (Selected.transform.localScale.z < 0)
						Calc.z = -Calc.z;
					Selected.transform.localScale += Calc;
					UpdateScaleText();

				}
			}

			if (CurrentMode == EditingMode.Rotate) {
				//FWD and BKWD, L and R
				Vector3 Finale = Vector3.zero;
				Vector3 BestView = Vector3.zero;

				float ScaleSpd = ScaleScaling;
				if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift))
					ScaleSpd *= 10.0f;
				
				// Keypad rotation uses an axis chosen from the gizmo plane. With no x tilt it is
				// -y; otherwise the yaw quadrant (yaw is between 0 and 360) picks ±x or ±z.
				// Example: yaw 135 falls in quadrant 1, which gives +x.
				Vector3 ViewRotation = AssetAdjusterPlane.transform.localRotation.eulerAngles;
				//Assuming our object AS-IS is flat along a plane - either xz or xy so..
				if (ViewRotation.x == 0) {
					BestView = new Vector3 (0, -1, 0);
				} else {
					switch ((int)(ViewRotation.y / 90.0f)) {
					case 0:
						BestView = new Vector3 (0, 0, 1);
						break;
					case 1:
						BestView = new Vector3 (1, 0, 0);
						break;
					case 2:
						BestView = new Vector3 (0, 0, -1);
						break;
					case 3:
						BestView = new Vector3 (-1, 0, 0);
						break;
					}
				}

				//--Drag Rotation--???
				if (Input.GetMouseButtonDown (0)) { // On Click if mouse is not over UI
					Ray R = Camera.main.ScreenPointToRay (Input.mousePosition); // Cast a ray from the camera at the selected position
					RaycastHit RH;
					// A drag rotation starts only on a click that hits LastSelected on
					// ObjectLayer. The object is parented, keeping its world transform, to a
					// temporary Rotator aligned with the grid panel, so turning the Rotator turns
					// it about its own position.
					if (!MI_RotatingObject && Physics.Raycast (R, out RH, Mathf.Infinity, ObjectLayer) && LastSelected == RH.collider.gameObject) {
						MI_SelectedObject = RH.collider.gameObject;
						MI_RotatingObject = true;
						MI_RotateOrigin = MI_SelectedObject.transform.position;
						MI_RotateBase = MI_SelectedObject.transform.rotation;
						OrbitalCam.enabled = false;
						UserInterface.enabled = false;
						Rotator = new GameObject ();
						Rotator.transform.position = MI_SelectedObject.transform.position;
						Rotator.transform.rotation = Quaternion.LookRotation (AssetAdjuster.GetComponent<ConnectorGrid> ().Panel.transform.forward, AssetAdjuster.GetComponent<ConnectorGrid> ().Panel.transform.up);
						oldParent = MI_SelectedObject.transform.parent;
						MI_SelectedObject.transform.SetParent (Rotator.transform, true);
						UpdateRotateText ();
					}
				}

				if (MI_RotatingObject) {
					Ray R = Camera.main.ScreenPointToRay (Input.mousePosition);
					RaycastHit[] Hits = Physics.RaycastAll (R, 1000, PanelLayer);
					foreach (RaycastHit H in Hits) {
						if (H.collider.gameObject.transform.root.gameObject == AssetAdjuster && MI_SelectedObject != null) {
							//Update Selected CG
							HitPanel = H.collider.gameObject;
							MI_RotateUp = H.normal;

							Vector3 NewPosition = H.point; // - The default position...

							//Perform Mouse-Lock Rotations here
							if (Rotator != null) {
								// Rotator looks at the cursor's point on a gizmo panel and keeps
								// its own up vector.
								Rotator.transform.LookAt (NewPosition, Rotator.transform.up);
							}

							break;
						}
					}
				}

				// The object returns to its old parent with its new world rotation, and the
				// temporary Rotator is destroyed.
				if (Input.GetMouseButtonUp (0) && MI_RotatingObject) {
					MI_SelectedObject.transform.SetParent (oldParent, true);
					OrbitalCam.enabled = true;
					UserInterface.enabled = true;
					MI_RotatingObject = false;
					MI_SelectedObject = null;
					UpdateTranslateText ();
					Destroy (Rotator);
				}

				// Control gives one 45-degree step per key press. Without it, holding a key turns
				// ScaleSpd × 5 degrees per frame: 0.05 with the default ScaleScaling, or 0.5 with
				// Shift. BestView is rebuilt every frame, so negating it below lasts only this
				// frame.
				if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl)) {
					//Only Allow 45 degree rotations when Control is held down.

					if (Input.GetKeyDown (KeyCode.Keypad4))
						Finale += BestView * 45.0f;
					if (Input.GetKeyDown (KeyCode.Keypad6))
						Finale -= BestView * 45.0f;
				} else {
					//Behaviour for when control not held down
					if (Input.GetKey (KeyCode.Keypad4))
						Finale += BestView * (ScaleSpd * 5.0f);
					if (Input.GetKey (KeyCode.Keypad6)) {
						BestView.x = -BestView.x;
						BestView.y = -BestView.y;
						BestView.z = -BestView.z;
						Finale += BestView * (ScaleSpd * 5.0f);
					}
				}

				// As with moves, rotations go into ROffset for followed, path or connected assets,
				// and onto the transform otherwise.
				if (Finale.sqrMagnitude != 0) {

					//Edit According to Tranlation Procedures - Movement Update Code with differences in applying
					if (TranslateMode == TranslateApplyMode.direct || TranslateMode == TranslateApplyMode.parent)
						Selected.transform.Rotate (Finale);
					else {
						switch (TranslateMode) {
						case TranslateApplyMode.followasset:
							FollowPosition FP = (FollowPosition)TranslateApply;
							FP.ROffset += Finale;
							break;
						case TranslateApplyMode.followrel:
							DynamicPath DP = (DynamicPath)TranslateApply;
							DP.ROffset += Finale;
							break;
						case TranslateApplyMode.connected:
							ConnectAssets CA = (ConnectAssets)TranslateApply;
							CA.ROffset += Finale;
							break;
						}
					}
					UpdateRotateText ();
				}

			}

			// Enter saves. Grouped items are unhighlighted, get their old parents back (keeping
			// their moved world positions) and are saved one by one, then the selection itself is
			// saved.
			if (Input.GetKeyDown(KeyCode.KeypadEnter)) // Save
			{
				if (AdditionalItems.Count > 0)
				{
					while (AdditionalItems.Count > 0)
					{
						AdditionalItem A;
						A = AdditionalItems[0];
						Identity I = A.Object.GetComponent<Identity>();
						if (I != null)
						{
							ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + I.ARDIID + "\" /></script>", string.Empty);
						}
						A.Object.transform.SetParent(A.OldParent);
						SaveDetails(A.Object);
						AdditionalItems.Remove(AdditionalItems[0]);
					}
				}
				SaveDetails(Selected);
			}

		}
	}

	//--Save--//
	private string Shave(string S)
	{
		// Drops the first and last characters, so "(1.0, 2.0, 3.0)" becomes "1.0, 2.0, 3.0".
		return S.Substring(1, S.Length - 2);
	}

	/// <summary>
	/// Builds the five values SavePosition sends. Store runs first, so the saved object becomes
	/// LastSelected and its current transform becomes the revert baseline.
	/// </summary>
	private void SaveDetails(GameObject SelectedAsset)
	{
		Vector3 Position = SelectedAsset.transform.position;
		Quaternion Rotation = SelectedAsset.transform.rotation;
		Vector3 Scale = SelectedAsset.transform.lossyScale;
		Store(SelectedAsset);
		//Apply Changes vs Offsets Vs Parenteds

		EnvironmentConstraints EC = DataCore.GetCore().GetComponent<EnvironmentConstraints>();

		if (TranslateMode == TranslateApplyMode.parent) { // If we're parenting we should use the local Position Instead...
			Position = SelectedAsset.transform.localPosition;
			Rotation = SelectedAsset.transform.localRotation;
		}

		// Server coordinates swap y and z and add the environment offsets; InvertY subtracts z
		// instead of adding it. Example: (1,2,3) with OffsetX 100 and OffsetY 200 is saved as
		// (101,203,2), or (101,197,2) with InvertY.
		if (OptimisedEnvBuild.InvertY) {
			Position = new Vector3((float)EnvironmentConstraints.OffsetX + Position.x, (float)EnvironmentConstraints.OffsetY - Position.z, Position.y);
		} else {
			Position = new Vector3((float)EnvironmentConstraints.OffsetX + Position.x, (float)EnvironmentConstraints.OffsetY + Position.z, Position.y);
		}
		// Scale is world (lossy) scale divided by OriginalScale. Example: (2,4,6) over (2,2,2)
		// saves (1,2,3).
		OriginalScaling OS = SelectedAsset.GetComponent<OriginalScaling>();
		if (OS != null)
			Scale = new Vector3(Scale.x / OS.OriginalScale.x, Scale.y / OS.OriginalScale.y, Scale.z / OS.OriginalScale.z);

		object[] Details = new object[5];
		Identity I = SelectedAsset.GetComponent<Identity>();
		// If the object has no Identity, the first direct child that has one supplies the id.
		if (I == null) {
			//search downwards in Parent for childs with Identity (e.g. an asset bundle...)
			for(int i = 0; i < SelectedAsset.transform.childCount; i++) {
				I = SelectedAsset.transform.GetChild(i).gameObject.GetComponent<Identity>();
			    if (I != null) break;
			}
		}
		Details[0] = I.ARDIID;
		// Invariant culture keeps "." as the decimal point whatever the user's locale.
		Details[1] = string.Format (CultureInfo.InvariantCulture, "{0},{1},{2}", Position.x, Position.y, Position.z);
		Details[2] = string.Format (CultureInfo.InvariantCulture, "{0},{1},{2}", Rotation.eulerAngles.x, Rotation.eulerAngles.y, Rotation.eulerAngles.z);
		Details[3] = string.Format (CultureInfo.InvariantCulture, "{0},{1},{2}", Scale.x, Scale.y, Scale.z);
		Details[4] = "";

		// Offsets are "position|rotation" in Shave's x, y, z form. They come from the component
		// chosen by TranslateMode, or from the local transform when parenting. Direct mode sends
		// an empty string.
		if (TranslateMode != TranslateApplyMode.direct) {
			// Save OFfset info here
			switch (TranslateMode) {
			case TranslateApplyMode.followasset:
				FollowPosition FP = (FollowPosition)TranslateApply;
				Details[4] = Shave(FP.Offset.ToString("R")) + "|" + Shave (FP.ROffset.ToString("R"));
				break;
			case TranslateApplyMode.followrel:
				DynamicPath DP = (DynamicPath)TranslateApply;
				Details[4] = Shave(DP.Offset.ToString("R")) + "|" + Shave (DP.ROffset.ToString("R"));
				break;
			case TranslateApplyMode.connected:
				ConnectAssets CA = (ConnectAssets)TranslateApply;
				Details[4] = Shave(CA.Offset.ToString("R")) + "|" + Shave (CA.ROffset.ToString("R"));
				break;
			case TranslateApplyMode.parent:
				Details[4] = Shave(SelectedAsset.transform.localPosition.ToString("R")) + "|" + Shave (SelectedAsset.transform.localRotation.eulerAngles.ToString("R"));
				break;
			}
		}

		// The upload runs as a coroutine, so this returns before the server answers.
		StartCoroutine(SavePosition(Details));
	}

	/// <summary>
	/// Restores LastSelected to its baseline local transform, ungroups every additional item, then
	/// clears the guides and any drag or drag rotation in progress. LastSelected itself stays set.
	/// </summary>
	public void Revert ()
	{
		if (LastSelected != null) {
			Identity I = LastSelected.GetComponent<Identity>();
			if (I != null)
			{
				ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + I.ARDIID + "\" /></script>", string.Empty);
			}

			GameObject Revert = LastSelected;
			Revert.transform.localPosition = OldPosition;
			Revert.transform.localRotation = OldRotation;
			Revert.transform.localScale = OldScale;
			Identity I2 = Revert.GetComponent<Identity>();
			if (I2 != null)
			{
				ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + I2.ARDIID + "\" /></script>", string.Empty);
			}
		}

		while (AdditionalItems.Count > 0)
		{
			AdditionalItem A;
			A = AdditionalItems[0];
			Identity I = A.Object.GetComponent<Identity>();
			if (I != null)
			{
				ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + I.ARDIID + "\" /></script>", string.Empty);
			}
			// SetParent keeps the world position, so ungrouped items stay where they were moved;
			// only their parent is restored.
			A.Object.transform.SetParent(A.OldParent);
			AdditionalItems.Remove(AdditionalItems[0]);
		}
		UserInterface.ShowControls ();		//Restore Original Control for mouselook
		ReloadOnSave = false;
		Line.enabled = false;
		Line.positionCount = 0;
		Line2.enabled = false;
		Line2.positionCount = 0;
		if (MI_MovingObject || MI_RotatingObject) {
			OrbitalCam.enabled = true;
			UserInterface.enabled = true;
			MI_MovingObject = false;
			MI_RotatingObject = false;
			MI_SelectedObject = null;
			if (SnapIndicator.activeSelf)
				SnapIndicator.SetActive (false);
			if (target != null) {
				target.GetComponent<MeshRenderer> ().material = OldMaterial;
				if (targetNeighbour != null) {
					targetNeighbour.GetComponent<MeshRenderer> ().material = OldMaterialNeighbour;
				}
			}
		}
	}

	/// <summary>
	/// Saves the selection and then every grouped item, ungrouping them. It then resets the same UI
	/// and drag state as Revert, without restoring transforms.
	/// </summary>
	public void Save() {
		SaveDetails(LastSelected);

		if (AdditionalItems.Count > 0) {
			while (AdditionalItems.Count > 0) {
				AdditionalItem A;
				A = AdditionalItems[0];
				Identity I = A.Object.GetComponent<Identity>();
				if (I != null)
				{
					ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + I.ARDIID + "\" /></script>", string.Empty);
				}
				A.Object.transform.SetParent(A.OldParent);
				SaveDetails(A.Object);
				AdditionalItems.Remove(AdditionalItems[0]);
			}
		}

		UserInterface.ShowControls ();		//Restore Original Control for mouselook
		Line.enabled = false;
		Line.positionCount = 0;
		Line2.enabled = false;
		Line2.positionCount = 0;
		if (MI_MovingObject || MI_RotatingObject) {
			OrbitalCam.enabled = true;
			UserInterface.enabled = true;
			MI_MovingObject = false;
			MI_RotatingObject = false;
			MI_SelectedObject = null;
			if (SnapIndicator.activeSelf)
				SnapIndicator.SetActive (false);
			if (target != null) {
				target.GetComponent<MeshRenderer> ().material = OldMaterial;
				if (targetNeighbour != null) {
					targetNeighbour.GetComponent<MeshRenderer> ().material = OldMaterialNeighbour;
				}
			}
		}
		ReloadOnSave = false;
	}

	/// <summary>
	/// Makes G the selection: its local transform becomes the baseline, the old selection is
	/// unhighlighted and G is highlighted green. A null G clears the selection and leaves the
	/// baseline as it was.
	/// </summary>
	public void Store (GameObject G)
	{
		//Store Old Data
		if (G != null) {
			OldPosition = G.transform.localPosition;
			OldRotation = G.transform.localRotation;
			OldScale = G.transform.localScale;
		}

		//New Item Selected, Remove Control Emitter?
		if (LastSelected != null) {
			Identity I = LastSelected.GetComponent<Identity>();
			if (I != null)
			{
				ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + I.ARDIID + "\" /></script>", string.Empty);
			}
		}

		//New Item Selected, New Control Emitter - Highlight It
		LastSelected = G;
		MI_SelectedObject = LastSelected;
		if (LastSelected != null)
		{
			Identity I = LastSelected.GetComponent<Identity>();
			if (I != null)
			{
				ScriptSystem2.Run(DataCore.GetCore(), "<script><highlight Target=\"#" + I.ARDIID + "\" Color=\"0,255,0\" /></script>", string.Empty);
			}
		}
	}

	//Save Item Position
	IEnumerator SavePosition(object[] para)
	{
		// Sends the values as a form to the server's WebURL and waits for the reply. The id is
		// unboxed as an int. Errors are only logged; nothing is retried or reverted.
		Debug.Log("Saving Position Information");

		//HOST URL
		string ServerName = DataCore.GetCore().GetComponent<ARDIServer>().WebURL;

		WWWForm WF = new WWWForm ();
		WF.AddField ("id", (int)para [0]);
		WF.AddField ("position", (string)para [1]);
		WF.AddField ("rotation", (string)para [2]);
		WF.AddField ("scale", (string)para [3]);
		WF.AddField ("offsets", (string)para [4]);

		WWW www = new WWW("http://" + ServerName+ "/api/setlocation", WF);
		yield return www;
		if (!string.IsNullOrEmpty (www.error))
			Debug.LogError ("Failure: " + www.error);
		else
			Debug.Log ("Saved Item Position - " + www.text);
	}

	/// <summary>
	/// Linear scan of PossibleFriends for the closest object other than thisObject and Except. The
	/// comparison is strict, so ties keep the earlier candidate. Returns null when no candidate
	/// qualifies.
	/// </summary>
	public GameObject FindNearestNeighbour (GameObject thisObject, GameObject Except = null)
	{
		float NewDistance = Mathf.Infinity;
		GameObject Nearest = null;
		foreach (Tagged T in PossibleFriends) {
			if (Vector3.Distance (thisObject.transform.position, T.gameObject.transform.position) < NewDistance
				&& T.gameObject != thisObject
			    && T.gameObject != Except) {
				NewDistance = Vector3.Distance (thisObject.transform.position, T.gameObject.transform.position);
				Nearest = T.gameObject;
			}
		}
		return Nearest;
	}

	/// <summary>
	/// Same scan, limited to objects whose Tagged reports IsIdentical to tag.
	/// </summary>
	public GameObject FindNearestIdenticalNeighbour (GameObject thisObject, Tagged tag, GameObject Except = null)
	{
		float NewDistance = Mathf.Infinity;
		GameObject Nearest = null;
		foreach (Tagged T in PossibleFriends) {
			if (Vector3.Distance (thisObject.transform.position, T.gameObject.transform.position) < NewDistance
				&& T.gameObject != thisObject
				&& T.gameObject != Except
				&& T.IsIdentical(tag)) {
				NewDistance = Vector3.Distance (thisObject.transform.position, T.gameObject.transform.position);
				Nearest = T.gameObject;
			}
		}
		return Nearest;
	}

	/// <summary>
	/// Before each comparison the point takes the candidate's y, so distance is horizontal only.
	/// Example: the point (0,10,0) and a candidate at (3,0,4) are 5 apart.
	/// </summary>
	public GameObject FindNearestIdenticalNeighbour (Vector3 thisPoint, Tagged tag, GameObject Except = null)
	{
		float NewDistance = Mathf.Infinity;
		GameObject Nearest = null;
		foreach (Tagged T in PossibleFriends) {

			thisPoint.y = T.gameObject.transform.position.y;  // For alginment onto a plane (removes weird vertical diagonal bugs)

			if (Vector3.Distance (thisPoint, T.gameObject.transform.position) < NewDistance
				&& T.gameObject != Except
				&& T.IsIdentical(tag)) {
				NewDistance = Vector3.Distance (thisPoint, T.gameObject.transform.position);
				Nearest = T.gameObject;
			}
		}
		return Nearest;

	}

	/// <summary>
	/// Runs over a given collider set, such as the one OverlapSphere returns in Update, and skips
	/// colliders without Tagged. The point's own object is not excluded, so the dragged object must
	/// be passed as Except.
	/// </summary>
	public GameObject FindNearestIdenticalNeighbour(Vector3 thisPoint, Tagged tag, Collider[] Subset, GameObject Except = null)
	{
		float NewDistance = Mathf.Infinity;
		GameObject Nearest = null;
		foreach(Collider T in Subset) {
			thisPoint.y = T.gameObject.transform.position.y;

			Tagged T2 = T.GetComponent<Tagged>();
			if (T2 == null)
				continue;

			if (Vector3.Distance (thisPoint, T.gameObject.transform.position) < NewDistance
				&& T.gameObject != Except
			    && T2.IsIdentical(tag)) {
				NewDistance = Vector3.Distance (thisPoint, T.gameObject.transform.position);
				Nearest = T.gameObject;
			}
		}
		return Nearest;
	}

	/// <summary>
	/// A candidate qualifies only when GetComparedStrength is strictly above threshold.
	/// </summary>
	public GameObject FindNearestIdenticalNeighbour (GameObject thisObject, Tagged tag, int threshold, GameObject Except = null)
	{
		float NewDistance = Mathf.Infinity;
		GameObject Nearest = null;
		foreach (Tagged T in PossibleFriends) {
			if (Vector3.Distance (thisObject.transform.position, T.gameObject.transform.position) < NewDistance
				&& T.gameObject != thisObject
				&& T.gameObject != Except
				&& T.GetComparedStrength(tag) > threshold) {
				NewDistance = Vector3.Distance (thisObject.transform.position, T.gameObject.transform.position);
				Nearest = T.gameObject;
			}
		}
		return Nearest;
	}

	/// <summary>
	/// Also skips any candidate at thisPoint itself; Unity's Vector3 != compares approximately.
	/// </summary>
	public GameObject FindNearestIdenticalNeighbour(Vector3 thisPoint, Tagged tag, int threshold, GameObject Except = null)
	{
		float NewDistance = Mathf.Infinity;
		GameObject Nearest = null;
		foreach (Tagged T in PossibleFriends) {
			if (Vector3.Distance (thisPoint, T.gameObject.transform.position) < NewDistance
				&& T.gameObject.transform.position != thisPoint
			    && T.gameObject != Except
				&& T.GetComparedStrength(tag) > threshold) {
				NewDistance = Vector3.Distance (thisPoint, T.gameObject.transform.position);
				Nearest = T.gameObject;
			}
		}
		return Nearest;
	}

	/// <summary>
	/// Threshold version over a collider subset. Unlike the other subset overload, it keeps the
	/// point's y.
	/// </summary>
	public GameObject FindNearestIdenticalNeighbour(Vector3 thisPoint, Tagged tag, int threshold, Collider[] SubSet, GameObject Except = null)
	{
		float NewDistance = Mathf.Infinity;
		GameObject Nearest = null;
		foreach (Collider T in SubSet) {

			Tagged T2 = T.GetComponent<Tagged>();
			if (T2 == null)
				continue;

			if (Vector3.Distance (thisPoint, T.gameObject.transform.position) < NewDistance
				&& T.gameObject.transform.position != thisPoint
				&& T.gameObject != Except
				&& T2.GetComparedStrength(tag) > threshold) {
				NewDistance = Vector3.Distance (thisPoint, T.gameObject.transform.position);
				Nearest = T.gameObject;
			}
		}
		return Nearest;
	}

	/// <summary>
	/// Called by keypad divide. Highlights the current selection green, unhighlights the previous
	/// LastSelected, then either leaves edit mode or enters Translate. With no selection it always
	/// ends in None.
	/// </summary>
	public void Activate() {
		// Open Edit Menu
		UserInterface.HideControls ();
		GameObject Selection = GetBase (UserInterface.GetSelection ()); // What is currently selected/scoped
		Identity SelectIdentity = null;

		//Mitigrate when nothing is pointed at
		if (Selection != null)
		{
			SelectIdentity = Selection.GetComponent<Identity>();
		}

		if (SelectIdentity != null)
		{
			ScriptSystem2.Run(DataCore.GetCore(), "<script><highlight Target=\"#" + SelectIdentity.ARDIID + "\" Color=\"0,255,0\" /></script>", string.Empty);
		}

		if (LastSelected != null)
		{
			Identity LastIdentity = LastSelected.GetComponent<Identity>();
			ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#" + LastIdentity.ARDIID + "\" /></script>", string.Empty);
		}

		if (Selection == null) {
			SetMode (EditingMode.None);
			return;
		}
		if (CurrentMode != EditingMode.None) {
			SetMode (EditingMode.None);
		} else {
			SetMode (EditingMode.Translate);
		}
	}
}
