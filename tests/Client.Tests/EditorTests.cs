using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The editor scene as a host builds it: DataCore with ARDIServer on the web API stand-in, a main
// camera under an OrbitalCamera rig (20 above the ground, looking down), the editor object and its UI.
public class EditorScene : IDisposable
{
	public WebApiServer Server;
	public ARDIServer Srv;
	public GameObject Rig, EditInterface, Tooltip, List, Row;
	public Camera Cam;
	public VEMouseUI UI;
	public EditorMode Editor;
	public EditPanel Panel;
	public ConnectionEditor Conn;
	public PathEditorControl PathEd;
	public static readonly Mesh Cube = MakeCube();
	string dir = Path.Combine(Path.GetTempPath(), "h5-" + Guid.NewGuid().ToString("N"));

	public EditorScene()
	{
		Frame.Reset();
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		EnvironmentConstraints.OffsetX = EnvironmentConstraints.OffsetY = 0;
		OptimisedEnvBuild.InvertY = false;
		Server = new WebApiServer(dir);
		GameObject core = DataCore.GetCore();
		Srv = core.AddComponent<ARDIServer>();
		Srv.WebServerURL = "127.0.0.1:" + Server.Start(0);
		Srv.IsEditor = true;
		core.AddComponent<EnvironmentConstraints>();
		core.AddComponent<FaderSystem>();
		new GameObject("EventSystem").AddComponent<EventSystem>();

		Rig = new GameObject("Rig");
		Rig.transform.position = new Vector3(0, 20, 0);
		Rig.transform.rotation = Quaternion.Euler(90, 0, 0);
		OrbitalCamera orbit = Rig.AddComponent<OrbitalCamera>();
		orbit.PerspUI = Rig.AddComponent<PerspectiveUI>();
		GameObject cam = Obj("Camera", Rig);
		cam.tag = "MainCamera";
		Cam = cam.AddComponent<Camera>();
		UI = cam.AddComponent<VEMouseUI>();
		cam.AddComponent<AssetPlacementUI>().enabled = false;

		GameObject ed = new GameObject("Editor");
		ed.SetActive(false);
		EditorMode E = Editor = ed.AddComponent<EditorMode>();
		Conn = ed.AddComponent<ConnectionEditor>();
		Conn.enabled = false;
		Panel = ed.AddComponent<EditPanel>();
		GameObject b = Obj("Builder");
		b.SetActive(false);
		E.Builder = Panel.Builder = b.AddComponent<OptimisedEnvBuild>();
		E.Builder.AroundAsset = 3;
		Panel.EditController = E;
		Tooltip = Panel.TTControl = Obj("Tooltip");
		Obj("Text", Tooltip).AddComponent<Text>();

		E.EditInterface = EditInterface = Obj("EditInterface");
		EditInterface.SetActive(false);
		E.UserInterface = UI;
		E.OrbitalCam = orbit;
		E.MoveButton = Btn(); E.ScaleButton = Btn(); E.RotButton = Btn(); E.LinkButton = Btn(); E.CopyButton = Btn(); E.RelocButton = Btn();
		E.AssetAdjuster = Obj("Gizmo");
		GameObject plane = Obj("Plane", E.AssetAdjuster);
		plane.layer = 8;
		plane.AddComponent<BoxCollider>().size = new Vector3(100, 0.01f, 100);
		E.AssetAdjuster.AddComponent<ConnectorGrid>().Panel = plane;
		E.AssetAdjuster.SetActive(false);
		E.EditorPanelScale = Obj("ScalePanel"); E.EditorPanelTranslate = Obj("TranslatePanel"); E.EditorPanelRotate = Obj("RotatePanel");
		E.TranslatePanelX = Field(); E.TranslatePanelY = Field(); E.TranslatePanelZ = Field();
		E.ScalePanelX = Field(); E.ScalePanelY = Field(); E.ScalePanelZ = Field();
		E.RotatePanelX = Field(); E.RotatePanelY = Field(); E.RotatePanelZ = Field();
		E.ControlDisplay = Obj("Controls");
		E.ControlDisplay.AddComponent<Instructionator>();
		E.Line = Obj("Line").AddComponent<LineRenderer>();
		E.Line2 = Obj("Line2").AddComponent<LineRenderer>();
		E.SnapIndicator = Obj("Snap");
		E.SnapIndicator.AddComponent<MeshFilter>();
		E.SnapIndicator.AddComponent<MeshRenderer>();
		E.SnapIndicator.SetActive(false);
		GameObject popup = Obj("Popup");
		popup.AddComponent<RectTransform>();
		Obj("Title", popup).AddComponent<Text>();
		E.PopupMenu = popup.AddComponent<PopupListMenu>();
		popup.SetActive(false);
		E.ObjectLayer = 1;
		E.PanelLayer = 1 << 8;
		E.HighlightMat = new Material();
		E.IndicatorMat = new Material();

		// Connection editor: the relationship list with its template row
		Conn.OtherUIs = Obj("OtherUIs");
		Conn.ConnectionUI = Obj("ConnectionUI");
		Conn.UIHelpText = Obj("Help", Conn.ConnectionUI).AddComponent<Text>();
		List = Obj("List", Conn.ConnectionUI);
		List.AddComponent<RectTransform>();
		Row = Obj("Row", List);
		Row.AddComponent<RectTransform>();
		foreach (string n in new[] { "AssetName", "RelatedBy" })
		{
			GameObject l = Obj(n, Row);
			l.AddComponent<Text>();
			l.AddComponent<Button>();
		}
		Obj("LeftColour", Row).AddComponent<Image>();
		Row.SetActive(false);
		Conn.UIRelationshipButton = Row;
		Conn.ConnectionUI.SetActive(false);
		Conn.PathEditor = PathEd = Obj("PathEditor").AddComponent<PathEditorControl>();
		Conn.ConnectionPointPrefab = Obj("PointTemplate");
		Conn.ConnectionPointPrefab.SetActive(false);
		Conn.LayerID = 1;
		Conn.EditorMask = 2;

		ed.SetActive(true);
		Frame.Tick();
		Frame.Tick(); // the server's relationship catalogue arrives
	}

