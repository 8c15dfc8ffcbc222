/*
 * Builds the collaboration panel under one root that holds the CollabConnection and all the share
 * handler components, and sets up the row templates, popups, group handler and chat window the
 * connection uses. BuildPanels runs first and skips itself once a main camera exists, so the
 * shared panels are created once; the One<T> lookups near the end then find those panels. Rows
 * made with Template stay inactive, and the chat window is set up while inactive and switched on
 * last.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Nodes;

// Builds what a scene holds for the collaboration panel, with the fields wired as the scene would
public static class CollabScene
{
    public static CollabConnection Build(string host, int port, string username)
    {
        // Must run before the One<T> lookups below, which take element 0 of FindObjectsOfType and
        // throw IndexOutOfRangeException when no such object exists.
        BuildPanels();
        // The username is appended to the root name, e.g. "u1" gives "Collaboration u1".
        GameObject Root = Node("Collaboration " + username);
        // Because the root has a RectTransform, every Node made under it gets one too and becomes
        // a UI node.
        Root.AddComponent<RectTransform>();
        CollabConnection Con = Root.AddComponent<CollabConnection>();
        Con.ServerHost = host;
        Con.ServerPort = port;
        Con.Username = username;
        // Overlays is a one-element array holding an empty child node.
        Con.Overlays = new GameObject[] { Node("Overlay", Root) };

        // The rows' buttons call the row's own component, as a prefab's bound events do in its copies
        Con.GroupPrefab = Template("GroupRow", Node("Groups", Root));
        // Template has already deactivated the row, so the Button and UICollabJoinGroup added here
        // stay dormant until a clone is activated.
        Con.GroupPrefab.AddComponent<Button>().onClick.AddListener(Con.GroupPrefab.AddComponent<UICollabJoinGroup>().JoinGroup);
        Con.ContactPrefab = Template("ContactRow", Node("Contacts", Root));
        CollabContactUI Contact = Con.ContactPrefab.AddComponent<CollabContactUI>();
        // Both child buttons call into the single CollabContactUI on the contact row.
        Button("Message", Con.ContactPrefab, "Message", Contact.MessageUser);
        Button("Share", Con.ContactPrefab, "Share", Contact.ShareWithUser);
        Con.SharePanel = Node("SharePanel", Root);
        Con.ShareButtonPrefab = Template("ShareButton", Con.SharePanel);
        Con.ShareButtonPrefab.AddComponent<Button>();
        Con.ShareButtonPrefab.AddComponent<UIShareAction>();
        // The share panel starts hidden, and its button template is already inactive from
        // Template.
        Con.SharePanel.SetActive(false);

        // Popups, each with the children it looks up by name
        PopupTextEntry TextPopup = Node<PopupTextEntry>("TextPopup", Root);
        Label("Prompt", TextPopup.gameObject, "");
        Node<InputField>("Input", TextPopup.gameObject);
        // As with Nodes.Button, each button's caption sits in a child named "Text".
        Label("Text", Node<Button>("OK", TextPopup.gameObject).gameObject, "OK");
        PopupConfirm Confirm = Node<PopupConfirm>("ConfirmPopup", Root);
        Label("Message", Confirm.gameObject, "");
        Label("Text", Node<Button>("OK", Confirm.gameObject).gameObject, "Yes");
        Label("Text", Node<Button>("Cancel", Confirm.gameObject).gameObject, "Cancel");
        PopupListMenu ListPopup = Node<PopupListMenu>("ListPopup", Root);
        Label("Title", ListPopup.gameObject, "");
        // The popups are hidden only after all their children exist.
        TextPopup.gameObject.SetActive(false);
        Confirm.gameObject.SetActive(false);
        ListPopup.gameObject.SetActive(false);

        GroupHandler Groups = Node<GroupHandler>("NewGroup", Root);
        Groups.CollabUI = Con;
        Groups.PopupText = TextPopup;
        Groups.PopupConf = Confirm;
        // The handler receives the connection and both popups before its button is bound to
        // OnClick.
        Button("NewGroupButton", Groups.gameObject, "New Group", Groups.OnClick);

        // The chat window is wired while inactive: its OnEnable reads the fields
        GameObject ChatWindow = Node("Chat", Root, false);
        TextChatSession Chat = ChatWindow.AddComponent<TextChatSession>();
        ChatWindow.AddComponent<OverlayDisabler>();
        Con.TextChat = Chat;
        Chat.Connection = Con;
        Chat.GroupID = 0;
        Chat.LogList = Node("Log", ChatWindow);
        Chat.LogList.AddComponent<ScrollRect>();
        GameObject Content = Node("Content", Chat.LogList);
        // Incoming and outgoing rows end up with children Name, Time and Message; the share row
        // has Name, Time and Action, plus the Confirm label added next.
        Chat.IncomingPrefab = ChatRow("Incoming", Content, "Message");
        Chat.OutgoingPrefab = ChatRow("Outgoing", Content, "Message");
        Chat.IncomingSharePrefab = ChatRow("IncomingShare", Content, "Action");
        Label("Confirm", Chat.IncomingSharePrefab, "Left click to accept, right click to dismiss");
        MessageShareData Share = Chat.IncomingSharePrefab.AddComponent<MessageShareData>();
        Share.CollabUI = Con;
        Share.TextChatUI = Chat;
        // An EventTrigger with PointerEnter and PointerExit entries calls the share data's mouse
        // handlers.
        Hover(Chat.IncomingSharePrefab, Share.OnMouseEnterUI, Share.OnMouseExitUI);
        Chat.Field = Node<InputField>("Field", ChatWindow);
        // The edited text is discarded, and ending an edit makes the same SendTextMessage call as
        // the Send button.
        Chat.Field.onEndEdit.AddListener(text => Chat.SendTextMessage());
        Button("Send", ChatWindow, "Send", Chat.SendTextMessage);
        Chat.UsernameText = Label("Username", ChatWindow, "");
        Chat.MessagePlaceholder = Label("Placeholder", ChatWindow, "");
        // the sounds are blank placeholders
        Chat.MessageSent = AudioClip.Create("MessageSent", 1, 1, 44100, false);
        Chat.MessageNotification = AudioClip.Create("MessageNotification", 1, 1, 44100, false);

        // The share handlers sit beside the connection, which finds them by their ShareCommand
        RoamingCameras Roaming = One<RoamingCameras>();
        SubCameraUI SubCams = One<SubCameraUI>();
        PinnedUI Pins = One<PinnedUI>();
        LevelUI Levels = One<LevelUI>();
        // Every share handler is a component on the root itself, and some also get references to
        // the panels found above.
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

        // Activating the window now runs its OnEnable only after every field above has been set.
        ChatWindow.SetActive(true);
        return Con;
    }

    // What the shares act on, built once per scene: the event system, the main camera on its orbit rig with the mouse UI
    // and the asset window it opens (value rows, scrollbar), the DataCore (scripts, properties, live
    // data), the sub-cameras and their panel, the icon toolbar, the building's levels and the pins.
    public static void BuildPanels()
    {
        // A MainCamera-tagged camera from an earlier call, or from elsewhere in the scene, makes
        // this whole method return without building anything.
        if (Camera.main != null)
            return;
        Node<EventSystem>("EventSystem");
        GameObject Rig = Node("Camera Rig");
        Rig.AddComponent<OrbitalCamera>();
        GameObject Cam = Node("Main Camera", Rig);
        // This tag is what lets Camera.main find the camera, which is also the check at the top on
        // later calls.
        Cam.tag = "MainCamera";
        Cam.AddComponent<Camera>();
        // The info panel is an inactive root with a RectTransform added, so Values and Scrollbar
        // become UI nodes under it.
        GameObject Info = Node("InfoPanel", null, false);
        Info.AddComponent<RectTransform>();
        NewUIMode Mode = Info.AddComponent<NewUIMode>();
        Mode.Values = Node("Values", Info);
        Mode.Values.AddComponent<UIItemSelect>();
        Node<Scrollbar>("Scrollbar", Info);
        // The mouse UI on the main camera holds the info panel it opens.
        Cam.AddComponent<VEMouseUI>().InfoPanel = Info;

        // The three services are added to whatever object GetCore returns; the camera check above
        // keeps them from being added twice.
        GameObject Core = DataCore.GetCore();
        Core.AddComponent<InteractionSystem>();
        Core.AddComponent<ScriptQueue>();
        Core.AddComponent<DynamicServerSource>();

        RoamingCameras Roaming = Node<RoamingCameras>("SubCameras");
        SubCameraUI SubCams = Node<SubCameraUI>("SubCamPanel");
        SubCams.gameObject.AddComponent<RectTransform>();
        SubCams.Roaming = Roaming;
        Node("Controls", SubCams.gameObject);
        IconToolbar Bar = Node<IconToolbar>("Toolbar");
        // The "pip" toggle starts switched off.
        Node<Toggle>("pip", Bar.gameObject).isOn = false;
        Node<LevelUI>("Building");
        Node<PinnedUI>("Pins");
    }

    static T One<T>() where T : Object
    {
        // Throws when no object of type T exists.
        return Object.FindObjectsOfType<T>()[0];
    }

    // An inactive row that the code clones
    static GameObject Template(string name, GameObject parent)
    {
        // The row's first child is the "Label" text, which ChatRow renames.
        GameObject Row = Node(name, parent);
        Label("Label", Row, "");
        // Deactivating the row keeps the template from showing and from running its components;
        // only clones that the code activates do so.
        Row.SetActive(false);
        return Row;
    }

    static GameObject ChatRow(string name, GameObject parent, string body)
    {
        GameObject Row = Template(name, parent);
        // Child 0 is the "Label" that Template added, renamed here to "Name".
        Row.transform.GetChild(0).name = "Name";
        Label("Time", Row, "");
        Label(body, Row, "");
        return Row;
    }
}
