using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Issue 4: the script queue and its steps, the selection, highlighting, and the shares on them.
public class ScriptTests
{
    GameObject Core, Rig, Panel;
    VEMouseUI Mouse;

    // A scene as the host builds it: the DataCore with its services, the main camera on an orbit rig
    // carrying the mouse UI and its (closed) asset window.
    public ScriptTests()
    {
        Frame.Reset();
        VEMouseUI.DisableSelection = false;
        Core = new GameObject("DataCore");
        Core.AddComponent<DataCore>();
        Core.AddComponent<InteractionSystem>();
        Core.AddComponent<ScriptQueue>();
        Rig = new GameObject("Rig");
        Rig.AddComponent<OrbitalCamera>();
        GameObject Cam = new GameObject("Main Camera");
        Cam.tag = "MainCamera";
        Cam.AddComponent<Camera>();
        Cam.transform.SetParent(Rig.transform);
        Cam.transform.localPosition = new Vector3(0, 0, -10);
        Panel = new GameObject("InfoPanel");
        Panel.SetActive(false);
        Mouse = Cam.AddComponent<VEMouseUI>();
        Mouse.InfoPanel = Panel;
    }

    static GameObject Asset(string name, Vector3 at, int id = 0)
    {
        GameObject G = new GameObject(name);
        G.transform.position = at;
        G.AddComponent<MeshRenderer>();
        G.AddComponent<BoxCollider>();
        if (id != 0)
            G.AddComponent<Identity>().ARDIID = id;
        return G;
    }

    static T Share<T>() where T : Component
    {
        return new GameObject("Share").AddComponent<T>();
    }

    [Fact]
    public void J25_CreateCube_AddsTheNamedCubeAndSelectsIt()
    {
        Assert.Equal("TestCube123", Share<ShareCreateCube>().GetPayload());
        Share<ShareCreateCube>().HandleShare("Crate7  ");
        Frame.Tick();

        GameObject Cube = VEAssetHierarchy.Find("Crate7", null);
        Assert.NotNull(Cube);
        Assert.Equal(new Vector3(0, 10, 0), Cube.transform.position);
        Assert.NotNull(Cube.GetComponent<MeshFilter>().sharedMesh);
        Assert.NotNull(Cube.GetComponent<MeshRenderer>());
        Assert.NotNull(Cube.GetComponent<BoxCollider>());
        Assert.Same(Cube, Mouse.GetSelection());
    }

    [Fact]
    public void J32_SelectAsset_SendsIdOrName_AndTheReceiverSelectsIt()
    {
        ShareSelectAsset S = Share<ShareSelectAsset>();
        GameObject Pump = Asset("Pump", Vector3.zero, 42);
        GameObject Valve = Asset("Valve", Vector3.one);
        Assert.Equal("SelectAsset^", S.GetPayload());
        Mouse.Select(Valve, "Values", false);
        Assert.Equal("SelectAsset^Valve", S.GetPayload());
        Mouse.Select(Pump, "Values", false);
        string Payload = S.GetPayload();
        Assert.Equal("SelectAsset^#42", Payload);

        Mouse.Select(null, "", false);
        S.HandleShare(Payload.Substring("SelectAsset^".Length));
        Frame.Tick();
        Assert.Same(Pump, Mouse.GetSelection());
        Assert.Same(Panel, VEMouseUI.GetSelectedUI());

        Mouse.Select(null, "", false);
        S.HandleShare("Nobody");
        Frame.Tick();
        Assert.Null(Mouse.GetSelection());
        Assert.Contains(Debug.Logged, m => m.Contains("Nobody"));
    }

    [Fact]
    public void J36_ShowAsset_MovesTheOrbitToTheAssetAndSelectsIt()
    {
        ShareShowAsset S = Share<ShareShowAsset>();
        // The sender's code uses the selection before its null check
        Assert.Throws<NullReferenceException>(() => S.GetPayload());

        GameObject Tank = Asset("Tank", new Vector3(5, 0, 3), 9);
        Mouse.Select(Tank, "Values", false);
        string Payload = S.GetPayload();
        Assert.Equal("SHOWASSET^#9", Payload);

        Mouse.Select(null, "", false);
        S.HandleShare(Payload.Substring("SHOWASSET^".Length));
        Frame.Tick();
        Assert.Equal(new Vector3(5, 0, 3), Rig.transform.position);
        Assert.Same(Tank, Mouse.GetSelection());
    }

