/*
 * Drives each share handler on the collaboration panel directly, with no message passing in
 * between. A handler's GetPayload output, with its "NAME^" prefix cut off, is fed into
 * HandleShare, or HandleShare is given hand-written text, and the scene state it changes is then
 * checked. The constructor builds one scene with a local CollabServer, the main camera, the
 * roaming sub-cameras and a "Pump3" asset. Dispose resets the static frame state and stops the
 * server. Frame.Tick stands in for engine frames wherever a handler's effect only lands on a later
 * update.
 */
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The share commands on sub-cameras, levels, the toolbar, pins, popups, broadcasting and the
// camera, each from its sender's GetPayload (and popup) to its receiver's HandleShare.
public class ShareTests : IDisposable
{
    /// <summary>
    /// Started on port 0 in the constructor, so the OS picks a free port, and stopped in Dispose.
    /// </summary>
    readonly CollabServer Server = new CollabServer();
    CollabConnection Con;
    GameObject Cam, Pump;
    VEMouseUI Mouse;
    Toggle Pip;
    RoamingCameras Roaming;

    // The collaboration panel as the host builds it, on a server it connects to at the first frame,
    // and an asset "Pump3".
    public ShareTests()
    {
        Frame.Reset();
        // Payloads in these tests use '.' decimals; J17_J43 switches to a comma culture and
        // restores this one.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Con = CollabScene.Build("127.0.0.1", Server.Start(0), "Ann");
        Cam = Camera.main.gameObject;
        Mouse = VEMouseUI.Instance;
        // The toolbar's "pip" toggle; tests expect it switched on whenever sub-cameras are added
        // by a share.
        Pip = Share<ShareIconToolbar>().ICT.transform.Find("pip").GetComponent<Toggle>();
        Roaming = Share<ShareAddCamera>().roaming;
        Pump = new GameObject("Pump3");
        // Shares name assets by GameObject name, so "Pump3" is the text used in payloads and in
        // the "Unable to locate asset" lookups.
        Pump.AddComponent<Identity>().ARDIID = 3;
    }

    public void Dispose()
    {
        // Runs before the server stops so the next test's constructor starts from an empty scene.
        Frame.Reset();
        Server.Stop();
    }

    void Connect()
    {
        // Ticks up to 300 frames, with 5 ms sleeps, until the user list is non-empty and a session
        // ID of 0 or more has been assigned.
        for (int i = 0; i < 300 && (CollabConnection.GetUserNameList().Count == 0 || CollabConnection.GetSessionID() < 0); i++)
        {
            Frame.Tick();
            Thread.Sleep(5);
        }
        // Only this client, "Ann", is connected, so exactly one user must be listed.
        Assert.Single(CollabConnection.GetUserNameList());
    }

    // The scene's handler, wired by the scene
    T Share<T>() where T : Component
    {
        // Every share handler is a component on the connection object that CollabScene.Build
        // returns.
        return Con.GetComponent<T>();
    }

    Camera AddCam(float x)
    {
        Roaming.AddCamera(new Vector3(x, 0, 0), Quaternion.identity, null);
        // AddCamera appends, so the last entry is the camera just added.
        return Roaming.cameras[Roaming.cameras.Count - 1].Cam;
    }

    SharedVariable Variable(string name)
    {
        SharedVariable V = Pump.AddComponent<SharedVariable>();
        V.Name = name;
        // Refreshes the interaction system's list after the new variable is attached, before any
        // share looks it up.
        DataCore.GetCore().GetComponent<InteractionSystem>().UpdateList();
        return V;
    }

    int Errors(string text)
    {
        // Counts exact matches in the log, so tests can check how many times one error was logged.
        return Debug.Logged.FindAll(m => m == text).Count;
    }

    [Fact]
    public void J17_AddCamera_SendsTheMainCameraPose_ReceiverAddsItUnderTheSelectedAsset()
    {
        ShareAddCamera S = Share<ShareAddCamera>();
        Cam.transform.position = new Vector3(1, 2, 3);
        Cam.transform.rotation = Quaternion.LookRotation(new Vector3(1, 0, 0));
        Mouse.Select(Pump, "Values", false);
        string P = S.GetPayload();
        Assert.StartsWith("ADDCAMERA^1,2,3 | ", P);
        Assert.EndsWith("|Pump3", P);

        // HandleShare takes only the text after the "ADDCAMERA^" prefix.
        S.HandleShare(P.Substring("ADDCAMERA^".Length));
        Transform C = Roaming.cameras[0].Cam.transform;
        Assert.True(C.position == new Vector3(1, 2, 3));
        Assert.True(C.forward == new Vector3(1, 0, 0));
        Assert.Same(Pump.transform, C.parent);
        // Adding a camera through the share also switches the picture-in-picture toggle on.
        Assert.True(Pip.isOn);

        // An unknown asset logs a minor alarm but still appends the camera, with no parent, at
        // index 1.
        S.HandleShare("0,0,0|0,0,0,1|Nowhere");
        Assert.Contains("Alarm (ErrorMinor): Unable to locate asset: Nowhere", Debug.Logged);
        Assert.Null(Roaming.cameras[1].Cam.transform.parent);
    }

