using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ColabClient;

// The scene's collaboration singleton: owns the connection, the group/contact lists, the chat and the shares
public class CollabConnection : MonoBehaviour
{
    public static CollabConnection Instance;

    // Collaboration server
    public string ServerHost = "127.0.0.1";
    public int ServerPort = 6502;
    public string Username = "User";

    public TextChatSession TextChat;
    public GameObject SharePanel;
    // Inactive template rows, cloned beside themselves
    public GameObject ShareButtonPrefab;
    public GameObject GroupPrefab;
    public GameObject ContactPrefab;
    // Hidden while a panel covers them (OverlayDisabler)
    public GameObject[] Overlays = new GameObject[0];

    public int ChannelID = 0;
    public int BroadcasterID = -1;
    public bool IsBroadcasting = false;

    // Voice is decoded as Speex ultra-wideband, into a 10 s loop
    private const int VoiceRate = 32000;
    private const int VoiceLength = VoiceRate * 10;

    private UnityCollabClient Client = new UnityCollabClient();
    private int ShareTarget = -1;
    private List<GameObject> ListRows = new List<GameObject>();
    private List<GameObject> ShareButtons = new List<GameObject>();
    private Dictionary<int, AudioSource> Voices = new Dictionary<int, AudioSource>();
    private Dictionary<int, int> VoiceWrites = new Dictionary<int, int>();
    // The view last broadcast (none yet: no rotation equals the zero quaternion)
    private Vector3 SentPosition;
    private Quaternion SentRotation;

    void OnEnable()
    {
        Instance = this;
    }

    void Start()
    {
        Client.Con = this;
        try
        {
            Client.Connect(ServerHost, ServerPort, Username);
        }
        catch (Exception e)
        {
            Debug.LogError("Unable to connect to the collaboration server " + ServerHost + ":" + ServerPort + ": " + e.Message);
        }
    }

    // Events read on the socket thread reach the scene here; a broadcaster sends its view whenever it moves
    void Update()
    {
        Client.Process();
        if (!IsBroadcasting)
            return;
        Transform Cam = Camera.main.transform;
        if (Cam.position != SentPosition || Cam.rotation != SentRotation)
        {
            SentPosition = Cam.position;
            SentRotation = Cam.rotation;
            IShareHandler H = FindHandler("UPDATECAMERA");
            SendTextMessageToGroup(ShareMessage(H.ShareCommand, H.GetPayload()), -1);
        }
    }

    void OnDestroy()
    {
        Client.Disconnect();
    }

    public void HasConnected()
    {
        Debug.Log("Connected to the collaboration server " + ServerHost + ":" + ServerPort + " as " + Username);
    }

    public static int GetSessionID()
    {
        return Instance.Client.Session;
    }

    public static List<string> GetUserNameList()
    {
        List<string> Names = new List<string>();
        foreach (User U in Instance.Client.Users.Values)
            Names.Add(U.Name);
        return Names;
    }

    public static int GetUserIDFromName(string name)
    {
        foreach (User U in Instance.Client.Users.Values)
            if (U.Name == name)
                return (int)U.Session;
        return -1;
    }

    public string ChannelName()
    {
        Channel C;
        return Client.Channels.TryGetValue((uint)ChannelID, out C) ? C.Name : string.Empty;
    }

    // Rebuilds the group and contact rows and follows this user's channel
    public void UpdateChannelList()
    {
        foreach (GameObject Row in ListRows)
            Destroy(Row);
        ListRows.Clear();

        int i = 0;
        foreach (Channel C in Client.Channels.Values)
        {
            GameObject Row = AddRow(GroupPrefab, C.Name, i++);
            UICollabJoinGroup Join = Row.GetComponent<UICollabJoinGroup>();
            Join.Connection = this;
            Join.GroupID = (int)C.ID;
            ListRows.Add(Row);
        }
        i = 0;
        foreach (User U in Client.Users.Values)
        {
            if (U.Session == Client.Session)
            {
                ChannelID = (int)U.ChannelId;
                continue;
            }
            GameObject Row = AddRow(ContactPrefab, U.Name, i++);
            CollabContactUI Contact = Row.GetComponent<CollabContactUI>();
            Contact.Collab = this;
            Contact.SessionID = (int)U.Session;
            Contact.Name = U.Name;
            ListRows.Add(Row);
        }
        TextChat.UpdateChanges();
    }

    public static void AddGroup(string name)
    {
        Instance.Client.CreateChannel(name);
    }

    // The chat writes to the group again (MessageWith set it to one user)
    public void JoinGroup(int group)
    {
        Client.JoinChannel(group);
        TextChat.UserID = -1;
        TextChat.GroupID = group;
    }

    // Opens the chat with one user only
    public void MessageWith(int session)
    {
        TextChat.UserID = session;
        TextChat.GroupID = -1;
        TextChat.gameObject.SetActive(true);
    }

    // Offers every share; the ones for a user go to this one
    public void ShareWith(int session)
    {
        ShareTarget = session;
        SharePanel.SetActive(true);
        if (ShareButtons.Count == 0)
        {
            foreach (IShareHandler H in ShareHandlers())
            {
                GameObject B = AddRow(ShareButtonPrefab, H.ShareName(), ShareButtons.Count);
                UIShareAction Action = B.GetComponent<UIShareAction>();
                Action.Handle = H;
                Action.Connection = this;
                B.GetComponent<Button>().onClick.AddListener(Action.Share);
                ShareButtons.Add(B);
            }
        }
    }

