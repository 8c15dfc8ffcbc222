using UnityEngine;
using UnityEngine.UI;

// Builds what a scene holds for the collaboration panel, with the fields wired as the scene would
public static class CollabScene
{
    public static CollabConnection Build(string host, int port, string username)
    {
        BuildPanels();
        GameObject Root = Node("Collaboration " + username, null);
        CollabConnection Con = Root.AddComponent<CollabConnection>();
        Con.ServerHost = host;
        Con.ServerPort = port;
        Con.Username = username;
        Con.Overlays = new GameObject[] { Node("Overlay", Root.transform) };

        Con.GroupPrefab = Template("GroupRow", Node("Groups", Root.transform).transform);
        Con.GroupPrefab.AddComponent<UICollabJoinGroup>();
        Con.ContactPrefab = Template("ContactRow", Node("Contacts", Root.transform).transform);
        Con.ContactPrefab.AddComponent<CollabContactUI>();
        Con.SharePanel = Node("SharePanel", Root.transform);
        Con.ShareButtonPrefab = Template("ShareButton", Con.SharePanel.transform);
        Con.ShareButtonPrefab.AddComponent<Button>();
        Con.ShareButtonPrefab.AddComponent<UIShareAction>();
        Con.SharePanel.SetActive(false);

        // Popups, each with the children it looks up by name
        PopupTextEntry TextPopup = Node("TextPopup", Root.transform).AddComponent<PopupTextEntry>();
        Label("Prompt", TextPopup.transform, "");
        Node("Input", TextPopup.transform).AddComponent<InputField>();
        Label("Text", Node("OK", TextPopup.transform).AddComponent<Button>().transform, "OK");
        PopupConfirm Confirm = Node("ConfirmPopup", Root.transform).AddComponent<PopupConfirm>();
        Label("Message", Confirm.transform, "");
        Label("Text", Node("OK", Confirm.transform).AddComponent<Button>().transform, "Yes");
        Label("Text", Node("Cancel", Confirm.transform).AddComponent<Button>().transform, "Cancel");
        PopupListMenu ListPopup = Node("ListPopup", Root.transform).AddComponent<PopupListMenu>();
        Label("Title", ListPopup.transform, "");
        TextPopup.gameObject.SetActive(false);
        Confirm.gameObject.SetActive(false);
        ListPopup.gameObject.SetActive(false);

        GroupHandler Groups = Node("NewGroup", Root.transform).AddComponent<GroupHandler>();
        Groups.CollabUI = Con;
        Groups.PopupText = TextPopup;
        Groups.PopupConf = Confirm;

        // The chat window is wired while inactive: its OnEnable reads the fields
        GameObject ChatWindow = Node("Chat", Root.transform);
        ChatWindow.SetActive(false);
        TextChatSession Chat = ChatWindow.AddComponent<TextChatSession>();
        ChatWindow.AddComponent<OverlayDisabler>();
        Con.TextChat = Chat;
        Chat.Connection = Con;
        Chat.GroupID = 0;
        Chat.LogList = Node("Log", ChatWindow.transform);
        Chat.LogList.AddComponent<ScrollRect>();
        Transform Content = Node("Content", Chat.LogList.transform).transform;
        Chat.IncomingPrefab = ChatRow("Incoming", Content, "Message");
        Chat.OutgoingPrefab = ChatRow("Outgoing", Content, "Message");
        Chat.IncomingSharePrefab = ChatRow("IncomingShare", Content, "Action");
        Label("Confirm", Chat.IncomingSharePrefab.transform, "Left click to accept, right click to dismiss");
        MessageShareData Share = Chat.IncomingSharePrefab.AddComponent<MessageShareData>();
        Share.CollabUI = Con;
        Share.TextChatUI = Chat;
        Chat.Field = Node("Field", ChatWindow.transform).AddComponent<InputField>();
        Chat.UsernameText = Label("Username", ChatWindow.transform, "");
        Chat.MessagePlaceholder = Label("Placeholder", ChatWindow.transform, "");

        // The share handlers sit beside the connection, which finds them by their ShareCommand
        RoamingCameras Roaming = One<RoamingCameras>();
        SubCameraUI SubCams = One<SubCameraUI>();
        PinnedUI Pins = One<PinnedUI>();
        LevelUI Levels = One<LevelUI>();
        Root.AddComponent<ShareAddCamera>().roaming = Roaming; Root.AddComponent<ShareAddFeedCamera>().SCU = SubCams; Root.AddComponent<ShareAddPin>().PUI = Pins;
        Root.AddComponent<ShareAskBroadcast>().PopupList = ListPopup; Root.AddComponent<ShareAttachSubCamera>().Roaming = Roaming;
        Root.AddComponent<ShareCancelBroadcast>(); Root.AddComponent<ShareCloseSelected>(); Root.AddComponent<ShareConfirmBroadcast>();
        Root.AddComponent<ShareCreateCube>(); Root.AddComponent<ShareIconToolbar>().ICT = One<IconToolbar>(); Root.AddComponent<ShareLevels>().Levels = Levels;
        Root.AddComponent<ShareRemoveCamera>().roaming = Roaming; Root.AddComponent<ShareRequestBroadcast>(); Root.AddComponent<ShareRunScript>();
        Root.AddComponent<ShareScrollSelect>(); Root.AddComponent<ShareSelectAsset>(); Root.AddComponent<ShareSelectLevel>().Levels = Levels;
        Root.AddComponent<ShareSelectPoint>(); Root.AddComponent<ShareSendPinList>().PUI = Pins; Root.AddComponent<ShareShowAsset>();
        Root.AddComponent<ShareSortCamera>().Roaming = Roaming; Root.AddComponent<ShareSubCamPanelMove>().SubCamPanel = SubCams; Root.AddComponent<ShareSubCamResize>().Roaming = Roaming;
        Root.AddComponent<ShareToggleViewMode>().SCU = SubCams; Root.AddComponent<ShareURL>().PopupText = TextPopup;
        Root.AddComponent<ShareUpdateAllSubCameras>().RC = Roaming; Root.AddComponent<ShareUpdateCamera>(); Root.AddComponent<ShareVisionMode>();
        Root.AddComponent<ShareWaitForClick>();

        ChatWindow.SetActive(true);
        return Con;
    }