    [Fact]
    public void J44_VisionMode_ArrivesIntact_EvenWhenItNeedsEscaping()
    {
        ShareVisionMode S = Share<ShareVisionMode>();
        S.HandleShare(S.GetPayload());
        S.HandleShare("Thermal");
        Frame.Tick();
        Assert.Equal("Thermal", scriptvisionmode.Mode);

        S.HandleShare("a\"b<c");
        Frame.Tick();
        Assert.Equal("a\"b<c", scriptvisionmode.Mode);
    }

    [Fact]
    public void J45_WaitForClick_ShowsTheTrimmedCaption_AndHoldsTheQueueUntilClicked()
    {
        ShareWaitForClick S = Share<ShareWaitForClick>();
        S.HandleShare(S.GetPayload() + "  \t");
        Share<ShareCreateCube>().HandleShare("After");
        Frame.Tick();
        Frame.Tick();

        Text Caption = Assert.Single(UnityEngine.Object.FindObjectsOfType<Text>());
        Assert.Equal("Click Next to proceed", Caption.text);
        Assert.Null(VEAssetHierarchy.Find("After", null));

        Caption.GetComponent<Button>().onClick.Invoke();
        Frame.Tick();
        Assert.NotNull(VEAssetHierarchy.Find("After", null));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Text>());
    }

    [Fact]
    public void J23_CloseSelected_ClosesTheOpenWindow()
    {
        ShareCloseSelected S = Share<ShareCloseSelected>();
        Mouse.Select(Asset("Pump", Vector3.zero), "Values", true);
        Assert.True(Panel.activeSelf);

        S.HandleShare(S.GetPayload());
        Frame.Tick();
        Assert.False(Panel.activeSelf);
        Assert.Null(VEMouseUI.GetSelectedUI());
    }

    [Fact]
    public void J30_RunScript_TheSendersPendingStepsRunOnTheReceiver()
    {
        // Sender: a caption waits for its click, a cube is queued behind it
        ScriptQueue.AssembleScript("waitforclick", new[] { "Caption" }, new[] { "Step <1>" });
        ScriptQueue.AssembleScript("addshape", new[] { "Shape", "Name", "Position" }, new[] { "Cube", "Box", "1,2,3" });
        Frame.Tick();
        string Payload = Share<ShareRunScript>().GetPayload();

        // Receiver: a fresh scene (the reset also empties the sender's queue)
        new ScriptTests();
        Share<ShareRunScript>().HandleShare(Payload);
        Frame.Tick();
        Text Caption = Assert.Single(UnityEngine.Object.FindObjectsOfType<Text>());
        Assert.Equal("Step <1>", Caption.text);
        Caption.GetComponent<Button>().onClick.Invoke();
        Frame.Tick();
        Assert.Equal(new Vector3(1, 2, 3), VEAssetHierarchy.Find("Box", null).transform.position);
    }

    [Fact]
    public void EditorModeHighlight_TintsTheAssetGreen_AndUnhighlightRestoresIt()
    {
        GameObject Pump = Asset("Pump", Vector3.zero, 17);
        Material M = new Material();
        M.SetColor("_Color", Color.blue);
        Pump.GetComponent<MeshRenderer>().material = M;

        ScriptSystem2.Run(DataCore.GetCore(), "<script><highlight Target=\"#17\" Color=\"0,255,0\" /></script>", string.Empty);
        Assert.Equal(Color.green, M.GetColor("_Color"));
        ScriptSystem2.Run(DataCore.GetCore(), "<script><highlight Target=\"#17\" /></script>", string.Empty);
        ScriptSystem2.Run(DataCore.GetCore(), "<script><unhighlight Target=\"#17\" /></script>", string.Empty);
        Assert.Equal(Color.blue, M.GetColor("_Color"));
    }

    [Fact]
    public void Target_IsAnIdOrAName_PreferringThePrimaryAsset()
    {
        // A secondary representation hands over to its Redirect; the primary one wins
        GameObject Base = Asset("Base", Vector3.zero);
        GameObject Copy = Asset("PumpPart", Vector3.zero, 5);
        Copy.GetComponent<Identity>().Secondary = true;
        Assert.Same(Copy, VEAssetHierarchy.Find("#5", null));
        Copy.GetComponent<Identity>().Redirect = Base;
        Assert.Same(Base, VEAssetHierarchy.Find("#5", null));
        GameObject Pump = Asset("Pump", Vector3.zero, 5);
        Assert.Same(Pump, VEAssetHierarchy.Find("#5", null));

        // An Identity's asset name comes before an object's name
        GameObject Named = Asset("Obj1", Vector3.zero, 6);
        Named.GetComponent<Identity>().Name = "Pump";
        Assert.Same(Named, VEAssetHierarchy.Find("Pump", null));
        Assert.Same(Pump, VEAssetHierarchy.Find("Pump", Pump));

        Assert.Null(VEAssetHierarchy.Find("#6x", null));
        Assert.Null(VEAssetHierarchy.Find("#8", null));
        Assert.Null(VEAssetHierarchy.Find("Nobody", null));
        Assert.Null(VEAssetHierarchy.Find(string.Empty, null));
    }

    [Fact]
    public void Click_SelectsTheAssetUnderTheMouse_UnlessControlsAreHidden()
    {
        GameObject Pump = Asset("Pump", Vector3.zero, 3);
        Click(new Vector3(960, 540, 0));
        Assert.Same(Pump, Mouse.GetSelection());
        Assert.True(Panel.activeSelf);

        Mouse.HideControls();
        Click(new Vector3(10, 10, 0));
        Assert.Same(Pump, Mouse.GetSelection());

        // Clicking nothing ends the selection and closes the window
        Mouse.ShowControls();
        Click(new Vector3(10, 10, 0));
        Assert.Null(Mouse.GetSelection());
        Assert.Null(VEMouseUI.GetSelectedUI());
    }

    static void Click(Vector3 at)
    {
        Input.SetMousePosition(at);
        Input.SetMouseButton(0, true);
        Frame.Tick();
        Input.SetMouseButton(0, false);
        Frame.Tick();
    }

    public class Listener : MonoBehaviour, ISharedPropertyUser
    {
        public int Calls;
        public void PropertyUpdated() { Calls++; }
    }

    [Fact]
    public void SetValue_ReachesTheUsersThatDependOnIt_ThroughDependentVariables()
    {
        SharedVariable Flow = Core.AddComponent<SharedVariable>();
        Flow.Name = "Pump.Flow";
        GameObject Model = new GameObject("Model");
        GameObject Part = new GameObject("Part");
        Part.transform.SetParent(Model.transform);
        DependentVariable Speed = Model.AddComponent<DependentVariable>();
        Speed.Name = "Speed";
        Speed.Parent = "DataCore.Pump.Flow";
        Listener L = Part.AddComponent<Listener>();
        Core.GetComponent<InteractionSystem>().UpdateList();

        // The nearest parent's variable of that name; none yet for another name
        Assert.Same(Speed, InteractionSystem.Depend(Part, L, "Speed"));
        Assert.Null(InteractionSystem.Depend(Part, L, "Missing"));
        Frame.Tick();
        int Before = L.Calls;

        Flow.Set("42", true);
        Assert.Equal("42", Speed.Value);
        Assert.Equal(Before + 1, L.Calls);
        Assert.Same(Flow, InteractionSystem.GetProp("Pump.Flow"));
        Assert.Same(Flow, InteractionSystem.GetProp("DataCore.Pump.Flow"));
    }

    [Fact]
    public void ARDIServer_LoadsTheCatalogues_AndCallAPIHandsOnTheReply()
    {
        WebApiServer Web = new WebApiServer(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "h6web" + Guid.NewGuid().ToString("N")));
        int Port = Web.Start(0);
        try
        {
            ARDIServer Srv = Core.AddComponent<ARDIServer>();
            Srv.WebServerURL = "127.0.0.1:" + Port;
            Frame.Tick();
            Frame.Tick();
            Assert.Contains(Srv.ARDIProperties, P => P.ID == 11 && P.Name == "Flow" && P.Type == "MEASUREMENT");
            ARDIServer.Rel R = Srv.ARDIRelationships.Find(X => X.Name == "Int_Connected");
            Assert.Equal("physical", R.Style);
            Assert.Equal(new Color(0x30 / 255f, 0x80 / 255f, 1f), R.Colour);

            string Reply = null;
            Srv.CallAPI("relations", T => Reply = T);
            Frame.Tick();
            Assert.StartsWith("<relations", Reply);
        }
        finally
        {
            Web.Stop();
        }
    }
}
