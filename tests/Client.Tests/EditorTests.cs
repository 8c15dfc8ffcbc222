/*
 * Builds the editor scene against a local web API server that keeps its data in a fresh temporary
 * directory, then gathers handles to the editor, its panels, the connection editor, the camera and
 * the relationship list. It also makes test assets and drives input one frame at a time: each
 * helper sets input state, calls Frame.Tick to run an update, and releases the input. EditorTests
 * gets a new fixture for every test, because xUnit creates a new class instance per test. Each
 * test places assets, presses keys, clicks or pushes buttons, and then checks positions, button
 * tints, material colours, saved location text or UI state. Dispose stops the server and removes
 * the directory.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The editor scene (examples/Scene/EditorScene) on the web API stand-in, with the test's assets and input helpers
public class EditorFixture : IDisposable
{
	/// <summary>
	/// Local server the scene talks to. Tests call Read on it to check the location text that a
	/// save wrote.
	/// </summary>
	public WebApiServer Server;
	public ARDIServer Srv;
	public GameObject EditInterface, Tooltip, List, Row;
	public Camera Cam;
	public VEMouseUI UI;
	public EditorMode Editor;
	public EditPanel Panel;
	public ConnectionEditor Conn;
	public static readonly Mesh Cube = MakeCube();
	/// <summary>
	/// A unique directory per fixture, so stored locations never carry over between tests. Dispose
	/// deletes it.
	/// </summary>
	string dir = Path.Combine(Path.GetTempPath(), "h5-" + Guid.NewGuid().ToString("N"));

	public EditorFixture()
	{
		Frame.Reset();
		// Invariant culture makes float.Parse of panel text and the saved number formats
		// predictable. One test switches to de-DE for a single save and then restores this.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// These settings are static, so they are set to known values here rather than left as
		// another test set them.
		EnvironmentConstraints.OffsetX = EnvironmentConstraints.OffsetY = 0;
		OptimisedEnvBuild.InvertY = false;
		Server = new WebApiServer(dir);
		// Port 0 lets the server pick a free port, and the scene is built against the port that
		// Start returns.
		Editor = EditorScene.Build("127.0.0.1:" + Server.Start(0));
		Srv = DataCore.GetCore().GetComponent<ARDIServer>();
		Panel = Editor.GetComponent<EditPanel>();
		Conn = Editor.GetComponent<ConnectionEditor>();
		UI = Editor.UserInterface;
		Cam = UI.GetComponent<Camera>();
		EditInterface = Editor.EditInterface;
		Tooltip = Panel.TTControl;
		Row = Conn.UIRelationshipButton;
		// The list is the parent of the row template, which is why the row helpers in the tests
		// skip Row itself.
		List = Row.transform.parent.gameObject;
		Frame.Tick();
		Frame.Tick(); // the server's relationship catalogue arrives
	}

	public void Dispose()
	{
		Server.Stop();
		// A failed delete is ignored so that Dispose never throws.
		try { Directory.Delete(dir, true); } catch { }
	}

	/// <summary>
	/// The mesh has only two corner vertices and no triangles. They serve just to give bounds of a
	/// unit cube centred on the pivot.
	/// </summary>
	static Mesh MakeCube()
	{
		Mesh m = new Mesh();
		m.vertices = new[] { new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, 0.5f) };
		m.RecalculateBounds();
		return m;
	}

	/// <summary>
	/// Each asset gets its ARDI id and name, the shared unit-cube mesh, its own material (so one
	/// asset's colour change never shows on another), a box collider and an original scale of one.
	/// A Tagged component is added only when tags are passed.
	/// </summary>
	public GameObject Asset(string name, int id, Vector3 pos, params string[] tags)
	{
		GameObject g = new GameObject(name);
		g.transform.position = pos;
		Identity i = g.AddComponent<Identity>();
		i.ARDIID = id;
		i.Name = name;
		g.AddComponent<MeshFilter>().sharedMesh = Cube;
		g.AddComponent<MeshRenderer>().material = new Material();
		g.AddComponent<BoxCollider>();
		g.AddComponent<OriginalScaling>().OriginalScale = Vector3.one;
		if (tags.Length > 0)
			g.AddComponent<Tagged>().Tags = tags;
		return g;
	}

	// Selects the asset and opens edit mode with KeypadDivide
	public void Edit(GameObject g)
	{
		// The asset is selected first, because KeypadDivide opens edit mode for the current
		// selection.
		UI.Select(g, "Values", false);
		Press(KeyCode.KeypadDivide);
	}

	// Presses the shown button of that name
	public void Push(string button)
	{
		// Every found button with a matching name is invoked, so if names repeat, all of them
		// fire.
		foreach (Button B in UnityEngine.Object.FindObjectsOfType<Button>())
			if (B.name == button)
				B.onClick.Invoke();
	}

	// Types into a field and ends the edit
	public static void Enter(InputField f, string text)
	{
		// The text is set before onEndEdit fires, so a handler that rejects the input (such as
		// "abc") can put the previous value back into the field.
		f.text = text;
		f.onEndEdit.Invoke(text);
	}

	public static void Press(KeyCode k)
	{
		// Key down on one tick and key up on the next, so one call is seen as exactly one press.
		Input.SetKey(k, true);
		Frame.Tick();
		Input.SetKey(k, false);
		Frame.Tick();
	}

	/// <summary>
	/// The tests assume each tick lasts 0.02 s. Fifty frames at 1 unit a second move 1 unit, and
	/// five frames at Shift's tenfold speed also move 1 unit.
	/// </summary>
	public static void Hold(KeyCode k, int frames)
	{
		Input.SetKey(k, true);
		for (int i = 0; i < frames; i++)
			Frame.Tick();
		// The key is released without a tick, so the key-up is only seen on the caller's next
		// tick.
		Input.SetKey(k, false);
	}

	/// <summary>
	/// Press and release take one tick each. The mouse stays at that screen point afterwards.
	/// </summary>
	public static void Click(Vector3 screen)
	{
		Input.SetMousePosition(screen);
		Input.SetMouseButton(0, true);
		Frame.Tick();
		Input.SetMouseButton(0, false);
		Frame.Tick();
	}

	// Screen point over point (x, y, z) for the camera 20 above the ground, looking down
	public static Vector3 Over(float x, float z, float y = 0)
	{
		// k is half the visible height at height y for a 60° vertical field of view, viewed from
		// 20 above. The half-width is k·1920/1080. For example, at y = 0, k ≈ 11.547, so x = 6
		// maps to 960 + 6/20.53·960 ≈ 1240.6 and z = 2 maps to 540 + 2/11.547·540 ≈ 633.5.
		float k = (20f - y) * (float)Math.Tan(Math.PI / 6);
		return new Vector3(960 + x / (k * 1920f / 1080f) * 960, 540 + z / k * 540, 0);
	}

	public static void Near(Vector3 want, Vector3 got, float tol = 0.01f)
	{
		// Passes when the distance between the two points is below tol (0.01 by default). The
		// message shows both vectors.
		Assert.True((want - got).magnitude < tol, "want " + want + " got " + got);
	}
}

public class EditorTests : IDisposable
{
	/// <summary>
	/// Each test builds its own scene and server through a new fixture.
	/// </summary>
	EditorFixture S = new EditorFixture();
	EditorMode E => S.Editor;

	public void Dispose() { S.Dispose(); }

	/// <summary>
	/// A tool button's tint is its normal colour. The selected tool shows yellow at half alpha and
	/// the others show clear.
	/// </summary>
	static Color Tint(GameObject g) { return g.GetComponent<Button>().colors.normalColor; }
	static Color Paint(GameObject g) { return g.GetComponent<MeshRenderer>().material.GetColor("_Color"); }

	[Fact]
	public void J46_KeypadDivideOpensEditModeForEditorsOnly()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		Color Before = Paint(a);
		// With editor rights off, the keypress only logs the login prompt and sets EditLogin, and
		// the edit interface stays closed.
		S.Srv.IsEditor = false;
		S.Edit(a);
		Assert.Contains("Your user is not signed in as an editor - please login and try again.", Debug.Logged);
		Assert.Contains("Please log in.", Debug.Logged);
		Assert.True(Administration.EditLogin);
		Assert.False(S.EditInterface.activeSelf);

		// Same selection, now as an editor: edit mode opens with Move tinted and the asset painted
		// green.
		S.Srv.IsEditor = true;
		EditorFixture.Press(KeyCode.KeypadDivide);
		Assert.True(S.EditInterface.activeSelf);
		Assert.Equal(0.5f, Tint(E.MoveButton).a);
		Assert.Equal(Color.green, Paint(a));

		// Clearing the selection and pressing again closes edit mode and puts back the asset's
		// earlier colour.
		S.UI.Select(null, "", false);
		EditorFixture.Press(KeyCode.KeypadDivide);
		Assert.False(S.EditInterface.activeSelf);
		Assert.Equal(Before, Paint(a));

		// the Edit button opens edit mode for the selection and closes it again
		S.UI.Select(a, "", false);
		S.Push("Edit");
		Assert.True(S.EditInterface.activeSelf);
		Assert.Equal(0.5f, Tint(E.MoveButton).a);
		S.Push("Edit");
		Assert.False(S.EditInterface.activeSelf);
	}

	[Fact]
	public void J47_EachEditPanelButtonSetsItsModeAndTintsItsButton()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Edit(a);
		// The buttons are clicked in this order, and after each click only that button carries the
		// yellow tint. Relocate is clicked last, so the placement checks after the loop see
		// relocation set up for this asset.
		foreach (GameObject Tool in new[] { E.ScaleButton, E.RotButton, E.MoveButton, E.CopyButton, E.LinkButton, E.RelocButton })
		{
			Tool.GetComponent<Button>().onClick.Invoke();
			foreach (GameObject b in new[] { E.MoveButton, E.ScaleButton, E.RotButton, E.LinkButton, E.CopyButton, E.RelocButton })
				Assert.Equal(b == Tool ? new Color(1, 1, 0, 0.5f) : new Color(0, 0, 0, 0), Tint(b));
			Instructionator I = E.ControlDisplay.GetComponent<Instructionator>();
			if (Tool == E.ScaleButton)
				Assert.Equal(new[] { "46", "82", "PM" }, I.Queue.ConvertAll(q => q.Highlight).ToArray());
			if (Tool == E.MoveButton)
			{
				Assert.True(E.EditorPanelTranslate.activeSelf && !E.EditorPanelScale.activeSelf);
				Assert.Same(a, E.AssetAdjuster.GetComponent<ConnectorGrid>().SelectedObject);
			}
		}
		Assert.Contains("Entering Copy Mode...", Debug.Logged);
		Assert.True(S.Conn.ConnectionUI.activeSelf);
		AssetPlacementUI apu = S.Cam.GetComponent<AssetPlacementUI>();
		Assert.True(apu.enabled);
		Assert.Equal(7, apu.ARDIID);
		Assert.Same(a, apu.ToRelocate);
	}

	[Fact]
	public void J48_KeypadMovesOneUnitPerSecondShiftTenTimes()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Edit(a);
		// 50 frames make 1 s, which moves 1 unit to x = 1. With Shift, 5 frames move another unit
		// to x = 2.
		EditorFixture.Hold(KeyCode.Keypad6, 50);
		EditorFixture.Near(new Vector3(1, 0, 0), a.transform.position);
		Assert.Equal(1f, float.Parse(E.TranslatePanelX.text), 3);
		Input.SetKey(KeyCode.LeftShift, true);
		EditorFixture.Hold(KeyCode.Keypad6, 5);
		EditorFixture.Near(new Vector3(2, 0, 0), a.transform.position);
	}

	[Fact]
	public void J49_DragSnapsToTheNextPlaceInARowOfIdenticalNeighbours()
	{
		// Poles stand at 3 and 6, three apart, so the next place in the row is 0. The drag toward
		// 1.2 therefore snaps the dragged pole to 0.
		GameObject a = S.Asset("Pole1", 7, new Vector3(0.5f, 0, 0), "Pole");
		GameObject t = S.Asset("Pole2", 8, new Vector3(3, 0, 0), "Pole");
		GameObject n = S.Asset("Pole3", 9, new Vector3(6, 0, 0), "Pole");
		Material tm = t.GetComponent<MeshRenderer>().material;
		Quaternion View = S.Cam.transform.parent.rotation;
		S.Edit(a);
		Input.SetMousePosition(EditorFixture.Over(0.5f, 0));
		Input.SetMouseButton(0, true);
		Frame.Tick();
		Input.SetMousePosition(EditorFixture.Over(1.2f, 0.1f));
		Input.SetAxis("Mouse X", 3); // the drag moves the asset, not the view
		Input.SetAxis("Mouse Y", 2);
		Frame.Tick();
		EditorFixture.Near(Vector3.zero, a.transform.position);
		// While the drag lasts, the neighbour it snaps against wears the highlight material. Its
		// own material comes back on release.
		Assert.Same(E.HighlightMat, t.GetComponent<MeshRenderer>().material);
		Input.SetMouseButton(0, false);
		Input.SetAxis("Mouse X", 0);
		Input.SetAxis("Mouse Y", 0);
		Frame.Tick();
		// The camera rig did not turn, even though mouse axes were set during the drag.
		Assert.Equal(View, S.Cam.transform.parent.rotation);
		Assert.Same(tm, t.GetComponent<MeshRenderer>().material);

		// No identical neighbour: the asset follows the cursor
		t.GetComponent<Tagged>().Tags = n.GetComponent<Tagged>().Tags = new[] { "Other" };
		Input.SetMousePosition(EditorFixture.Over(0, 0));
		Input.SetMouseButton(0, true);
		Frame.Tick();
		Input.SetMousePosition(EditorFixture.Over(-2, 1));
		Frame.Tick();
		Input.SetMouseButton(0, false);
		Frame.Tick();
		EditorFixture.Near(new Vector3(-2, 0, 1), a.transform.position, 0.02f);
	}

	[Fact]
	public void J49_FartherThanSnapDistanceTheAssetStaysAtTheCursorAndTheIndicatorShowsTheSnap()
	{
		GameObject a = S.Asset("Pole1", 7, new Vector3(0.5f, 0, 0), "Pole");
		S.Asset("Pole2", 8, new Vector3(3, 0, 0), "Pole");
		S.Asset("Pole3", 9, new Vector3(6, 0, 0), "Pole");
		S.Edit(a);
		Input.SetMousePosition(EditorFixture.Over(0.5f, 0));
		Input.SetMouseButton(0, true);
		Frame.Tick();
		// The cursor is at -6, more than the snap distance from any place in the row. The pole
		// stays there while the indicator shows the snap spot at 0.
		Input.SetMousePosition(EditorFixture.Over(-6, 0));
		Frame.Tick();
		EditorFixture.Near(new Vector3(-6, 0, 0), a.transform.position);
		Assert.True(E.SnapIndicator.activeSelf);
		EditorFixture.Near(Vector3.zero, E.SnapIndicator.transform.position);
	}

	[Fact]
	public void J48_AfterClickingAnotherAssetTheKeypadMovesThatAsset()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		FollowPosition fp = a.AddComponent<FollowPosition>();
		GameObject b = S.Asset("Valve", 8, new Vector3(-6, 0, 0));
		S.Edit(a);
		// Clicking the valve at -6 makes it the edited asset. The hold moves it to -5 and leaves
		// the pump's follow offset at zero.
		EditorFixture.Click(EditorFixture.Over(-6, 0));
		EditorFixture.Hold(KeyCode.Keypad6, 50);
		EditorFixture.Near(new Vector3(-5, 0, 0), b.transform.position);
		Assert.Equal(Vector3.zero, fp.Offset);
	}

	[Fact]
	public void J50_ShiftClickTogglesGroupMembersAndRAddsRelatedAssets()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		GameObject b = S.Asset("Valve", 8, new Vector3(4, 0, 0));
		GameObject c = S.Asset("Tank", 9, new Vector3(-4, 0, 0));
		GameObject roof = new GameObject("Roof");
		roof.transform.position = new Vector3(4, 2, 0);
		// A collider above the valve. The Shift-click at x = 4 still reaches the valve through it.
		roof.AddComponent<BoxCollider>().size = new Vector3(4, 0.2f, 2);
		RelatedTo.DefineRelationship("Int_Connected", a, c);
		S.Edit(a);

		Input.SetKey(KeyCode.LeftShift, true);
		EditorFixture.Click(EditorFixture.Over(4, 0)); // through the roof to the valve
		Assert.Same(a.transform, b.transform.parent);
		EditorFixture.Hold(KeyCode.Keypad6, 5);      // the group moves 1 to the right
		EditorFixture.Near(new Vector3(5, 0, 0), b.transform.position);
		// Shift-clicking the moved valve at x = 5 takes it out of the group (it is no longer
		// parented), and it ends up back at x = 4.
		EditorFixture.Click(EditorFixture.Over(5, 0));
		Assert.Null(b.transform.parent);
		EditorFixture.Near(new Vector3(4, 0, 0), b.transform.position);
		Input.SetKey(KeyCode.LeftShift, false);

		// R offers the relationship types the selection has. Choosing Int_Connected parents the
		// related tank to the pump.
		EditorFixture.Press(KeyCode.R);
		Assert.Equal(new[] { "Int_Connected" }, E.PopupMenu.Items.ToArray());
		E.PopupMenu.transform.Find("Item0").GetComponent<Button>().onClick.Invoke();
		Assert.Same(a.transform, c.transform.parent);
	}

	[Fact]
	public void J50_SelectRelatedOffersTheTagsABuiltAssetCarries()
	{
		// Builds the environment from the server's data. The 30 ticks let it finish loading before
		// its assets are looked up.
		Transform env = EnvironmentScene.Build(S.Srv.WebServerURL).Environment.transform;
		for (int i = 0; i < 30; i++)
			Frame.Tick();
		S.Edit(env.Find("Bypass Valve").gameObject);
		S.Push("SelectRelated");
		Assert.Equal(new[] { "Type: Valve", "Type: Manual" }, E.PopupMenu.Items.ToArray());

		// "Type: Valve" groups the other valve with the selection, which stays where it was
		Transform Valve = env.Find("Valve");
		E.PopupMenu.transform.Find("Item0").GetComponent<Button>().onClick.Invoke();
		Assert.Same(E.LastSelected.transform, Valve.parent);
		Assert.Same(env, E.LastSelected.transform.parent);
	}

	[Fact]
	public void J51_TypedPositionIsInEnvironmentCoordinates()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Edit(a);
		// Y and Z are set before X's end-edit applies all three. Typed (10, 0, 5) lands at world
		// (10, 5, 0), because environment coordinates swap y and z.
		E.TranslatePanelY.text = "0";
		E.TranslatePanelZ.text = "5";
		EditorFixture.Enter(E.TranslatePanelX, "10");
		EditorFixture.Near(new Vector3(10, 5, 0), a.transform.position);
		EditorFixture.Enter(E.TranslatePanelX, "abc");
		Assert.Equal("10", E.TranslatePanelX.text);
	}

	[Fact]
	public void J52_KeypadPlusGrowsTheAssetInScaleMode()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Edit(a);
		S.Push("Scale");
		// Fifty frames of KeypadPlus grow each axis by 0.01, and the scale panel shows the new
		// value.
		EditorFixture.Hold(KeyCode.KeypadPlus, 50);
		EditorFixture.Near(new Vector3(1.01f, 1.01f, 1.01f), a.transform.localScale, 1e-4f);
		Assert.Equal(1.01f, float.Parse(E.ScalePanelX.text), 4);
	}

	[Fact]
	public void J53_ScaleLockEqualisesKeepingSignsAndShiftResets()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		// Lock sets every axis to the first axis's size and keeps each sign, so (2, -3, 4) becomes
		// (2, -2, 2). Lock with Shift resets to one.
		a.transform.localScale = new Vector3(2, -3, 4);
		S.Edit(a);
		S.Push("Scale");
		S.Push("Lock");
		Assert.Equal(new Vector3(2, -2, 2), a.transform.localScale);
		Input.SetKey(KeyCode.LeftShift, true);
		S.Push("Lock");
		Assert.Equal(Vector3.one, a.transform.localScale);
	}

	[Fact]
	public void J54_CtrlKeypadTurns45DegreesPerPress()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Edit(a);
		S.Push("Rotate");
		// With Ctrl held, each Keypad4 press turns -45°: yaw goes 0, then 315, then 270.
		Input.SetKey(KeyCode.LeftControl, true);
		EditorFixture.Press(KeyCode.Keypad4);
		Assert.Equal(315f, a.transform.rotation.eulerAngles.y, 2);
		EditorFixture.Press(KeyCode.Keypad4);
		Assert.Equal(270f, a.transform.rotation.eulerAngles.y, 2);
		Assert.Equal(270f, float.Parse(E.RotatePanelY.text), 2);
	}

	[Fact]
	public void J55_LLocksThePlaneAndTheWheelZoomsTheOrthographicView()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Edit(a);
		EditorFixture.Press(KeyCode.L);
		Assert.True(S.Cam.orthographic && E.AssetAdjuster.GetComponent<ConnectorGrid>().LockPlaneToCamera);
		// One wheel step changes the orthographic size to 6.
		Input.SetAxis("Mouse ScrollWheel", 1);
		Frame.Tick();
		Input.SetAxis("Mouse ScrollWheel", 0);
		Assert.Equal(6f, S.Cam.orthographicSize);
		EditorFixture.Press(KeyCode.L);
		Assert.False(S.Cam.orthographic);
	}

	[Fact]
	public void J56_J57_EnterSavesTheLocationAnEnvironmentBuildReadsAndStopEditingReverts()
	{
		GameObject a = S.Asset("Pump", 1, new Vector3(3, 4, 5));
		a.transform.localScale = new Vector3(2, 2, 2);
		S.Edit(a);
		EditorFixture.Press(KeyCode.KeypadEnter);
		// The saved position lists x, z, y, so world (3, 4, 5) is stored as "3,5,4".
		Assert.Equal("id=1\nposition=3,5,4\nrotation=0,0,0\nscale=2,2,2\noffsets=\n", S.Server.Read("locations/1"));
		GameObject env = EnvironmentScene.Build(S.Srv.WebServerURL).Environment;
		for (int i = 0; i < 30; i++)
			Frame.Tick();
		Transform built = env.transform.Find("Pump");
		EditorFixture.Near(new Vector3(3, 4, 5), built.position);
		Assert.Equal(new Vector3(2, 2, 2), built.localScale);

		// The hold moves the pump to x = 4. Save writes that location (allowing float rounding)
		// and closes edit mode.
		EditorFixture.Hold(KeyCode.Keypad6, 50);
		EditorFixture.Near(new Vector3(4, 4, 5), a.transform.position);
		S.Push("Save");
		Assert.Matches(@"^id=1\nposition=(4|3\.99\d*),5,4\n", S.Server.Read("locations/1"));
		Assert.False(S.EditInterface.activeSelf);
		EditorFixture.Press(KeyCode.KeypadDivide);
		EditorFixture.Hold(KeyCode.Keypad6, 50);
		EditorFixture.Near(new Vector3(5, 4, 5), a.transform.position);
		// After Confirm, Stop puts the asset back at x = 5 and drops the move made after the
		// Confirm.
		S.Push("Confirm"); // Stop now returns here
		EditorFixture.Hold(KeyCode.Keypad6, 50);
		S.Push("Stop");
		EditorFixture.Near(new Vector3(5, 4, 5), a.transform.position);
		Assert.False(S.EditInterface.activeSelf);

		// clicking another asset while editing reverts the edited one and switches to the other
		GameObject b = S.Asset("Valve", 2, new Vector3(-6, 0, 0));
		// Reopens editing and moves the pump again. Clicking the valve then reverts the pump to x
		// = 5 and selects the valve.
		EditorFixture.Press(KeyCode.KeypadDivide);
		EditorFixture.Hold(KeyCode.Keypad6, 50);
		EditorFixture.Click(EditorFixture.Over(-6, 0));
		EditorFixture.Near(new Vector3(5, 4, 5), a.transform.position);
		Assert.Same(b, E.LastSelected);
	}

	[Fact]
	public void J56_OffsetsAndTheLocationAreSavedInFullUnderACommaCulture()
	{
		GameObject a = S.Asset("Pump", 1, new Vector3(3.25f, 4, 5));
		a.AddComponent<FollowPosition>().Offset = new Vector3(0.125f, 0, -0.03f);
		S.Edit(a);
		// A comma-decimal culture is active during the save, yet the saved text still uses points.
		// Offsets are joined by "|" and their components by ", ".
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try { EditorFixture.Press(KeyCode.KeypadEnter); }
		finally { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }
		Assert.Equal("id=1\nposition=3.25,5,4\nrotation=0,0,0\nscale=1,1,1\noffsets=0.125, 0, -0.03|0, 0, 0\n", S.Server.Read("locations/1"));
	}

	[Fact]
	public void J59_RelocateClickPlacesTheAssetAndSavesItsLocation()
	{
		GameObject a = S.Asset("Pump", 1, Vector3.zero);
		// A floor 40 wide with no height. The relocate click lands on it at world (6, 0, 2), which
		// is stored as "6,2,0".
		new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(40, 0, 40);
		S.Edit(a);
		S.Push("Relocate");
		EditorFixture.Click(EditorFixture.Over(6, 2));
		EditorFixture.Near(new Vector3(6, 0, 2), a.transform.position);
		Assert.Matches(@"^id=1\nposition=(6|5\.99|6\.00)\d*,(2|1\.99|2\.00)\d*,0\nrotation=0,0,0\nscale=1,1,1\n", S.Server.Read("locations/1"));
		Assert.Same(a, E.LastSelected);

		// stopping before the click ends the relocation
		S.Push("Relocate");
		S.Push("Stop");
		EditorFixture.Click(EditorFixture.Over(-6, 2));
		EditorFixture.Near(new Vector3(6, 0, 2), a.transform.position);

		// and so does another tool
		S.Edit(a);
		S.Push("Relocate");
		S.Push("Move");
		EditorFixture.Click(EditorFixture.Over(-6, 2));
		EditorFixture.Near(new Vector3(6, 0, 2), a.transform.position);
	}

	[Fact]
	public void J58_CopyModeTakesThePlacementAndCopiesBehaviours()
	{
		GameObject a = S.Asset("Bypass Valve", 3, Vector3.zero); // the seed's asset 3, on model 2
		GameObject src = S.Asset("Pump", 1, new Vector3(10, 0.3f, 0.2f));
		src.transform.rotation = Quaternion.Euler(0, 90, 0);
		src.transform.localScale = new Vector3(3, 3, 3);
		S.Edit(a);
		S.Push("Copy");
		// Aims at the top of the source pump: centre height 0.3 plus half its scaled height of 3
		// gives 1.8. The copy takes its rotation of 90° and its scale of 3.
		EditorFixture.Click(EditorFixture.Over(10, 0.2f, 1.8f));
		Assert.Same(a, S.UI.GetSelection());
		EditorFixture.Near(new Vector3(0, 0.3f, 0.2f), a.transform.position); // within 2.5% of the camera distance
		Assert.Equal(90f, a.transform.rotation.eulerAngles.y, 2);
		Assert.Equal(new Vector3(3, 3, 3), a.transform.localScale);
		Assert.Contains("<DynamicSpin", new WWW("http://" + S.Srv.WebURL + "/api/vemodeldetails?id=3").text);
		Assert.Contains("Copying Complete!", Debug.Logged);
	}

	[Fact]
	public void J61_J62_AnimatingAndAppearanceHandOverTheAssetAndServer()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Srv.Username = "ed";
		S.Srv.Password = "pw";
		// This value reaches the next scene as AssetNumber.
		E.Builder.AroundAsset = 3;
		S.Edit(a);
		S.Push("Animate");
		InterScene I = InterScene.Get();
		Assert.Equal((7, 3, S.Srv.WebServerURL, "ed", "pw"), (I.FocusAsset, I.AssetNumber, I.ServerURL, I.Username, I.Password));
		Assert.Equal("ModelTweak", Application.LoadedLevels[Application.LoadedLevels.Count - 1]);
		S.Push("Appearance");
		Assert.Equal("ModelAppearance", Application.LoadedLevels[Application.LoadedLevels.Count - 1]);
	}

	[Fact]
	public void J63_TooltipShowsAndAHideInTheSameFrameIsIgnored()
	{
		// hidden until the first hover; the pointer passes over Rotate onto Move in one frame, then off the menu
		S.Edit(S.Asset("Pump", 7, Vector3.zero));
		Assert.False(S.Tooltip.activeSelf);
		// Two hovers within one frame: the tooltip shows for the later one. After a tick, leaving
		// the menu hides it.
		EventSystem.SetPointerOver(E.RotButton);
		EventSystem.SetPointerOver(E.MoveButton);
		Assert.True(S.Tooltip.activeSelf);
		Assert.Equal("Move the asset", S.Tooltip.GetComponentInChildren<Text>().text);
		Frame.Tick();
		EventSystem.SetPointerOver(null);
		Assert.False(S.Tooltip.activeSelf);
	}

	[Fact]
	public void J64_EditModeSwapsCamerasAndEscapeEndsIt()
	{
		GameObject target = S.Asset("Pump", 7, new Vector3(10, 0, 0));
		EditMode em = E.gameObject.GetComponentInChildren<EditMode>();
		GameObject bas = em.EditModeBase;
		// Begin hides the main camera and shows the edit base. The base's first child faces +x,
		// toward the target at x = 10.
		em.Begin(target);
		Assert.False(S.Cam.gameObject.activeSelf);
		Assert.True(bas.activeSelf);
		EditorFixture.Near(new Vector3(1, 0, 0), bas.transform.GetChild(0).forward);
		EditorFixture.Press(KeyCode.Escape);
		Assert.False(bas.activeSelf);
		Assert.True(S.Cam.gameObject.activeSelf);
	}

	[Fact]
	public void J71_DraggingTheForwardArrow100PixelsMovesThePoint10Forward()
	{
		LineNodeEditor lne = E.transform.Find("LineNode").GetComponent<LineNodeEditor>();
		Vector3 at = EditorFixture.Over(-8, 8); // the forward arrow on the scene's point
		Input.SetMousePosition(at);
		Input.SetMouseButton(0, true);
		Frame.Tick();
		// A move of (60, 80) is 100 pixels along the forward arrow, and it moves the point 10
		// forward, from z = 8 to z = 18.
		Input.SetMousePosition(at + new Vector3(60, 80, 0));
		Frame.Tick();
		EditorFixture.Near(new Vector3(-8, 0, 18), lne.EditorPoint.transform.position);
	}

	[Fact]
	public void J72_TagObjectSwapsTheBoxForAMeshColliderAndEscapeSwapsBack()
	{
		GameObject g = S.Asset("Pump", 7, Vector3.zero);
		// Tagging swaps the box collider for a mesh collider on the asset's own mesh. Escape swaps
		// back to a box collider of size one.
		E.gameObject.GetComponentInChildren<ARTagger>().TagObject(g);
		Frame.Tick();
		Assert.Null(g.GetComponent<BoxCollider>());
		Assert.Same(EditorFixture.Cube, g.GetComponent<MeshCollider>().sharedMesh);
		EditorFixture.Press(KeyCode.Escape);
		Assert.Null(g.GetComponent<MeshCollider>());
		Assert.Equal(Vector3.one, g.GetComponent<BoxCollider>().size);
	}
}