    // What the shares act on, built once per scene: the main camera on its orbit rig with the mouse UI
    // and the asset window it opens (value rows, scrollbar), the DataCore (scripts, properties, live
    // data), the sub-cameras and their panel, the icon toolbar, the building's levels and the pins.
    public static void BuildPanels()
    {
        if (Camera.main != null)
            return;
        GameObject Rig = new GameObject("Camera Rig");
        Rig.AddComponent<OrbitalCamera>();
        GameObject Cam = Node("Main Camera", Rig.transform);
        Cam.tag = "MainCamera";
        Cam.AddComponent<Camera>();
        GameObject Info = Node("InfoPanel", null);
        NewUIMode Mode = Info.AddComponent<NewUIMode>();
        Mode.Values = Node("Values", Info.transform);
        Mode.Values.AddComponent<UIItemSelect>();
        Node("Scrollbar", Info.transform).AddComponent<Scrollbar>();
        Info.SetActive(false);
        Cam.AddComponent<VEMouseUI>().InfoPanel = Info;

        GameObject Core = DataCore.GetCore();
        Core.AddComponent<InteractionSystem>();
        Core.AddComponent<ScriptQueue>();
        Core.AddComponent<DynamicServerSource>();

        RoamingCameras Roaming = Node("SubCameras", null).AddComponent<RoamingCameras>();
        SubCameraUI SubCams = Node("SubCamPanel", null).AddComponent<SubCameraUI>();
        SubCams.Roaming = Roaming;
        Node("Controls", SubCams.transform);
        IconToolbar Bar = Node("Toolbar", null).AddComponent<IconToolbar>();
        Node("pip", Bar.transform).AddComponent<Toggle>().isOn = false;
        Node("Building", null).AddComponent<LevelUI>();
        Node("Pins", null).AddComponent<PinnedUI>();
    }

    static T One<T>() where T : Object
    {
        return Object.FindObjectsOfType<T>()[0];
    }

    static GameObject Node(string name, Transform parent)
    {
        GameObject G = new GameObject(name);
        G.AddComponent<RectTransform>();
        if (parent != null)
            G.transform.SetParent(parent, false);
        return G;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text T = Node(name, parent).AddComponent<Text>();
        T.text = text;
        return T;
    }

    // An inactive row that the code clones
    static GameObject Template(string name, Transform parent)
    {
        GameObject Row = Node(name, parent);
        Label("Label", Row.transform, "");
        Row.SetActive(false);
        return Row;
    }

    static GameObject ChatRow(string name, Transform parent, string body)
    {
        GameObject Row = Template(name, parent);
        Row.transform.GetChild(0).name = "Name";
        Label("Time", Row.transform, "");
        Label(body, Row.transform, "");
        return Row;
    }
}