	public void Dispose()
	{
		Server.Stop();
		try { Directory.Delete(dir, true); } catch { }
	}

	public static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject g = new GameObject(name);
		if (parent != null)
			g.transform.SetParent(parent.transform, false);
		return g;
	}

	static GameObject Btn() { GameObject g = Obj("Button"); g.AddComponent<Button>(); return g; }
	static InputField Field() { return Obj("Field").AddComponent<InputField>(); }

	static Mesh MakeCube()
	{
		Mesh m = new Mesh();
		m.vertices = new[] { new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, 0.5f) };
		m.RecalculateBounds();
		return m;
	}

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
		UI.Select(g, "Values", false);
		Press(KeyCode.KeypadDivide);
	}

	public static void Press(KeyCode k)
	{
		Input.SetKey(k, true);
		Frame.Tick();
		Input.SetKey(k, false);
		Frame.Tick();
	}

	public static void Hold(KeyCode k, int frames)
	{
		Input.SetKey(k, true);
		for (int i = 0; i < frames; i++)
			Frame.Tick();
		Input.SetKey(k, false);
	}

	public static void Click(Vector3 screen)
	{
		Input.SetMousePosition(screen);
		Input.SetMouseButton(0, true);
		Frame.Tick();
		Input.SetMouseButton(0, false);
		Frame.Tick();
	}

	// Screen point over ground point (x, z) for the camera 20 above, looking down
	public static Vector3 Over(float x, float z)
	{
		float k = 20f * (float)Math.Tan(Math.PI / 6);
		return new Vector3(960 + x / (k * 1920f / 1080f) * 960, 540 + z / k * 540, 0);
	}

	public static void Near(Vector3 want, Vector3 got, float tol = 0.01f)
	{
		Assert.True((want - got).magnitude < tol, "want " + want + " got " + got);
	}
}

public class EditorTests : IDisposable
{
	EditorScene S = new EditorScene();
	EditorMode E => S.Editor;

	public void Dispose() { S.Dispose(); }

	static Color Tint(GameObject g) { return g.GetComponent<Button>().colors.normalColor; }
	static Color Paint(GameObject g) { return g.GetComponent<MeshRenderer>().material.GetColor("_Color"); }

	[Fact]
	public void J46_KeypadDivideOpensEditModeForEditorsOnly()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Srv.IsEditor = false;
		S.Edit(a);
		Assert.Contains("Your user is not signed in as an editor - please login and try again.", Debug.Logged);
		Assert.Contains("Please log in.", Debug.Logged);
		Assert.True(Administration.EditLogin);
		Assert.False(S.EditInterface.activeSelf);

		S.Srv.IsEditor = true;
		EditorScene.Press(KeyCode.KeypadDivide);
		Assert.True(S.EditInterface.activeSelf);
		Assert.Equal(0.5f, Tint(E.MoveButton).a);
		Assert.Equal(Color.green, Paint(a));

