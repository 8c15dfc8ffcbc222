/*
 * Tests the collaboration shares and the script queue against the host's panels. A sender
 * component's GetPayload encodes the current state, the part after the prefix goes into
 * HandleShare on the receiving side, and a Frame.Tick lets the queued step run before the
 * selection, panels and scene are checked. The constructor resets the frame, builds the panels,
 * and keeps the mouse UI, its info panel and the orbit rig. Asset makes selectable objects, and
 * Share puts a share component on a new object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The script queue and its steps, the selection, highlighting, and the shares on them.
public class ScriptTests
{
    /// <summary>
    /// Rig is the parent of the mouse UI's transform, whose position J36 checks. Panel is the info
    /// panel that selection opens.
    /// </summary>
    GameObject Rig, Panel;
    VEMouseUI Mouse;

    // The collaboration scene's panels as the host builds them (no server: the scripts need none),
    // the camera 10 back from its orbit rig's pivot.
    public ScriptTests()
    {
        Frame.Reset();
        // DisableSelection is static and so outlives the test instance that set it. It is turned
        // off again before each test's panels are built.
        VEMouseUI.DisableSelection = false;
        CollabScene.BuildPanels();
        Mouse = VEMouseUI.Instance;
        Panel = Mouse.InfoPanel;
        Rig = Mouse.transform.parent.gameObject;
        // J30 calls this constructor again to act as the receiver, which rebuilds the panels from
        // scratch.
        Mouse.transform.localPosition = new Vector3(0, 0, -10);
    }

    static GameObject Asset(string name, Vector3 at, int id = 0)
    {
        GameObject G = new GameObject(name);
        G.transform.position = at;
        G.AddComponent<MeshRenderer>();
        G.AddComponent<BoxCollider>();
        // An id of 0 adds no Identity, so selection payloads name the object instead of using "#"
        // and its id.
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
        // The default payload is TestCube123. The trailing spaces of "Crate7  " are dropped from
        // the cube's name, and the cube is placed at (0, 10, 0) and selected.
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
        // With nothing selected the payload ends at the caret. With a selection it carries the
        // object's name, or "#" and its id when the object has one.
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

        // An unknown name selects nothing and writes a log line that mentions it.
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
        GameObject Tank = Asset("Tank", new Vector3(5, 0, 3), 9);
        Mouse.Select(Tank, "Values", false);
        string Payload = S.GetPayload();
        // This share's prefix is upper case, unlike SelectAsset's.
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
        // Both calls are handled before one tick, and Thermal, the later of the two, is the mode
        // that results.
        S.HandleShare(S.GetPayload());
        S.HandleShare("Thermal");
        Frame.Tick();
        Assert.Equal("Thermal", scriptvisionmode.Mode);

        // A quote and an angle bracket come through the share unchanged.
        S.HandleShare("a\"b<c");
        Frame.Tick();
        Assert.Equal("a\"b<c", scriptvisionmode.Mode);
    }

    [Fact]
    public void J45_WaitForClick_ShowsTheTrimmedCaption_AndHoldsTheQueueUntilClicked()
    {
        ShareWaitForClick S = Share<ShareWaitForClick>();
        // Trailing whitespace is trimmed from the caption. The cube queued behind the wait is not
        // created over two ticks, which shows the queue is held.
        S.HandleShare(S.GetPayload() + "  \t");
        Share<ShareCreateCube>().HandleShare("After");
        Frame.Tick();
        Frame.Tick();

        Text Caption = Assert.Single(UnityEngine.Object.FindObjectsOfType<Text>());
        Assert.Equal("Click Next to proceed", Caption.text);
        Assert.Null(VEAssetHierarchy.Find("After", null));

        // The click removes the caption and releases the queue, and the cube appears on the next
        // tick.
        Caption.GetComponent<Button>().onClick.Invoke();
        Frame.Tick();
        Assert.NotNull(VEAssetHierarchy.Find("After", null));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Text>());
    }

    [Fact]
    public void J23_CloseSelected_ClosesTheOpenWindow()
    {
        ShareCloseSelected S = Share<ShareCloseSelected>();
        // true opens the info panel together with the selection.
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
        // The position arrives as a comma-separated string, and the receiver places the Box at (1,
        // 2, 3).
        ScriptQueue.AssembleScript("addshape", new[] { "Shape", "Name", "Position" }, new[] { "Cube", "Box", "1,2,3" });
        Frame.Tick();
        string Payload = Share<ShareRunScript>().GetPayload();

        // Receiver: a fresh scene (the reset also empties the sender's queue)
        new ScriptTests();
        // Only the caption appears until it is clicked, so the receiver keeps the sender's order
        // and the cube stays behind the wait. Angle brackets in the caption text survive the
        // transfer.
        Share<ShareRunScript>().HandleShare(Payload);
        Frame.Tick();
        Text Caption = Assert.Single(UnityEngine.Object.FindObjectsOfType<Text>());
        Assert.Equal("Step <1>", Caption.text);
        Caption.GetComponent<Button>().onClick.Invoke();
        Frame.Tick();
        Assert.Equal(new Vector3(1, 2, 3), VEAssetHierarchy.Find("Box", null).transform.position);
    }
}