    [Fact]
    public void J17_J43_CameraPosesTravelUnderACommaDecimalCulture()
    {
        // de-DE writes 1.5 as "1,5"; the checks show poses are both written and read with '.'
        // decimals whatever the culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Cam.transform.position = new Vector3(1.5f, 2, 3);
            ShareAddCamera S = Share<ShareAddCamera>();
            S.HandleShare(S.GetPayload().Substring("ADDCAMERA^".Length));
            Assert.True(Roaming.cameras[0].Cam.transform.position == new Vector3(1.5f, 2, 3));
            ShareUpdateCamera U = Share<ShareUpdateCamera>();
            Assert.Equal("UPDATECAMERA^1.5,2,3 | 0,0,0,1", U.GetPayload());
            // Sent payloads put spaces around '|', but the receiver also accepts the form without
            // them.
            U.HandleShare("0.5,0,0|0,0,0,1");
            Assert.True(Cam.transform.position == new Vector3(0.5f, 0, 0));
        }
        finally
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }
    }

    [Fact]
    public void J36_ShowAsset_WithNothingSelectedSendsNoName()
    {
        // With no selection, nothing follows the caret.
        Assert.Equal("SHOWASSET^", Share<ShareShowAsset>().GetPayload());
    }

    [Fact]
    public void J18_AddFeed_AddsAFeedCameraUnderThatName()
    {
        ShareAddFeedCamera S = Share<ShareAddFeedCamera>();
        // The payload is passed whole here, prefix included; the feed camera still comes out named
        // "0".
        S.HandleShare(S.GetPayload());
        Assert.Equal(RoamingCameras.SubCameraType.Feed, Roaming.cameras[0].CamType);
        Assert.Equal("0", Roaming.cameras[0].Cam.name);
    }

    [Fact]
    public void J19_AddPin_PinsTheNamedVariable_ASingleFieldIsAFormatError()
    {
        SharedVariable V = Variable("Pressure");
        ShareAddPin S = Share<ShareAddPin>();
        S.HandleShare("Pump3,Pressure");
        Assert.Same(V, Assert.Single(S.PUI.GetList()).Var);
        // The pin's label text only updates on the next frame.
        Frame.Tick();
        Assert.Equal("Pressure: 0", S.PUI.gameObject.GetComponentInChildren<Text>().text);

        // the sender's own payload is empty (left as it is), so its receiver always rejects it
        Assert.Equal("ADDPIN^", S.GetPayload());
        S.HandleShare("");
        S.HandleShare("Pump3");
        // The empty text and the single field each log the error once, and neither adds a pin.
        Assert.Equal(2, Errors("Error: Pin Format is incorrect"));
        Assert.Single(S.PUI.GetList());
    }

    [Fact]
    public void J21_AttachSubCam_AttachesThatCameraToTheAsset()
    {
        AddCam(0);
        Camera Second = AddCam(5);
        ShareAttachSubCamera S = Share<ShareAttachSubCamera>();
        // "index,asset": index 1 is the second camera, the one added at x 5.
        S.HandleShare("1,Pump3");
        Assert.Same(Pump.transform, Second.transform.parent);
        Assert.True(Second.transform.position == new Vector3(5, 0, 0));
        Assert.Null(Roaming.cameras[0].Cam.transform.parent);
    }

    [Fact]
    public void J26_ToggleToolbar_HidesAndShowsTheToolbar()
    {
        ShareIconToolbar S = Share<ShareIconToolbar>();
        // Each call flips the toolbar's active state, so the same payload hides it and then shows
        // it.
        S.HandleShare(S.GetPayload());
        Assert.False(S.ICT.gameObject.activeSelf);
        S.HandleShare(S.GetPayload());
        Assert.True(S.ICT.gameObject.activeSelf);
    }

    // The building's levels
    void Levels(LevelUI L)
    {
        // Levels are found by child name under the LevelUI.
        new GameObject("Ground").transform.SetParent(L.transform);
        new GameObject("Level1").transform.SetParent(L.transform);
    }

    [Fact]
    public void J27_ToggleLevel_TogglesThatLevelOnly()
    {
        ShareLevels S = Share<ShareLevels>();
        Levels(S.Levels);
        // A toggle touches only the named level, and a second toggle brings it back.
        S.HandleShare("Level1");
        Assert.False(S.Levels.transform.Find("Level1").gameObject.activeSelf);
        Assert.True(S.Levels.transform.Find("Ground").gameObject.activeSelf);
        S.HandleShare("Level1");
        Assert.True(S.Levels.transform.Find("Level1").gameObject.activeSelf);
    }

    [Fact]
    public void J33_SelectLevel_ShowsThatLevelAlone()
    {
        ShareSelectLevel S = Share<ShareSelectLevel>();
        Levels(S.Levels);
        // Selecting a level activates it and deactivates every other level.
        S.HandleShare("Level1");
        Assert.True(S.Levels.transform.Find("Level1").gameObject.activeSelf);
        Assert.False(S.Levels.transform.Find("Ground").gameObject.activeSelf);
    }

    [Fact]
    public void J28_RemoveCamera_RemovesThatCamera()
    {
        Camera First = AddCam(0);
        Camera Second = AddCam(1);
        ShareRemoveCamera S = Share<ShareRemoveCamera>();
        // The sender's own payload removes the first camera.
        S.HandleShare(S.GetPayload());
        // The Unity-style destroy takes effect at the end of the frame; only then does First
        // compare equal to null.
        Frame.Tick();
        Assert.Same(Second, Assert.Single(Roaming.cameras).Cam);
        Assert.True(First == null);
    }

    [Fact]
    public void J31_ScrollSelect_SetsTheScrollbarOfTheOpenWindow()
    {
        // Passing true opens the info window whose scrollbar the share sets.
        Mouse.Select(Pump, "Values", true);
        Scrollbar Bar = Mouse.InfoPanel.GetComponentInChildren<Scrollbar>();
        ShareScrollSelect S = Share<ShareScrollSelect>();
        // The text is a scrollbar value, here 0.75.
        S.HandleShare("0.75");
        Assert.Equal(0.75f, Bar.value);
        Assert.Equal("0", S.GetPayload());
    }

    [Fact]
    public void J34_SelectPoint_SelectsTheRowOfThatValueInTheWindowTheSelectionOpens()
    {
        Variable("Pressure");
        SharedVariable Flow = Variable("Flow");
        Mouse.Select(Pump, "Values", true);
        ShareSelectPoint S = Share<ShareSelectPoint>();
        Assert.Equal("", S.GetPayload());

        // "value,asset" turns that value's row yellow, and the next selection clears the earlier
        // highlight.
        S.HandleShare("Flow,Pump3");
        Transform Row = Mouse.InfoPanel.transform.Find("Values/Flow");
        Assert.Equal(Color.yellow, Row.GetComponent<Image>().color);
        S.HandleShare("Pressure,Pump3");
        Assert.NotEqual(Color.yellow, Row.GetComponent<Image>().color);
        // An unknown value name must not throw.
        S.HandleShare("Nothing,Pump3");

        // the value rows stay current while the window is open
        Flow.Set("7", false);
        Frame.Tick();
        Assert.Equal("7", Row.Find("Value").GetComponent<Text>().text);
    }

    [Fact]
    public void J35_SendPinList_SendsPinsWithAnAddress_ReceiverPinsThem()
    {
        // Only variables fed from this source have an address, which the pin list needs.
        DynamicServerSource Feed = DataCore.GetCore().GetComponent<DynamicServerSource>();
        SharedVariable Pressure = Variable("Pressure"), Flow = Variable("Flow"), Local = Variable("Local");
        Feed.AddData(Pressure, "3:Pressure:p", true);
        Feed.AddData(Flow, "3:Flow:f", true);
        ShareSendPinList S = Share<ShareSendPinList>();
        S.PUI.AddTag(Pressure);
        S.PUI.AddTag(Local);
        S.PUI.AddTag(Flow);
        string P = S.GetPayload();
        // Local has no address and is left out; each kept pin is "asset,variable,address,{0},3",
        // with ';' between pins.
        Assert.Equal("SENDPINLIST^Pump3,Pressure,3:Pressure:p,{0},3;Pump3,Flow,3:Flow:f,{0},3", P);

        // received on the same panel: the two are pinned after the three
        S.HandleShare(P.Substring("SENDPINLIST^".Length) + ";Pump3");
        Assert.Equal(new[] { Pressure, Local, Flow, Pressure, Flow }, S.PUI.GetList().ConvertAll(p => p.Var));
        Assert.Equal(1, Errors("Error: Pin Format is incorrect"));
    }

    [Fact]
    public void J37_SortCamera_SwapsNeighbours_OtherDirectionsDoNothing()
    {
        Camera A = AddCam(0), B = AddCam(1), C = AddCam(2);
        ShareSortCamera S = Share<ShareSortCamera>();
        // "UP,index" swaps that camera with the one before it, so 1 moves A and B.
        S.HandleShare("UP,1");
        Assert.Equal(new[] { B, A, C }, Roaming.cameras.ConvertAll(c => c.Cam));
        // Any other direction leaves the order unchanged.
        S.HandleShare("LEFT,1");
        Assert.Equal(new[] { B, A, C }, Roaming.cameras.ConvertAll(c => c.Cam));
        // The sender's own payload swaps the first two back.
        S.HandleShare(S.GetPayload());
        Assert.Equal(new[] { A, B, C }, Roaming.cameras.ConvertAll(c => c.Cam));
    }

    [Fact]
    public void J38_MoveSubCams_SetsBothOffsets_AndMovesThePanels()
    {
        AddCam(0);
        ShareSubCamPanelMove S = Share<ShareSubCamPanelMove>();
        // "x,y" goes to both the sub-camera panel and the roaming cameras.
        S.HandleShare("12.5,-4");
        Assert.Equal(new Vector2(12.5f, -4), S.SubCamPanel.Offset);
        Assert.Equal(new Vector2(12.5f, -4), Roaming.Offset);
        Frame.Tick();
        // The offset reaches each camera panel's anchored position on the next frame.
        Assert.Equal(new Vector2(12.5f, -4), Roaming.cameras[0].SortCanvas.GetComponent<RectTransform>().anchoredPosition);
    }

    [Fact]
    public void J39_ResizeSubCams_SetsTheCameraPanelSize()
    {
        AddCam(0);
        ShareSubCamResize S = Share<ShareSubCamResize>();
        // A fraction of the screen height: 0.3 gives a panel 0.3 × 1080 = 324 high after the next
        // frame.
        S.HandleShare("0.3");
        Frame.Tick();
        Assert.Equal(0.3f, Roaming.CamScreenSize);
        Assert.Equal(0.3f * 1080, Roaming.cameras[0].SortCanvas.GetComponent<RectTransform>().sizeDelta.y, 3);
    }

    [Fact]
    public void J40_ToggleCamView_TwiceReturnsToTheStart()
    {
        AddCam(0);
        AddCam(1);
        ShareToggleViewMode S = Share<ShareToggleViewMode>();
        GameObject Controls = S.SCU.transform.Find("Controls").gameObject;
        RectTransform Second = Roaming.cameras[1].SortCanvas.GetComponent<RectTransform>();
        // The tick lays out the panel before its starting size and position are captured.
        Frame.Tick();
        Vector2 Size = Second.sizeDelta, At = Second.anchoredPosition;

        S.HandleShare(S.GetPayload());
        Frame.Tick();
        Assert.False(Controls.activeSelf);
        // In the other view mode the controls are hidden and the second panel is 960 × 540,
        // anchored at x 960.
        Assert.Equal(new Vector2(960, 540), Second.sizeDelta);
        Assert.Equal(new Vector2(960, 0), Second.anchoredPosition);

        S.HandleShare(S.GetPayload());
        Frame.Tick();
        Assert.True(Controls.activeSelf);
        Assert.Equal(Size, Second.sizeDelta);
        Assert.Equal(At, Second.anchoredPosition);
    }

    [Fact]
    public void J42_ShareCameras_SendsPerspectiveCameras_ReceiverAddsThem()
    {
        Roaming.AddCamera(new Vector3(1, 2, 3), Quaternion.identity, null);
        Roaming.AddCamera(new Vector3(4, 5, 6), Quaternion.identity, Pump);
        // A feed camera, which the payload leaves out.
        Share<ShareAddFeedCamera>().SCU.AddFeedCamera("Gate");
        ShareUpdateAllSubCameras S = Share<ShareUpdateAllSubCameras>();
        string P = S.GetPayload();
        // Each perspective camera is sent as "position|rotation|parent", with "null" for no
        // parent, and each entry ends with ';'.
        Assert.Equal("SHARECAMERAS^1,2,3|0,0,0,1|null;4,5,6|0,0,0,1|Pump3;", P);

        // received by the same cameras: the two are added after the three
        S.HandleShare(P.Substring("SHARECAMERAS^".Length) + "7,8,9|0,0,0,1");
        // 3 existing plus the 2 full entries make 5; the appended entry without a parent field
        // adds no camera.
        Assert.Equal(5, Roaming.cameras.Count);
        Assert.Null(Roaming.cameras[3].Cam.transform.parent);
        Assert.Same(Pump.transform, Roaming.cameras[4].Cam.transform.parent);
        Assert.True(Roaming.cameras[4].Cam.transform.position == new Vector3(4, 5, 6));
        Assert.True(Pip.isOn);
    }

    [Fact]
    public void J43_UpdateCamera_MovesTheViewToTheSentPose()
    {
        Cam.transform.position = new Vector3(1, 2, 3);
        ShareUpdateCamera S = Share<ShareUpdateCamera>();
        string P = S.GetPayload();
        // Built from the main camera's current pose, with the identity rotation as "0,0,0,1".
        Assert.Equal("UPDATECAMERA^1,2,3 | 0,0,0,1", P);

        Cam.transform.position = new Vector3(9, 9, 9);
        Cam.transform.rotation = Quaternion.LookRotation(new Vector3(1, 0, 0));
        // The main camera is moved and turned first, so the checks show the received pose
        // replacing both.
        S.HandleShare(P.Substring("UPDATECAMERA^".Length));
        Assert.True(Camera.main.transform.position == new Vector3(1, 2, 3));
        Assert.True(Camera.main.transform.rotation == Quaternion.identity);
    }

    [Fact]
    public void J20_AskBroadcast_ThePopupPicksAUser_ReceiverStartsBroadcasting()
    {
        Connect();
        ShareAskBroadcast S = Share<ShareAskBroadcast>();
        Transform List = S.PopupList.transform;
        // Asking returns no payload and opens the user list instead.
        Assert.Null(S.GetPayload());
        Assert.True(List.gameObject.activeSelf);
        Assert.Equal("Select User", List.Find("Title").GetComponent<Text>().text);
        Assert.Equal("Ann", List.Find("Item0").GetComponent<Text>().text);
        // Clicking a user closes the popup.
        List.Find("Item0").GetComponent<Button>().onClick.Invoke();
        Assert.False(List.gameObject.activeSelf);
        // the pick sends the request (CollabTests) and is the broadcaster followed
        int Me = CollabConnection.GetSessionID();
        Assert.Equal(Me, Con.BroadcasterID);

        // only the user it names starts broadcasting
        S.HandleShare("999");
        Assert.False(Con.IsBroadcasting);
        S.HandleShare(Me.ToString());
        Assert.True(Con.IsBroadcasting);
    }

    [Fact]
    public void J22_CancelBroadcast_ClearsOnlyTheCurrentBroadcaster()
    {
        ShareCancelBroadcast S = Share<ShareCancelBroadcast>();
        Con.BroadcasterID = 5;
        // An ID other than the current broadcaster's is ignored.
        S.HandleShare("4");
        Assert.Equal(5, Con.BroadcasterID);
        S.HandleShare("5");
        Assert.Equal(-1, Con.BroadcasterID);
        Assert.Equal("0", S.GetPayload());
    }

    [Fact]
    public void J24_ConfirmBroadcast_SendsMySession_OnlyMyOwnStartsBroadcasting()
    {
        Connect();
        ShareConfirmBroadcast S = Share<ShareConfirmBroadcast>();
        string P = S.GetPayload();
        // The payload is this client's own session ID.
        Assert.Equal("CONFIRMBROADCAST^" + CollabConnection.GetSessionID(), P);
        S.HandleShare("999");
        Assert.False(Con.IsBroadcasting);
        S.HandleShare(P.Substring("CONFIRMBROADCAST^".Length));
        Assert.True(Con.IsBroadcasting);
    }

    [Fact]
    public void J41_Url_OpensThePrompt_ReceiverOpensOnlyWebLinks()
    {
        ShareURL S = Share<ShareURL>();
        // The sender sends nothing itself; it opens the URL prompt with a default address.
        Assert.Equal("", S.GetPayload());
        Assert.True(S.PopupText.gameObject.activeSelf);
        Assert.Equal("Enter a URL:", S.PopupText.transform.Find("Prompt").GetComponent<Text>().text);
        Assert.Equal("http://www.google.com.au", S.PopupText.transform.Find("Input").GetComponent<InputField>().text);

        // ftp and non-URL text are each rejected with one logged error, and only the https link is
        // opened.
        S.HandleShare("ftp://x");
        S.HandleShare("not a url");
        S.HandleShare("https://example.org/a");
        Assert.Equal(new[] { "https://example.org/a" }, Application.OpenedURLs);
        Assert.Equal(2, Errors("Error: URL format is incorrect"));
    }
}