		S.UI.Select(null, "", false);
		EditorScene.Press(KeyCode.KeypadDivide);
		Assert.False(S.EditInterface.activeSelf);
	}

	[Fact]
	public void J47_EachEditPanelButtonSetsItsModeAndTintsItsButton()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.UI.Select(a, "Values", false);
		var steps = new (Action Click, GameObject Button)[] {
			(S.Panel.StartScaling, E.ScaleButton), (S.Panel.StartRotating, E.RotButton), (S.Panel.StartMoving, E.MoveButton),
			(S.Panel.StartCopying, E.CopyButton), (S.Panel.StartLinking, E.LinkButton), (S.Panel.StartRelocating, E.RelocButton) };
		foreach (var step in steps)
		{
			step.Click();
			foreach (GameObject b in new[] { E.MoveButton, E.ScaleButton, E.RotButton, E.LinkButton, E.CopyButton, E.RelocButton })
				Assert.Equal(b == step.Button ? new Color(1, 1, 0, 0.5f) : new Color(0, 0, 0, 0), Tint(b));
			Instructionator I = E.ControlDisplay.GetComponent<Instructionator>();
			if (step.Button == E.ScaleButton)
				Assert.Equal(new[] { "46", "82", "PM" }, I.Queue.ConvertAll(q => q.Highlight).ToArray());
			if (step.Button == E.MoveButton)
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
		EditorScene.Hold(KeyCode.Keypad6, 50);
		EditorScene.Near(new Vector3(1, 0, 0), a.transform.position);
		Assert.Equal(1f, float.Parse(E.TranslatePanelX.text), 3);
		Input.SetKey(KeyCode.LeftShift, true);
		EditorScene.Hold(KeyCode.Keypad6, 5);
		EditorScene.Near(new Vector3(2, 0, 0), a.transform.position);
	}

	[Fact]
	public void J49_DragSnapsToTheNextPlaceInARowOfIdenticalNeighbours()
	{
		GameObject a = S.Asset("Pole1", 7, new Vector3(0.5f, 0, 0), "Pole");
		GameObject t = S.Asset("Pole2", 8, new Vector3(3, 0, 0), "Pole");
		GameObject n = S.Asset("Pole3", 9, new Vector3(6, 0, 0), "Pole");
		Material tm = t.GetComponent<MeshRenderer>().material;
		S.Edit(a);
		Input.SetMousePosition(EditorScene.Over(0.5f, 0));
		Input.SetMouseButton(0, true);
		Frame.Tick();
		Input.SetMousePosition(EditorScene.Over(1.2f, 0.1f));
		Frame.Tick();
		EditorScene.Near(Vector3.zero, a.transform.position);
		Assert.Same(E.HighlightMat, t.GetComponent<MeshRenderer>().material);
		Input.SetMouseButton(0, false);
		Frame.Tick();
		Assert.Same(tm, t.GetComponent<MeshRenderer>().material);

		// No identical neighbour: the asset follows the cursor
		t.GetComponent<Tagged>().Tags = n.GetComponent<Tagged>().Tags = new[] { "Other" };
		Input.SetMousePosition(EditorScene.Over(0, 0));
		Input.SetMouseButton(0, true);
		Frame.Tick();
		Input.SetMousePosition(EditorScene.Over(-2, 1));
		Frame.Tick();
		Input.SetMouseButton(0, false);
		Frame.Tick();
		EditorScene.Near(new Vector3(-2, 0, 1), a.transform.position, 0.02f);
	}

	[Fact]
	public void J50_ShiftClickTogglesGroupMembersAndRAddsRelatedAssets()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		GameObject b = S.Asset("Valve", 8, new Vector3(4, 0, 0));
		GameObject c = S.Asset("Tank", 9, new Vector3(-4, 0, 0));
		GameObject roof = EditorScene.Obj("Roof");
		roof.transform.position = new Vector3(4, 2, 0);
		roof.AddComponent<BoxCollider>().size = new Vector3(4, 0.2f, 2);
		RelatedTo.DefineRelationship("Int_Connected", a, c);
		S.Edit(a);

		Input.SetKey(KeyCode.LeftShift, true);
		EditorScene.Click(EditorScene.Over(4, 0)); // through the roof to the valve
		Assert.Same(a.transform, b.transform.parent);
		EditorScene.Hold(KeyCode.Keypad6, 5);      // the group moves 1 to the right
		EditorScene.Near(new Vector3(5, 0, 0), b.transform.position);
		EditorScene.Click(EditorScene.Over(5, 0));
		Assert.Null(b.transform.parent);
		EditorScene.Near(new Vector3(4, 0, 0), b.transform.position);
		Input.SetKey(KeyCode.LeftShift, false);

		EditorScene.Press(KeyCode.R);
		Assert.Equal(new[] { "Int_Connected" }, E.PopupMenu.Items.ToArray());
		E.PopupMenu.transform.Find("Item0").GetComponent<Button>().onClick.Invoke();
		Assert.Same(a.transform, c.transform.parent);
	}

	[Fact]
	public void J51_TypedPositionIsInEnvironmentCoordinates()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Edit(a);
		E.TranslatePanelX.text = "10";
		E.TranslatePanelY.text = "0";
		E.TranslatePanelZ.text = "5";
		E.SyncTranslateText();
		EditorScene.Near(new Vector3(10, 5, 0), a.transform.position);
		E.TranslatePanelX.text = "abc";
		E.SyncTranslateText();
		Assert.Equal("10", E.TranslatePanelX.text);
	}

	[Fact]
	public void J52_KeypadPlusGrowsTheAssetInScaleMode()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Edit(a);
		S.Panel.StartScaling();
		EditorScene.Hold(KeyCode.KeypadPlus, 50);
		EditorScene.Near(new Vector3(1.01f, 1.01f, 1.01f), a.transform.localScale, 1e-4f);
		Assert.Equal(1.01f, float.Parse(E.ScalePanelX.text), 4);
	}

	[Fact]
	public void J53_ScaleLockEqualisesKeepingSignsAndShiftResets()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		a.transform.localScale = new Vector3(2, -3, 4);
		S.Edit(a);
		E.ToggleScaleLock();
		Assert.Equal(new Vector3(2, -2, 2), a.transform.localScale);
		Input.SetKey(KeyCode.LeftShift, true);
		E.ToggleScaleLock();
		Assert.Equal(Vector3.one, a.transform.localScale);
	}

	[Fact]
	public void J54_CtrlKeypadTurns45DegreesPerPress()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Edit(a);
		S.Panel.StartRotating();
		Input.SetKey(KeyCode.LeftControl, true);
		EditorScene.Press(KeyCode.Keypad4);
		Assert.Equal(315f, a.transform.rotation.eulerAngles.y, 2);
		EditorScene.Press(KeyCode.Keypad4);
		Assert.Equal(270f, a.transform.rotation.eulerAngles.y, 2);
		Assert.Equal(270f, float.Parse(E.RotatePanelY.text), 2);
	}

	[Fact]
	public void J55_LLocksThePlaneAndTheWheelZoomsTheOrthographicView()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Edit(a);
		EditorScene.Press(KeyCode.L);
		Assert.True(S.Cam.orthographic && E.AssetAdjuster.GetComponent<ConnectorGrid>().LockPlaneToCamera);
		Input.SetAxis("Mouse ScrollWheel", 1);
		Frame.Tick();
		Input.SetAxis("Mouse ScrollWheel", 0);
		Assert.Equal(6f, S.Cam.orthographicSize);
		EditorScene.Press(KeyCode.L);
		Assert.False(S.Cam.orthographic);
	}

	[Fact]
	public void J56_J57_EnterSavesTheLocationAndStopEditingReverts()
	{
		EnvironmentConstraints.OffsetX = 100;
		EnvironmentConstraints.OffsetY = 200;
		OptimisedEnvBuild.InvertY = true;
		GameObject a = S.Asset("Pump", 7, new Vector3(3, 4, 5));
		a.transform.localScale = new Vector3(2, 2, 2);
		S.Edit(a);
		EditorScene.Press(KeyCode.KeypadEnter);
		Assert.Equal("id=7\nposition=103,195,4\nrotation=0,0,0\nscale=2,2,2\noffsets=\n", S.Server.Read("locations/7"));

		EditorScene.Hold(KeyCode.Keypad6, 50);
		EditorScene.Near(new Vector3(4, 4, 5), a.transform.position);
		S.Panel.StopEditing();
		EditorScene.Near(new Vector3(3, 4, 5), a.transform.position);
		Assert.False(S.EditInterface.activeSelf);
	}

	[Fact]
	public void J58_CopyModeTakesThePlacementAndCopiesBehaviours()
	{
		GameObject a = S.Asset("Valve", 7, Vector3.zero);
		GameObject src = S.Asset("Pump", 1, new Vector3(10, 0.3f, 0.2f));
		src.transform.rotation = Quaternion.Euler(0, 90, 0);
		src.transform.localScale = new Vector3(3, 3, 3);
		S.Edit(a);
		S.Panel.StartCopying();
		S.UI.Select(src, "Values", false);
		Frame.Tick();
		Frame.Tick();
		Assert.Same(a, S.UI.GetSelection());
		EditorScene.Near(new Vector3(0, 0.3f, 0.2f), a.transform.position); // within 2.5% of the camera distance
		Assert.Equal(90f, a.transform.rotation.eulerAngles.y, 2);
		Assert.Equal(new Vector3(3, 3, 3), a.transform.localScale);
		Assert.Contains("<behaviours", S.Server.Read("models/7.saved.xml"));
		Assert.Contains("Copying Complete!", Debug.Logged);
	}

	[Fact]
	public void J61_J62_AnimatingAndAppearanceHandOverTheAssetAndServer()
	{
		GameObject a = S.Asset("Pump", 7, Vector3.zero);
		S.Srv.Username = "ed";
		S.Srv.Password = "pw";
		S.UI.Select(a, "Values", false);
		S.Panel.StartAnimating();
		InterScene I = InterScene.Get();
		Assert.Equal((7, 3, S.Srv.WebServerURL, "ed", "pw"), (I.FocusAsset, I.AssetNumber, I.ServerURL, I.Username, I.Password));
		Assert.Equal("ModelTweak", Application.LoadedLevels[Application.LoadedLevels.Count - 1]);
		S.Panel.StartChangeAppearance();
		Assert.Equal("ModelAppearance", Application.LoadedLevels[Application.LoadedLevels.Count - 1]);
	}

	[Fact]
	public void J63_TooltipShowsAndAHideInTheSameFrameIsIgnored()
	{
		S.Panel.Tooltip("Move the asset");
		S.Panel.Tooltip("");
		Assert.True(S.Tooltip.activeSelf);
		Assert.Equal("Move the asset", S.Tooltip.GetComponentInChildren<Text>().text);
		Frame.Tick();
		S.Panel.Tooltip("");
		Assert.False(S.Tooltip.activeSelf);
	}

	[Fact]
	public void J64_EditModeSwapsCamerasAndEscapeEndsIt()
	{
		GameObject target = S.Asset("Pump", 7, new Vector3(10, 0, 0));
		GameObject bas = EditorScene.Obj("EditBase");
		Camera editCam = EditorScene.Obj("EditCam", bas).AddComponent<Camera>();
		bas.AddComponent<ObjectSelectionUI>();
		bas.SetActive(false);
		EditMode em = EditorScene.Obj("EditMode").AddComponent<EditMode>();
		em.EditModeBase = bas;
		em.Begin(target);
		Assert.False(S.Cam.gameObject.activeSelf);
		Assert.True(bas.activeSelf);
		EditorScene.Near(new Vector3(1, 0, 0), editCam.transform.forward);
		EditorScene.Press(KeyCode.Escape);
		Assert.False(bas.activeSelf);
		Assert.True(S.Cam.gameObject.activeSelf);
	}

	[Fact]
	public void J71_DraggingTheForwardArrow100PixelsMovesThePoint10Forward()
	{
		EditorScene.Obj("ForwardArrow").AddComponent<BoxCollider>();
		GameObject def = EditorScene.Obj("Default");
		def.transform.position = new Vector3(1, 2, 3);
		def.transform.rotation = Quaternion.Euler(0, 90, 0);
		LineNodeEditor lne = EditorScene.Obj("LineNode").AddComponent<LineNodeEditor>();
		lne.DefaultPoint = def;
		lne.EditorPoint = EditorScene.Obj("EditorPoint");
		Vector3 at = EditorScene.Over(0, 0);
		Input.SetMousePosition(at);
		Input.SetMouseButton(0, true);
		Frame.Tick();
		Input.SetMousePosition(at + new Vector3(60, 80, 0));
		Frame.Tick();
		EditorScene.Near(new Vector3(11, 2, 3), lne.EditorPoint.transform.position);
	}

	[Fact]
	public void J72_TagObjectSwapsTheBoxForAMeshColliderAndEscapeSwapsBack()
	{
		GameObject g = S.Asset("Pump", 7, Vector3.zero);
		ARTagger tagger = EditorScene.Obj("Tagger").AddComponent<ARTagger>();
		tagger.TagObject(g);
		Frame.Tick();
		Assert.Null(g.GetComponent<BoxCollider>());
		Assert.Same(EditorScene.Cube, g.GetComponent<MeshCollider>().sharedMesh);
		EditorScene.Press(KeyCode.Escape);
		Assert.Null(g.GetComponent<MeshCollider>());
		Assert.Equal(Vector3.one, g.GetComponent<BoxCollider>().size);
	}
}
