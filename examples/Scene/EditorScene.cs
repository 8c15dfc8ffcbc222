using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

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
            GameObject NewCam = Obj("Main Camera", NewRig);
            NewCam.transform.localPosition = new Vector3(0, 0, -20);
            NewCam.tag = "MainCamera";
            NewCam.AddComponent<Camera>();
        }
        GameObject Cam = Camera.main.gameObject;
        Transform Rig = Cam.transform.parent != null ? Cam.transform.parent : Cam.transform;
        OrbitalCamera Orbit = Need<OrbitalCamera>(Rig.gameObject);
        Orbit.PerspUI = Need<PerspectiveUI>(Orbit.gameObject);
        VEMouseUI UI = Need<VEMouseUI>(Cam);
        if (Cam.GetComponent<AssetPlacementUI>() == null)
            Cam.AddComponent<AssetPlacementUI>().enabled = false;

        // The editor object is wired while inactive: its Start and OnEnable read the fields
        GameObject Ed = new GameObject("Editor");
        Ed.SetActive(false);
        EditorMode E = Ed.AddComponent<EditorMode>();
        ConnectionEditor Conn = Ed.AddComponent<ConnectionEditor>();
        Conn.enabled = false;
        EditPanel Panel = Ed.AddComponent<EditPanel>();
        E.Builder = Panel.Builder = Obj("Optimiser").AddComponent<OptimisedEnvBuild>();
        Panel.EditController = E;
        Panel.TTControl = Obj("Tooltip");
        Obj("Text", Panel.TTControl).AddComponent<Text>();

        E.EditInterface = Obj("EditInterface");
        E.EditInterface.SetActive(false);
        E.UserInterface = UI;
        E.OrbitalCam = Orbit;
        E.MoveButton = Btn(); E.ScaleButton = Btn(); E.RotButton = Btn(); E.LinkButton = Btn(); E.CopyButton = Btn(); E.RelocButton = Btn();
        // The gizmo's drag plane sits on its own layer (9); assets are on Default or the builder's layer 8
        E.AssetAdjuster = Obj("Gizmo");
        GameObject Plane = Obj("Plane", E.AssetAdjuster);
        Plane.layer = 9;
        Plane.AddComponent<BoxCollider>().size = new Vector3(100, 0.01f, 100);
        E.AssetAdjuster.AddComponent<ConnectorGrid>().Panel = Plane;
        E.AssetAdjuster.SetActive(false);
        E.ObjectLayer = 1 | 1 << 8;
        E.PanelLayer = 1 << 9;
        E.EditorPanelScale = Obj("ScalePanel"); E.EditorPanelTranslate = Obj("TranslatePanel"); E.EditorPanelRotate = Obj("RotatePanel");
        E.TranslatePanelX = Field(); E.TranslatePanelY = Field(); E.TranslatePanelZ = Field();
        E.ScalePanelX = Field(); E.ScalePanelY = Field(); E.ScalePanelZ = Field();
        E.RotatePanelX = Field(); E.RotatePanelY = Field(); E.RotatePanelZ = Field();
        E.ControlDisplay = Obj("Controls");
        E.ControlDisplay.AddComponent<Instructionator>();
        E.Line = Obj("Line").AddComponent<LineRenderer>();
        E.Line2 = Obj("Line2").AddComponent<LineRenderer>();
        E.Line.material = E.Line2.material = new Material();
        E.SnapIndicator = Obj("Snap");
        E.SnapIndicator.AddComponent<MeshFilter>();
        E.SnapIndicator.AddComponent<MeshRenderer>();
        E.SnapIndicator.SetActive(false);
        GameObject Popup = Obj("Popup");
        Popup.AddComponent<RectTransform>();
        Obj("Title", Popup).AddComponent<Text>();
        E.PopupMenu = Popup.AddComponent<PopupListMenu>();
        Popup.SetActive(false);
        E.HighlightMat = new Material();
        E.IndicatorMat = new Material();

        // Connection editor: the relationship list with its template row
        Conn.OtherUIs = Obj("OtherUIs");
        Conn.ConnectionUI = Obj("ConnectionUI");
        Conn.UIHelpText = Obj("Help", Conn.ConnectionUI).AddComponent<Text>();
        GameObject List = Obj("List", Conn.ConnectionUI);
        List.AddComponent<RectTransform>();
        GameObject Row = Obj("Row", List);
        Row.AddComponent<RectTransform>();
        foreach (string N in new[] { "AssetName", "RelatedBy" })
        {
            GameObject L = Obj(N, Row);
            L.AddComponent<Text>();
            L.AddComponent<Button>();
        }
        Obj("LeftColour", Row).AddComponent<Image>();
        Row.SetActive(false);
        Conn.UIRelationshipButton = Row;
        Conn.ConnectionUI.SetActive(false);
        Conn.PathEditor = Obj("PathEditor").AddComponent<PathEditorControl>();
        Conn.FinalLineMaterial = new Material();
        Conn.ConnectionPointPrefab = Obj("PointTemplate");
        Conn.ConnectionPointPrefab.SetActive(false);
        Conn.LayerID = 27;
        Conn.EditorMask = 1 << 27;

        // Edit mode's base (off until Begin) holds the edit camera first and the object picker
        GameObject Base = Obj("EditBase", Ed);
        Obj("EditCam", Base).AddComponent<Camera>();
        Base.AddComponent<ObjectSelectionUI>();
        Base.SetActive(false);
        Obj("EditMode", Ed).AddComponent<EditMode>().EditModeBase = Base;
        Obj("Tagger", Ed).AddComponent<ARTagger>();
        // The line node editor (off until a node is edited); its point carries the forward arrow
        GameObject Node = Obj("LineNode", Ed);
        Node.SetActive(false);
        LineNodeEditor Line = Node.AddComponent<LineNodeEditor>();
        Line.DefaultPoint = Obj("DefaultPoint", Node);
        Line.EditorPoint = Obj("EditorPoint", Node);
        Obj("ForwardArrow", Line.EditorPoint).AddComponent<BoxCollider>();

        Ed.SetActive(true);
        return E;
    }

    // The component on g, added if g has none
    public static T Need<T>(GameObject g) where T : Component
    {
        T C = g.GetComponent<T>();
        return C != null ? C : g.AddComponent<T>();
    }

    static GameObject Obj(string name, GameObject parent = null)
    {
        GameObject G = new GameObject(name);
        if (parent != null)
            G.transform.SetParent(parent.transform, false);
        return G;
    }

    static GameObject Btn() { GameObject G = Obj("Button"); G.AddComponent<Button>(); return G; }
    static InputField Field() { return Obj("Field").AddComponent<InputField>(); }
}