    public void CloseAllTabs()
    {
        SharePanel.SetActive(false);
        TextChat.gameObject.SetActive(false);
    }

    public void DisableOverlays()
    {
        foreach (GameObject O in Overlays)
            O.SetActive(false);
    }

    public void EnableOverlays()
    {
        foreach (GameObject O in Overlays)
            O.SetActive(true);
    }

    public void SendTextMessageToUser(string msg, int user)
    {
        Client.SendTextMessage(msg, user, -1);
    }

    // group -1 = the channel this user is in
    public void SendTextMessageToGroup(string msg, int group)
    {
        Client.SendTextMessage(msg, -1, group < 0 ? ChannelID : group);
    }

    // Shares travel as "SHARE^<ShareCommand>^<payload>"; handlers that put their command in front of
    // the payload themselves have it taken off, so the receiver always gets the bare payload.
    public void SendShare(IShareHandler h)
    {
        string Payload = h.GetPayload();
        // a URL share opens its popup here and sends itself (ShareURL.HandleText), as does a share
        // whose popup picks its payload (null: ShareAskBroadcast.HandleList)
        if (h.GetShareType() == IShareType.URL || Payload == null)
            return;
        string Msg = ShareMessage(h.ShareCommand, Payload);
        if (h.GetShareType() == IShareType.User && ShareTarget >= 0)
            SendTextMessageToUser(Msg, ShareTarget);
        else
            SendTextMessageToGroup(Msg, -1);
    }

    private static string ShareMessage(string command, string payload)
    {
        if (payload.StartsWith(command + "^"))
            payload = payload.Substring(command.Length + 1);
        return "SHARE^" + command + "^" + payload;
    }

    // A share arrives as "SHARE^CMD^payload" or "CMD^payload" (e.g. CONFIRMBROADCAST); anything else is chat
    public void TextMessageArrived(string msg, int from)
    {
        User Sender;
        string Name = Client.Users.TryGetValue((uint)from, out Sender) ? Sender.Name : from.ToString();

        string Body = msg.StartsWith("SHARE^") ? msg.Substring(6) : msg;
        int Sep = Body.IndexOf('^');
        IShareHandler H = Sep > 0 ? FindHandler(Body.Substring(0, Sep)) : null;
        // the broadcaster this user follows is followed at once
        if (H != null && from == BroadcasterID)
        {
            H.HandleShare(Body.Substring(Sep + 1));
            return;
        }
        // a line gets its texts only while the chat window is open
        TextChat.gameObject.SetActive(true);
        if (H != null)
        {
            ShareQueueItem SQI = new ShareQueueItem();
            SQI.Handler = H;
            SQI.Payload = Body.Substring(Sep + 1);
            SQI.Username = Name;
            SQI.Action = H.ActionName(Name);
            SQI.CloseOnAccept = H.CloseOnAccept();
            TextChat.AddShareLine(SQI);
        }
        else if (Client.TextToChannel)
            TextChat.NewMessageFromGroup(msg, Name, ChannelID);
        else
            TextChat.NewMessageFromUser(msg, Name, from);
    }

    // One looping clip and source per speaker; a speaker's frames are written one after another from the first offset
    public void BufferAudioData(float[] data, int offset, int speaker)
    {
        AudioSource Src;
        if (!Voices.TryGetValue(speaker, out Src))
        {
            GameObject Voice = new GameObject("Voice " + speaker);
            Voice.transform.SetParent(transform, false);
            Src = Voice.AddComponent<AudioSource>();
            Src.clip = AudioClip.Create("Voice " + speaker, VoiceLength, 1, VoiceRate, false);
            Src.loop = true;
            Voices[speaker] = Src;
            VoiceWrites[speaker] = offset;
        }
        Src.clip.SetData(data, VoiceWrites[speaker]);
        VoiceWrites[speaker] = (VoiceWrites[speaker] + data.Length) % VoiceLength;
        if (!Src.isPlaying)
            Src.Play();
    }

    public void StopSpeaking(int speaker)
    {
        AudioSource Src;
        if (Voices.TryGetValue(speaker, out Src))
        {
            Destroy(Src.gameObject);
            Voices.Remove(speaker);
            VoiceWrites.Remove(speaker);
        }
    }

    private List<IShareHandler> ShareHandlers()
    {
        List<IShareHandler> Handlers = new List<IShareHandler>();
        foreach (MonoBehaviour M in GetComponentsInChildren<MonoBehaviour>())
            if (M is IShareHandler)
                Handlers.Add((IShareHandler)M);
        return Handlers;
    }

    private IShareHandler FindHandler(string command)
    {
        foreach (IShareHandler H in ShareHandlers())
            if (H.ShareCommand == command)
                return H;
        return null;
    }

    private GameObject AddRow(GameObject prefab, string label, int index)
    {
        GameObject Row = Instantiate(prefab);
        Row.transform.SetParent(prefab.transform.parent, false);
        Row.SetActive(true);
        RectTransform Pos = prefab.GetComponent<RectTransform>();
        Row.GetComponent<RectTransform>().anchoredPosition = new Vector2(Pos.anchoredPosition.x, Pos.anchoredPosition.y - 30 * index);
        Row.GetComponentInChildren<Text>().text = label;
        return Row;
    }

    public class ShareQueueItem
    {
        public IShareHandler Handler;
        public string Payload;
        public string Username;
        public string Action;
        public bool CloseOnAccept;
    }
}
