using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Nodes;

// Builds what a scene holds for the options page and the tutorial, with the fields wired as the scene would
public static class OptionsScene
{
    // The options panel, its controls, the camera rig it sets up and a LOD controller; the DataCore keeps the services it reads
    public static OptionsPage Build()
    {
        GameObject Core = DataCore.GetCore();
        EditorScene.Need<SceneReloader>(Core);
        EditorScene.Need<DynamicServerSource>(Core);
        if (EventSystem.current == null)
            new GameObject("EventSystem").AddComponent<EventSystem>();

        if (Camera.main == null)
        {
            // the page finds the rig as the main camera's parent
            GameObject Rig = new GameObject("Camera Rig");
            Rig.AddComponent<OrbitalCamera>();
            GameObject Cam = Node("Main Camera", Rig);
            Cam.tag = "MainCamera";
            Cam.AddComponent<Camera>();
        }

        OptionsPage P = new GameObject("Options").AddComponent<OptionsPage>();
        P.Cam = Camera.main.transform.parent.GetComponent<OrbitalCamera>();
        P.LODTweaking = new GameObject("LOD").AddComponent<AdvancedLOD>();
        P.ResolutionList = Node<Dropdown>("Resolution", P.gameObject);
        P.ReloadList = Node<Dropdown>("Reload", P.gameObject);
        P.ReloadList.AddOptions(new List<string> { "Never", "Hourly", "Daily" });
        P.Fullscreen = Node<Toggle>("Fullscreen", P.gameObject);
        P.HWCursor = Node<Toggle>("HWCursor", P.gameObject);
        P.InvertY = Node<Toggle>("InvertY", P.gameObject);
        P.NeverDisableAnim = Node<Toggle>("NeverDisable", P.gameObject);
        P.TouchOption = Node<Toggle>("TouchOption", P.gameObject);
        P.DetailSlide = Node<Slider>("Detail", P.gameObject);
        P.DetailSlide.minValue = 1;
        P.TouchPad = new GameObject("TouchPad");

        // the controls' change events call the page's handlers
        P.ResolutionList.onValueChanged.AddListener(P.ChangeResolution);
        P.ReloadList.onValueChanged.AddListener(i => P.SetReloadInterval());
        P.DetailSlide.onValueChanged.AddListener(P.ChangeDistance);
        P.Fullscreen.onValueChanged.AddListener(P.ChangeMode);
        P.HWCursor.onValueChanged.AddListener(P.ChangeHWCursor);
        P.NeverDisableAnim.onValueChanged.AddListener(P.NeverDisable);
        P.TouchOption.onValueChanged.AddListener(b => P.ToggleTouchControls());
        P.InvertY.onValueChanged.AddListener(P.ChangeYAxis);
        return P;
    }

    // The tutorial: its start button, the scenario (enabled by the button), a key press step of checks,
    // a valve to look at from the eye (turned away at first), a wheel to turn past 30 degrees and a monitored panel
    public static BeginTutorial BuildTutorial()
    {
        Scenario S = new GameObject("Tutorial").AddComponent<Scenario>();
        S.enabled = false;
        BeginTutorial B = Node<BeginTutorial>("Start Button");
        B.Tut = S;
        Label("Text", B.gameObject, "Start");
        B.gameObject.AddComponent<Button>().onClick.AddListener(B.Begin);

        GameObject Step = Node("Checks", S.gameObject);
        Check(Step, KeyCode.L, KeyPressCheck.KeyPressType.OnPress, "Pressed");
        Check(Step, KeyCode.R, KeyPressCheck.KeyPressType.OnRelease, "Released");
        Check(Step, KeyCode.KeypadEnter, KeyPressCheck.KeyPressType.Hold, "Held");

        // the look check counts hits on the valve's layer
        GameObject Valve = Node("Valve", S.gameObject);
        Valve.layer = 8;
        Valve.transform.position = new Vector3(0, 0, 5);
        Valve.AddComponent<MeshFilter>().sharedMesh = MechanismScene.Cube();
        CheckRaycast Look = Valve.AddComponent<CheckRaycast>();
        Look.ActionComplete = "LookAtValve";
        Look.Origin = Node("Eye", S.gameObject);
        Look.Origin.transform.rotation = Quaternion.Euler(0, 180, 0);

        RotateCheck R = Node<RotateCheck>("Wheel", S.gameObject);
        R.RotateObject = R.gameObject;
        R.MaxRotate = 30;
        R.BeginRotation = Quaternion.identity;
        R.ActionComplete = "Turned";
        Node<EnableMonitor>("Panel", S.gameObject);
        return B;
    }

    static void Check(GameObject step, KeyCode key, KeyPressCheck.KeyPressType type, string action)
    {
        KeyPressCheck K = step.AddComponent<KeyPressCheck>();
        K.WaitForKey = new List<KeyCode> { key };
        K.CheckType = type;
        K.ActionComplete = action;
    }
}
