/*
 * Runs end-to-end client tests: each test instance starts its own CollabServer in process, builds
 * one or two client scenes against the port that Start returns, and drives them by ticking Frame
 * until a polled condition holds. Both clients share CollabConnection.Instance, which every static
 * CollabConnection call reads, so a step taken for one client must set it first, either through As
 * or directly. Helpers read the UI by walking the active siblings of a row template, and they fire
 * buttons, input fields and mouse clicks as a user would. The voice test adds a raw CollabSocket
 * client that sends Speex frames encoded by the native libspeex.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using ColabClient;
using Mumble;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Two clients of the real classes (scenes built as examples/Scene builds them) through the in-process CollabServer
public class CollabTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for every test, so each test gets a fresh server, and
    /// Dispose stops it.
    /// </summary>
    readonly CollabServer Server = new CollabServer();
    readonly int Port;
    /// <summary>
    /// Only Connect sets these; the overlay test builds its own client and leaves both null.
    /// </summary>
    CollabConnection A, B;

    public CollabTests()
    {
        // Frame.Reset runs here before the server starts and again in Dispose, so frame state from
        // one test does not carry into the next.
        Frame.Reset();
        Port = Server.Start(0);
    }

    public void Dispose()
    {
        Frame.Reset();
        Server.Stop();
    }

    // Alice and Bob connected and seeing each other
    void Connect()
    {
        A = CollabScene.Build("127.0.0.1", Port, "Alice");
        B = CollabScene.Build("127.0.0.1", Port, "Bob");
        // Both clients must list two users and report non-negative session ids before any test
        // step runs, because later steps compare and send to those ids.
        Until(() => As(A, () => CollabConnection.GetUserNameList().Count) == 2 && As(B, () => CollabConnection.GetUserNameList().Count) == 2 && Session(A) >= 0 && Session(B) >= 0);
    }

    // The static members act on Instance: the test plays the client it acts for
    static T As<T>(CollabConnection c, Func<T> f)
    {
        // Instance stays set after the call returns, so any later static call without As acts for
        // the client used last.
        CollabConnection.Instance = c;
        return f();
    }

    static int Session(CollabConnection c) => As(c, () => CollabConnection.GetSessionID());

    // Frames run until the replies from the server have been handled
    static void Until(Func<bool> done)
    {
        // At most 1000 frames with a 5 ms sleep each, about five seconds plus frame time; the
        // final assert turns a timeout into a failure instead of a hang.
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Frame.Tick();
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    /// <summary>
    /// The countdown runs inside the predicate: with n = 5, the checks see 5, 4, 3, 2 and 1 (false,
    /// each followed by a tick) and then 0 (true), so exactly five frames run; the closing assert
    /// sees -1, which still passes.
    /// </summary>
    static void Ticks(int n) => Until(() => n-- <= 0);

    // Active rows cloned from a template: "Prefab|text|text", Time and Confirm left out
    static List<string> Rows(GameObject template)
    {
        // The inactive template is skipped with the other inactive rows; a contact clone named
        // "ContactRow(Clone)" whose texts are Bob, Message and Share gives
        // "ContactRow|Bob|Message|Share".
        List<string> L = new List<string>();
        Transform Parent = template.transform.parent;
        for (int i = 0; i < Parent.childCount; i++)
        {
            GameObject R = Parent.GetChild(i).gameObject;
            if (!R.activeSelf) continue;
            string S = R.name.Replace("(Clone)", "");
            foreach (Text T in R.GetComponentsInChildren<Text>())
                if (T.name != "Time" && T.name != "Confirm") S += "|" + T.text;
            L.Add(S);
        }
        return L;
    }

    /// <summary>
    /// Incoming and outgoing rows are siblings of IncomingPrefab, so this one list holds both in
    /// display order.
    /// </summary>
    static List<string> Chat(CollabConnection c) => Rows(c.TextChat.IncomingPrefab);

    // typed into the chat's field, ended with Enter
    static void Type(CollabConnection c, string text)
    {
        // The text is set before onEndEdit fires because the tests read the field afterwards: a
        // blank entry is left in place and a sent one is cleared.
        c.TextChat.Field.text = text;
        As(c, () => { c.TextChat.Field.onEndEdit.Invoke(text); return 0; });
    }

    // a button on the row with that label
    static void Press(GameObject template, string label, string button = null)
    {
        // The first Text in a row is taken as its label; with no button name the row's own Button
        // is clicked, otherwise the named child's, and every active row that matches is clicked.
        Transform Rows = template.transform.parent;
        for (int i = 0; i < Rows.childCount; i++)
            if (Rows.GetChild(i).gameObject.activeSelf && Rows.GetChild(i).gameObject.GetComponentInChildren<Text>().text == label)
                (button == null ? Rows.GetChild(i) : Rows.GetChild(i).Find(button)).GetComponent<Button>().onClick.Invoke();
    }

    static T Row<T>(GameObject template, string label) where T : Component
    {
        // Returns the first component whose first Text matches; null while none does, which lets
        // Until poll for a row to appear.
        foreach (T C in template.transform.parent.GetComponentsInChildren<T>())
            if (C.gameObject.GetComponentInChildren<Text>().text == label) return C;
        return null;
    }

    static void ClickShare<T>(CollabConnection c)
    {
        // Every share action whose Handle has type T is clicked, not only the first.
        foreach (UIShareAction S in c.SharePanel.GetComponentsInChildren<UIShareAction>())
            if (S.Handle is T) S.GetComponent<Button>().onClick.Invoke();
    }

    // The mouse enters the newest share row, clicks the given button and leaves
    static void ClickNewestShare(CollabConnection c, int button)
    {
        // The last entry in child order is taken as the newest; press and release each get their
        // own frame, so the row sees a full click before the pointer leaves.
        MessageShareData[] Shares = c.TextChat.IncomingPrefab.transform.parent.GetComponentsInChildren<MessageShareData>();
        MessageShareData Share = Shares[Shares.Length - 1];
        UnityEngine.EventSystems.EventSystem.SetPointerOver(Share.gameObject);
        Input.SetMouseButton(button, true);
        Frame.Tick();
        Input.SetMouseButton(button, false);
        Frame.Tick();
        UnityEngine.EventSystems.EventSystem.SetPointerOver(null);
    }

    static void PopupEnter(CollabConnection c, string text)
    {
        Transform Popup = c.transform.Find("TextPopup");
        Popup.Find("Input").GetComponent<InputField>().text = text;
        Popup.Find("OK").GetComponent<Button>().onClick.Invoke();
    }

    [Fact]
    public void J3_ContactListFollowsUsersJoiningAndLeaving()
    {
        Connect();
        Assert.Equal(new[] { "ContactRow|Bob|Message|Share" }, Rows(A.ContactPrefab));
        // The row keeps Bob's session id, which the Message and Share buttons act on.
        Assert.Equal(Session(B), Row<CollabContactUI>(A.ContactPrefab, "Bob").SessionID);
        Assert.Equal(new[] { "GroupRow|Root" }, Rows(A.GroupPrefab));
        Assert.Contains("The channel list has changed!", Debug.Logged);

        // Destroying Bob's client object must take him off Alice's list, so the wait ends at zero
        // rows.
        UnityEngine.Object.Destroy(B.gameObject);
        Until(() => Rows(A.ContactPrefab).Count == 0);
    }

    [Fact]
    public void J4_ConnectedGivesSessionsAndUserLists()
    {
        Connect();
        Assert.Contains("Connected to the collaboration server 127.0.0.1:" + Port + " as Bob", Debug.Logged);
        // Ids are positive and distinct, so the non-negative check in Connect cannot be met by a
        // shared 0.
        Assert.True(Session(A) > 0 && Session(B) > 0 && Session(A) != Session(B));
        List<string> Names = As(A, () => CollabConnection.GetUserNameList());
        Names.Sort();
        Assert.Equal(new[] { "Alice", "Bob" }, Names);
        Assert.Equal(Session(B), As(A, () => CollabConnection.GetUserIDFromName("Bob")));
        // An unknown name gives -1 instead of throwing.
        Assert.Equal(-1, As(A, () => CollabConnection.GetUserIDFromName("Carol")));
    }

    [Fact]
    public void J5_J11_J14_MessageUserSendsToThatUser_GroupLinesComeTheirOwnWay()
    {
        Connect();
        // in a group other than Root a group line takes the outgoing row (NewMessageFromGroup negates the id)
        CollabConnection.Instance = A;
        // Set directly, since AddGroup is static and must act for Alice.
        CollabConnection.AddGroup("Engineers");
        Until(() => Row<UICollabJoinGroup>(A.GroupPrefab, "Engineers") != null && Row<UICollabJoinGroup>(B.GroupPrefab, "Engineers") != null);
        Press(A.GroupPrefab, "Engineers");
        Press(B.GroupPrefab, "Engineers");
        // Both must be in the group before typing, or the line would go to Root.
        Until(() => A.ChannelName() == "Engineers" && B.ChannelName() == "Engineers");
        Type(A, "all");
        Until(() => Chat(B).Count == 1);
        Assert.Equal("Outgoing|Alice|all", Chat(B)[0]);

        Press(A.ContactPrefab, "Bob", "Message");
        // Message switches the chat to a direct target: UserID becomes Bob's session and GroupID
        // drops to -1.
        Assert.Equal(Session(B), A.TextChat.UserID);
        Assert.Equal(-1, A.TextChat.GroupID);
        Type(A, "psst");
        Until(() => Chat(B).Count == 2);
        // A direct line arrives in the incoming row, unlike the group line above it.
        Assert.Equal("Incoming|Alice|psst", Chat(B)[1]);

        // joining a group writes to the group again
        Press(A.GroupPrefab, "Engineers");
        Type(A, "again");
        Until(() => Chat(B).Count == 3);
        Assert.Equal("Outgoing|Alice|again", Chat(B)[2]);
    }

    [Fact]
    public void J10_J11_GroupMessageReachesTheGroupButBlankIsNotSent()
    {
        Connect();
        // Whitespace only: nothing is posted locally and the field keeps its text.
        Type(A, "   ");
        Assert.Empty(Chat(A));
        Assert.Equal("   ", A.TextChat.Field.text);

        A.TextChat.Field.text = "hello";
        // The Send button takes the same path as Enter: the field is cleared and the sender's own
        // line shows as You.
        A.TextChat.transform.Find("Send").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("", A.TextChat.Field.text);
        Assert.Equal(new[] { "Outgoing|You|hello" }, Chat(A));
        Assert.Equal("Message To Root...", A.TextChat.MessagePlaceholder.text);
        Until(() => Chat(B).Count == 1);
        // Five extra frames after the first arrival make sure no duplicate follows before the
        // exact-list check.
        Ticks(5);
        Assert.Equal(new[] { "Incoming|Alice|hello" }, Chat(B));
        // Bob's chat shows his own name.
        Assert.Equal("Bob", B.TextChat.UsernameText.text);
    }

    [Fact]
    public void J12_J13_NewGroupIsSeenByBothAndCanBeJoined()
    {
        Connect();
        GroupHandler Groups = A.gameObject.GetComponentInChildren<GroupHandler>();
        CollabConnection.Instance = A;
        Groups.transform.Find("NewGroupButton").GetComponent<Button>().onClick.Invoke();
        // "Eng" is rejected: the confirmation popup shows the error with Cancel hidden, and after
        // OK its button reads "Yes".
        PopupEnter(A, "Eng");
        Assert.Equal("Error: The group name you have entered is invalid.", Groups.PopupConf.transform.Find("Message").GetComponent<Text>().text);
        Assert.False(Groups.PopupConf.transform.Find("Cancel").gameObject.activeSelf);
        Groups.PopupConf.transform.Find("OK").GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Yes", Groups.PopupConf.transform.Find("OK/Text").GetComponent<Text>().text);

        Groups.transform.Find("NewGroupButton").GetComponent<Button>().onClick.Invoke();
        PopupEnter(A, "Engineers");
        Until(() => Rows(A.GroupPrefab).Contains("GroupRow|Engineers") && Rows(B.GroupPrefab).Contains("GroupRow|Engineers"));
        // Root plus the new group, with no duplicate from the server's echo.
        Assert.Equal(2, Rows(A.GroupPrefab).Count);

        Press(B.GroupPrefab, "Engineers");
        Until(() => B.ChannelName() == "Engineers");
        Assert.Equal("Message To Engineers...", B.TextChat.MessagePlaceholder.text);
        // Bob's join moves only Bob; Alice stays in Root.
        Assert.Equal("Root", A.ChannelName());
    }

    [Fact]
    public void J8_J9_SharedSelectionIsShownAcceptedOrDismissed()
    {
        Connect();
        GameObject Cube = new GameObject("Cube"), Sphere = new GameObject("Sphere");
        // One scene and one VEMouseUI serve both clients, so what Alice shares is the selection
        // made here.
        VEMouseUI.Instance.Select(Cube, "Values", false);
        As(A, () => { A.ShareWith(Session(B)); return 0; });
        Assert.True(A.SharePanel.activeSelf);
        Assert.Equal(29, Rows(A.ShareButtonPrefab).Count);
        Assert.Contains("ShareButton|Share Selected Information", Rows(A.ShareButtonPrefab));
        ClickShare<ShareSelectAsset>(A);
        Assert.False(A.SharePanel.activeSelf);
        Until(() => Chat(B).Count == 1);
        Assert.Equal("IncomingShare|Alice|Alice would like to show you a specific asset", Chat(B)[0]);
        // the log's content grows to hold the line and scrolls to it
        Assert.True(B.TextChat.IncomingPrefab.transform.parent.GetComponent<RectTransform>().sizeDelta.y > 100);
        Assert.Equal(new Vector2(1, 0), B.TextChat.LogList.GetComponent<ScrollRect>().normalizedPosition);

        // accepting runs the shared selection on B's scene (the scene's own selection moved on meanwhile)
        VEMouseUI.Instance.Select(Sphere, "Values", false);
        // Left click accepts; the selection goes back to Cube although Sphere was selected in
        // between, and the accepted line stays in the log.
        ClickNewestShare(B, 0);
        Frame.Tick();
        Assert.Same(Cube, VEMouseUI.Instance.GetSelection());
        Assert.Single(Chat(B));

        // a second one is dismissed with a right click, unrun
        VEMouseUI.Instance.Select(Sphere, "Values", false);
        A.ShareWith(Session(B));
        ClickShare<ShareSelectAsset>(A);
        // Cube is selected again after sharing Sphere, so a run of the dismissed share would show
        // as Sphere below.
        VEMouseUI.Instance.Select(Cube, "Values", false);
        Until(() => Chat(B).Count == 2);
        ClickNewestShare(B, 1);
        Frame.Tick();
        // Right click removes the line, leaving only the one accepted earlier.
        Assert.Single(Chat(B));
        Assert.Same(Cube, VEMouseUI.Instance.GetSelection());

        // a bare payload arrives the same way
        A.ShareWith(Session(B));
        ClickShare<ShareCreateCube>(A);
        // The accepted first line is still there, so the new one makes two.
        Until(() => Chat(B).Count == 2);
        ClickNewestShare(B, 0);
        Frame.Tick();
        // Running the payload adds exactly one box collider named TestCube123.
        Assert.Single(GameObject.FindObjectsOfType<BoxCollider>(), C => C.name == "TestCube123");
    }

    [Fact]
    public void J31_AClickOnAShareLineLeavesTheOpenWindowToTheShare()
    {
        Connect();
        GameObject Pump = new GameObject("Pump");
        VEMouseUI.Instance.Select(Pump, "Values", true);
        Scrollbar Bar = VEMouseUI.GetSelectedUI().GetComponentInChildren<Scrollbar>();
        // Moving the bar off 0 first gives the last check meaning: after the click, within
        // ClickNewestShare's own two frames, the same bar reads 0 again.
        Bar.value = 0.5f;
        A.ShareWith(Session(B));
        ClickShare<ShareScrollSelect>(A);
        Until(() => Chat(B).Count == 1);
        ClickNewestShare(B, 0);
        Assert.Same(Pump, VEMouseUI.Instance.GetSelection());
        Assert.Equal(0f, Bar.value);
    }

    [Fact]
    public void J15_J29_J24_J9_BroadcastRequestIsConfirmed_TheFollowerTakesTheBroadcastersView()
    {
        Connect();
        int Bob = Session(B);
        // As makes Bob's Share press act for Bob, opening his share panel aimed at Alice.
        As(B, () => { Press(B.ContactPrefab, "Alice", "Share"); return 0; });
        ClickShare<ShareRequestBroadcast>(B);
        Until(() => Chat(A).Count == 1);
        Assert.Equal("IncomingShare|Bob|Bob is requesting to broadcast to you", Chat(A)[0]);

        CollabConnection.Instance = A;
        // Alice accepts: she follows Bob and her chat closes.
        ClickNewestShare(A, 0);
        Assert.Equal(Bob, A.BroadcasterID);
        Assert.False(A.TextChat.gameObject.activeSelf);

        // "CONFIRMBROADCAST^<id>" comes back as a share, into Bob's chat (closed by his share), which opens
        Until(() => Chat(B).Count == 1);
        Assert.Equal("IncomingShare|Alice|Alice is confirming your broadcast", Chat(B)[0]);

        // accepted, Bob turns his view with a left drag and sends it in his next frame (his frames run after
        // Alice's); he then stops and his rig is put back: Alice takes his view at once, without a line
        Transform Cam = Camera.main.transform;
        // One frame of left drag with Mouse X at 9 turns the shared main camera, so the view to be
        // broadcast differs from identity.
        Input.SetMouseButton(0, true);
        Input.SetAxis("Mouse X", 9);
        Frame.Tick();
        Input.SetMouseButton(0, false);
        Input.SetAxis("Mouse X", 0);
        Quaternion View = Cam.rotation;
        Assert.False(View == Quaternion.identity);
        CollabConnection.Instance = B;
        ClickNewestShare(B, 0);
        Assert.True(B.IsBroadcasting);
        B.IsBroadcasting = false;
        // The rig is reset so the camera is only back at View if Alice's follow applies the view
        // Bob sent.
        Cam.parent.rotation = Quaternion.identity;
        Until(() => Cam.rotation == View);
        Assert.Empty(Chat(A));
    }

    [Fact]
    public void J41_J20_PopupSharesGoOutOnceAnswered_TheLinkOpens_TheUserPickedBroadcasts()
    {
        Connect();
        int Bob = Session(B);
        CollabConnection.Instance = A;
        A.ShareWith(Bob);
        ClickShare<ShareURL>(A);
        // The URL share waits for the popup: five frames pass and nothing reaches Bob yet.
        Ticks(5);
        Assert.Empty(Chat(B));
        PopupEnter(A, "https://example.org/doc");
        Until(() => Chat(B).Count == 1);
        Assert.StartsWith("IncomingShare|Alice|Alice would like to share a document/web link:", Chat(B)[0]);
        ClickNewestShare(B, 0);
        // The link is recorded by Application instead of being opened, so the test can read it.
        Assert.Equal(new[] { "https://example.org/doc" }, Application.OpenedURLs);

        // the user picked in the list is asked to broadcast, and followed
        CollabConnection.Instance = A;
        A.ShareWith(Bob);
        ClickShare<ShareAskBroadcast>(A);
        Ticks(5);
        // Asking to broadcast sends nothing until a user is picked in the list.
        Assert.Single(Chat(B));
        foreach (Text T in A.GetComponent<ShareAskBroadcast>().PopupList.GetComponentsInChildren<Text>())
            if (T.text == "Bob") T.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(Bob, A.BroadcasterID);
        Until(() => Chat(B).Count == 2);
        CollabConnection.Instance = B;
        ClickNewestShare(B, 0);
        Assert.True(B.IsBroadcasting);
    }

    [Fact]
    public void J16_OverlaysHideWhileTheChatIsOpen()
    {
        // No Connect: a single client is enough, and the first overlay is checked before and after
        // the chat object is deactivated.
        CollabConnection C = CollabScene.Build("127.0.0.1", Port, "Alice");
        Assert.False(C.Overlays[0].activeSelf);
        C.TextChat.gameObject.SetActive(false);
        Assert.True(C.Overlays[0].activeSelf);
    }

    /// <summary>
    /// Loaded by file name, so this test needs the native library installed where the loader finds
    /// it.
    /// </summary>
    const string Speex = "libspeex.so.1";
    [DllImport(Speex)] static extern IntPtr speex_lib_get_mode(int mode);
    [DllImport(Speex)] static extern IntPtr speex_encoder_init(IntPtr mode);
    [DllImport(Speex)] static extern void speex_bits_init(IntPtr bits);
    [DllImport(Speex)] static extern int speex_encode_int(IntPtr state, short[] input, IntPtr bits);
    [DllImport(Speex)] static extern int speex_bits_write(IntPtr bits, byte[] bytes, int max);

    // One ultra-wideband frame (640 samples) of a tone
    static byte[] SpeexFrame()
    {
        // Unmanaged space handed to speex_bits_init as its bits structure.
        IntPtr Bits = Marshal.AllocHGlobal(64);
        speex_bits_init(Bits);
        short[] Pcm = new short[640];
        // A sine of amplitude 8000 advancing 0.2 rad per sample, so every frame has non-zero
        // samples.
        for (int i = 0; i < Pcm.Length; i++) Pcm[i] = (short)(8000 * Math.Sin(i * 0.2));
        // Mode 2 is libspeex's ultra-wideband mode, whose frames are 640 samples at 32 kHz.
        speex_encode_int(speex_encoder_init(speex_lib_get_mode(2)), Pcm, Bits);
        byte[] Out = new byte[127];
        // At most 127 bytes, since the length byte keeps its top bit for the 0x80 flag; the array
        // is then cut to the byte count written.
        Array.Resize(ref Out, speex_bits_write(Bits, Out, Out.Length));
        return Out;
    }

    [Fact]
    public void J6_J7_VoicePacketIsDecodedAndPlayedPerSpeaker()
    {
        Connect();
        byte[] Frame1 = SpeexFrame();
        // a microphone client; its packets: header (Speex << 5), sequence, then frames, each behind a length byte
        // (0x80: another follows); an empty frame ends it
        CollabSocket Mic = new CollabSocket();
        // A third session authenticating as Mic; its name lets Bob's client look up the speaker's
        // id.
        Mic.Connect(new IPEndPoint(IPAddress.Loopback, Port), "127.0.0.1");
        Mic.SendProto(CollabCx.PacketType.Authenticate, new Authenticate { Username = "Mic" });
        void Send(int frames)
        {
            MemoryStream P = new MemoryStream();
            P.WriteByte(2 << 5);
            P.Write(MumbleNum.getBytes(5, false));
            for (int i = 0; i < frames; i++)
            {
                // With frames = 2 the first length byte is the length ORed with 0x80 and the
                // second is the bare length.
                P.WriteByte((byte)(Frame1.Length | (i < frames - 1 ? 0x80 : 0)));
                P.Write(Frame1);
            }
            Mic.SendProto(CollabCx.PacketType.UDPTunnel, new UDPTunnel { Packet = P.ToArray() });
        }
        // Two packets give three frames in all, which the loop below expects at frames 0, 1 and 2,
        // with frame 3 silent.
        Send(2);
        Send(1);
        Until(() => As(B, () => CollabConnection.GetUserIDFromName("Mic")) > 0);
        string Speaker = "Voice " + As(B, () => CollabConnection.GetUserIDFromName("Mic"));

        // the three frames play one after another in the speaker's loop
        // what the clip holds (the engine stand-in's samples)
        float[] Heard = new float[0];
        // A frame counts as heard when any of its 640 samples is non-zero.
        bool Loud(int frame) => Heard.Length > 0 && Array.FindIndex(Heard, frame * 640, 640, x => x != 0) >= 0;
        Until(() =>
        {
            Transform Voice = B.transform.Find(Speaker);
            if (Voice != null)
                Heard = (float[])typeof(AudioClip).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Voice.GetComponent<AudioSource>().clip);
            return Loud(2);
        });
        Assert.True(Loud(0) && Loud(1) && !Loud(3));
        // the camera's clip holds the first frame as decoded, at the decoder's 32 kHz
        AudioClip Clip = Camera.main.GetComponent<AudioSource>().clip;
        Assert.Equal(32000, typeof(AudioClip).GetField("frequency", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Clip));
        float[] Played = (float[])typeof(AudioClip).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Clip);
        short[] Pcm = new short[640];
        // A reference decode with NSpeex; the played floats must match its samples divided by
        // 32768 within 1e-3.
        new NSpeex.SpeexDecoder(NSpeex.BandMode.UltraWide, true).Decode(Frame1, 0, Frame1.Length, Pcm, 0, false);
        for (int i = 0; i < Pcm.Length; i++)
            Assert.Equal(Pcm[i] / 32768.0, Played[i], 1e-3);
        Assert.Contains("NEWSPEEXDATA", Debug.Logged);
        Assert.Contains("Writing out a total of 640 bytes to the audio sample.", Debug.Logged);
        Assert.Contains("Someone has started speaking!", Debug.Logged);
        Assert.True(B.transform.Find(Speaker).GetComponent<AudioSource>().isPlaying);
        Assert.True(Camera.main.GetComponent<AudioSource>().isPlaying);

        // A header, the byte 6 and an empty frame: the speaker stops, and its Voice object is then
        // removed.
        Mic.SendProto(CollabCx.PacketType.UDPTunnel, new UDPTunnel { Packet = new byte[] { 2 << 5, 6, 0 } });
        Until(() => B.transform.Find(Speaker) == null);
        Assert.Contains("Someone has stopped speaking!", Debug.Logged);
        Mic.Close();
    }
}
