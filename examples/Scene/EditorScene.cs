using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Nodes;

// Builds what a scene holds for the asset editor and its connection editor, with the fields wired as
// the scene would: the DataCore's ARDIServer on the web API (web = "host:port"), the main camera 20 from
// its orbit rig's pivot on the ground, looking down, the editor object and its UI. What an earlier scene
// built (the environment's DataCore and services, a camera rig) is reused.
public static class EditorScene
{
    public static EditorMode Build(string web)
    {
        GameObject Core = DataCore.GetCore();
        ARDIServer Srv = Need<ARDIServer>(Core);
        Srv.WebServerURL = web;
        Srv.IsEditor = true;
        Need<EnvironmentConstraints>(Core);
        Need<FaderSystem>(Core);
        if (EventSystem.current == null)
            new GameObject("EventSystem").AddComponent<EventSystem>();

        if (Camera.main == null)
        {
            GameObject NewRig = new GameObject("Camera Rig");
            NewRig.transform.rotation = Quaternion.Euler(90, 0, 0);
            GameObject NewCam = Node("Main Camera", NewRig);
            NewCam.transform.localPosition = new Vector3(0, 0, -20);
            NewCam.tag = "MainCamera";
            NewCam.AddComponent<Camera>();
        }
        GameObject Cam = Camera.main.gameObject;
        Transform Rig = Cam.transform.parent != null ? Cam.transform.parent : Cam.transform;
        OrbitalCamera Orbit = Need<OrbitalCamera>(Rig.gameObject);
        Orbit.PerspUI = Need<PerspectiveUI>(Orbit.gameObject);
        VEMouseUI UI = Need<VEMouseUI>(Cam);
        AssetPlacementUI Placer = Need<AssetPlacementUI>(Cam);
        Placer.enabled = false;

        // The editor object is wired while inactive: its Start and OnEnable read the fields
        GameObject Ed = new GameObject("Editor");
        Ed.SetActive(false);
        EditorMode E = Ed.AddComponent<EditorMode>();
        ConnectionEditor Conn = Ed.AddComponent<ConnectionEditor>();
        Conn.enabled = false;
        EditPanel Panel = Ed.AddComponent<EditPanel>();
        E.Builder = Panel.Builder = Node("Optimiser").AddComponent<OptimisedEnvBuild>();
        Panel.EditController = E;
        Panel.TTControl = Node("Tooltip", null, false);
        Node("Text", Panel.TTControl).AddComponent<Text>();

        // The edit menu (shown in edit mode): the tools, each with its tooltip, and the menu's buttons
        GameObject Menu = E.EditInterface = Node("EditInterface", null, false);
        Menu.AddComponent<RectTransform>();
        E.UserInterface = UI;
        Placer.Editor = E;
        E.OrbitalCam = Orbit;
        E.MoveButton = Tool(Panel, "Move", Panel.StartMoving, "Move the asset");
        E.RotButton = Tool(Panel, "Rotate", Panel.StartRotating, "Rotate the asset");
        E.ScaleButton = Tool(Panel, "Scale", Panel.StartScaling, "Scale the asset");
        E.LinkButton = Tool(Panel, "Link", Panel.StartLinking, "Connect the asset to another");
        E.CopyButton = Tool(Panel, "Copy", Panel.StartCopying, "Copy another asset's placement");
        E.RelocButton = Tool(Panel, "Relocate", Panel.StartRelocating, "Place the asset with a click");
        Button("Save", Menu, "Save", Panel.SaveEditing);
        Button("Stop", Menu, "Stop", Panel.StopEditing);
        Button("Animate", Menu, "Animate", Panel.StartAnimating);
        Button("Appearance", Menu, "Appearance", Panel.StartChangeAppearance);
        Button("SelectRelated", Menu, "Select Related", E.SelectRelated);
        Button("Confirm", Menu, "Confirm", E.ConfirmChanges);
        // The Edit toggle stands outside the edit menu: it opens and closes edit mode for the selection
        Button("Edit", null, "Edit", E.SwitchToEditMode);
        // The gizmo's drag plane sits on Ignore Raycast (2), so clicks select through it; assets are on Default or the builder's layer 8
        E.AssetAdjuster = Node("Gizmo");
        GameObject Plane = Node("Plane", E.AssetAdjuster);
        Plane.layer = 2;
        Plane.AddComponent<BoxCollider>().size = new Vector3(100, 0.01f, 100);
        E.AssetAdjuster.AddComponent<ConnectorGrid>().Panel = Plane;
        E.AssetAdjuster.SetActive(false);
        E.ObjectLayer = 1 | 1 << 8;
        E.PanelLayer = 1 << 2;
        // The value panels: a field's end of edit applies the typed value
        E.EditorPanelScale = Node("ScalePanel", Menu); E.EditorPanelTranslate = Node("TranslatePanel", Menu); E.EditorPanelRotate = Node("RotatePanel", Menu);
        E.TranslatePanelX = Field(E.EditorPanelTranslate, "X", E.SyncTranslateText);
        E.TranslatePanelY = Field(E.EditorPanelTranslate, "Y", E.SyncTranslateText);
        E.TranslatePanelZ = Field(E.EditorPanelTranslate, "Z", E.SyncTranslateText);
        E.ScalePanelX = Field(E.EditorPanelScale, "X", () => E.SyncScaleText(0));
        E.ScalePanelY = Field(E.EditorPanelScale, "Y", () => E.SyncScaleText(1));
        E.ScalePanelZ = Field(E.EditorPanelScale, "Z", () => E.SyncScaleText(2));
        E.ScalePanelLock = Button("Lock", E.EditorPanelScale, "Lock", E.ToggleScaleLock).gameObject.AddComponent<Image>();
        E.RotatePanelX = Field(E.EditorPanelRotate, "X", E.SyncRotateText);
        E.RotatePanelY = Field(E.EditorPanelRotate, "Y", E.SyncRotateText);
        E.RotatePanelZ = Field(E.EditorPanelRotate, "Z", E.SyncRotateText);
        E.ControlDisplay = Node("Controls");
        E.ControlDisplay.AddComponent<Instructionator>();
        E.Line = Node("Line").AddComponent<LineRenderer>();
        E.Line2 = Node("Line2").AddComponent<LineRenderer>();
        E.Line.material = E.Line2.material = new Material();
        E.SnapIndicator = Node("Snap");
        E.SnapIndicator.AddComponent<MeshFilter>();
        E.SnapIndicator.AddComponent<MeshRenderer>();
        E.SnapIndicator.SetActive(false);
        GameObject Popup = Node("Popup");
        Popup.AddComponent<RectTransform>();
        Node("Title", Popup).AddComponent<Text>();
        E.PopupMenu = Popup.AddComponent<PopupListMenu>();
        Popup.SetActive(false);
        E.HighlightMat = new Material();
        E.IndicatorMat = new Material();

        // Connection editor: the relationship list with its template row
        Conn.OtherUIs = Node("OtherUIs");
        Conn.ConnectionUI = Node("ConnectionUI");
        Conn.UIHelpText = Node("Help", Conn.ConnectionUI).AddComponent<Text>();
        GameObject List = Node("List", Conn.ConnectionUI);
        List.AddComponent<RectTransform>();
        GameObject Row = Node("Row", List);
        foreach (string N in new[] { "AssetName", "RelatedBy" })
        {
            GameObject L = Node(N, Row);
            L.AddComponent<Text>();
            L.AddComponent<Button>();
        }
        Node("LeftColour", Row).AddComponent<Image>();
        Row.SetActive(false);
        Conn.UIRelationshipButton = Row;
        Conn.ConnectionUI.SetActive(false);
        Conn.PathEditor = Node("PathEditor").AddComponent<PathEditorControl>();
        Conn.FinalLineMaterial = new Material();
        Conn.ConnectionPointPrefab = Node("PointTemplate");
        Conn.ConnectionPointPrefab.SetActive(false);
        Conn.LayerID = 27;
        Conn.EditorMask = 1 << 27;

        // Edit mode's base (off until Begin) holds the edit camera first and the object picker
        GameObject Base = Node("EditBase", Ed);
        Node("EditCam", Base).AddComponent<Camera>();
        Base.AddComponent<ObjectSelectionUI>();
        Base.SetActive(false);
        Node("EditMode", Ed).AddComponent<EditMode>().EditModeBase = Base;
        Node("Tagger", Ed).AddComponent<ARTagger>();
        // The line node editor; its point, off to one side of the site, carries the forward arrow
        LineNodeEditor Line = Node<LineNodeEditor>("LineNode", Ed);
        Line.DefaultPoint = Node("DefaultPoint", Line.gameObject);
        Line.DefaultPoint.transform.position = new Vector3(-8, 0, 8);
        Line.EditorPoint = Node("EditorPoint", Line.gameObject);
        Node("ForwardArrow", Line.EditorPoint).AddComponent<BoxCollider>();

        Ed.SetActive(true);
        return E;
    }

    // The component on g, added if g has none
    public static T Need<T>(GameObject g) where T : Component
    {
        T C = g.GetComponent<T>();
        return C != null ? C : g.AddComponent<T>();
    }

    // A tool button on the edit menu; the pointer over it shows its tooltip
    static GameObject Tool(EditPanel panel, string name, UnityAction click, string tip)
    {
        GameObject B = Button(name, panel.EditController.EditInterface, name, click).gameObject;
        Hover(B, () => panel.Tooltip(tip), () => panel.Tooltip(""));
        return B;
    }

    static InputField Field(GameObject panel, string name, UnityAction endEdit)
    {
        InputField F = Node<InputField>(name, panel);
        F.onEndEdit.AddListener(text => endEdit());
        return F;
    }
}
