/*
 * Drives a chat panel: incoming messages, local echoes and share offers are each instantiated from
 * a prefab and stacked downward in one scroll list. A running offset, ypos, holds where the next
 * entry goes, and each entry's height is kept in ChatObjects so UpdateChatObjects can restack them
 * after a removal. After each add the scroll content is grown to fit and the view is scrolled to
 * the bottom. Notification sounds play through an AudioSource on the main camera, found or added
 * on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextChatSession : MonoBehaviour {

    public CollabConnection Connection;
    public GameObject LogList;
    public GameObject IncomingPrefab;
    public GameObject IncomingSharePrefab;
    public GameObject OutgoingPrefab;
    public InputField Field;
    public AudioClip MessageNotification, MessageSent;
    public Text UsernameText;

    /// <summary>
    /// Distance below the prefab's anchored position at which the next entry is placed; it grows
    /// with every added entry.
    /// </summary>
    private float ypos = 0;

    /// <summary>
    /// Entries in display order; each holds its height without the spacing, which UpdateChatObjects
    /// adds back.
    /// </summary>
    private List<ChatObject> ChatObjects = new List<ChatObject>();

    public Text MessagePlaceholder;

    private AudioSource Src = null;
    /// <summary>
    /// A value of -1 disables sending to that target; SendTextMessage can send to the user, the
    /// group, or both.
    /// </summary>
    public int UserID = -1;
    public int GroupID = -1;

    /// <summary>
    /// LoadBase replays whatever this list holds when the component starts.
    /// </summary>
    private List<LoggedMessage> Messages = new List<LoggedMessage>();

    private void OnEnable() {
        UsernameText.text = CollabConnection.Instance.Username;
    }

    private void Start() {
        LoadBase();
    }

    private void Update() {

    }

    /// <summary>
    /// Cached after the first call; reuses the main camera's AudioSource or adds one when the
    /// camera has none.
    /// </summary>
    private AudioSource GetAudioSource() {
        if (Src == null) {
            Src = Camera.main.GetComponent<AudioSource>();
            if (Src == null) {
                Src = Camera.main.gameObject.AddComponent<AudioSource>();
            }
        }
        return Src;
    }

    public void NewMessageFromUser(string S, string Name, int ID) {
        LoggedMessage LM = new LoggedMessage();
        // A non-negative ID makes AddLine use IncomingPrefab.
        LM.SourceID = ID;
        LM.SourceName = Name;
        LM.Content = S;
        LM.Stamp = DateTime.Now;
        AddLine(LM, true);
        AudioSource AS = GetAudioSource();
        // A sound already playing is left alone, so a burst of messages does not restart it.
        if (!AS.isPlaying) {
            AS.clip = MessageNotification;
            AS.loop = false;
            AS.Play();
        }
    }

    public void NewMessageFromGroup(string S, string Name, int ID) {
        LoggedMessage LM = new LoggedMessage();
        // The ID is negated, so for a positive group ID AddLine's sign test picks OutgoingPrefab;
        // an ID of 0 stays on the incoming branch.
        LM.SourceID = -ID;
        LM.SourceName = Name;
        LM.Content = S;
        LM.Stamp = DateTime.Now;
        AddLine(LM, true);
        AudioSource AS = GetAudioSource();
        if (!AS.isPlaying) {
            AS.clip = MessageNotification;
            AS.loop = false;
            AS.Play();
        }
    }
    /// <summary>
    /// Adds a share offer from SQI with its own layout: the height starts at 15 and grows by the
    /// Action and Confirm text heights. With Action 40 and Confirm 20 (in that child order) the
    /// Action rect is 55 tall, the row is 135, the stored height is 105, and ypos grows by 135,
    /// which matches the 105 + 30 UpdateChatObjects adds.
    /// </summary>
    public void AddShareLine(CollabConnection.ShareQueueItem SQI, bool AutoSize = true) {
        ChatObject B = new ChatObject();
        GameObject TextObject = Instantiate(IncomingSharePrefab);
        TextObject.SetActive(true);
        B.Object = TextObject;
        // Parenting with worldPositionStays false keeps the prefab's local layout, and sharing the
        // prefab's parent puts the entry in the same list.
        TextObject.transform.SetParent(IncomingSharePrefab.transform.parent, false);
        RectTransform IncomingRT = IncomingSharePrefab.GetComponent<RectTransform>();
        RectTransform TextObjectRT = TextObject.GetComponent<RectTransform>();
        TextObjectRT.anchoredPosition = new Vector2(IncomingRT.anchoredPosition.x, IncomingRT.anchoredPosition.y - ypos);
        B.RT = TextObjectRT;

        float YSize = 15;
        Text[] TextObjects = TextObject.GetComponentsInChildren<Text>();
        foreach (Text T in TextObjects) {
            if (T.gameObject.name == "Name") {
                T.text = SQI.Username;
            } else if (T.gameObject.name == "Time") {
                T.text = DateTime.Now.ToString();
            } else if (T.gameObject.name == "Action") {
                T.text = SQI.Action;
                // The Action rect is sized to the running total, so it includes Confirm's height
                // only if Confirm comes earlier among the children.
                YSize += T.preferredHeight;
                RectTransform R = T.gameObject.GetComponent<RectTransform>();
                R.sizeDelta = new Vector2(R.sizeDelta.x, YSize);
            } else if (T.gameObject.name == "Confirm") {
                YSize += T.preferredHeight;
            }
        }
        TextObjectRT.sizeDelta = new Vector2(TextObjectRT.sizeDelta.x, YSize + 60);
        B.height = YSize + 30;
        ypos += 60 + YSize;

        // The prefab must carry MessageShareData, which receives the queued share and its
        // close-on-accept flag.
        MessageShareData MSD = TextObject.GetComponent<MessageShareData>();
        MSD.ShareData = SQI;
        MSD.CloseOnAccept = SQI.CloseOnAccept;
        ChatObjects.Add(B);

        if (AutoSize) {
            RectTransform ViewArea = LogList.transform.GetChild(0).gameObject.GetComponent<RectTransform>();
            // The content height only grows, never shrinks, leaving a 40-unit margin below the
            // last entry.
            ViewArea.sizeDelta = new Vector2(ViewArea.sizeDelta.x, Mathf.Max(ViewArea.sizeDelta.y, ypos + 40));
        }
        // In a ScrollRect a vertical normalized position of 0 is the bottom, so the newest entry
        // is shown.
        LogList.GetComponent<ScrollRect>().normalizedPosition = new Vector2(1, 0);
    }

    /// <summary>
    /// The sign of SourceID picks the prefab: zero or above uses IncomingPrefab, below zero uses
    /// OutgoingPrefab. Any child Text not named "Name" or "Time" receives the content.
    /// </summary>
    private void AddLine(LoggedMessage LM, bool AutoSize = true) {
        ChatObject B = new ChatObject();
        if (LM.SourceID >= 0) {
            GameObject TextObject = Instantiate(IncomingPrefab);
            B.Object = TextObject;
            TextObject.SetActive(true);
            TextObject.transform.SetParent(IncomingPrefab.transform.parent, false);
            RectTransform IncomingRT = IncomingPrefab.GetComponent<RectTransform>();
            RectTransform TextObjectRT = TextObject.GetComponent<RectTransform>();
            TextObjectRT.anchoredPosition = new Vector2(IncomingRT.anchoredPosition.x, IncomingRT.anchoredPosition.y - ypos);
            B.RT = TextObjectRT;

            float YSize = 15;
            Text[] TextObjects = TextObject.GetComponentsInChildren<Text>();
            foreach (Text T in TextObjects) {
                if (T.gameObject.name == "Name") {
                    T.text = LM.SourceName;
                } else if (T.gameObject.name == "Time") {
                    T.text = LM.Stamp.ToString();
                } else {
                    T.text = LM.Content;
                    // The height is replaced, not added to, by the content text's preferred
                    // height; the starting 15 is kept only if no content text exists. With a
                    // preferred height of 20, the row is 50 tall and ypos grows by 50.
                    YSize = T.preferredHeight;
                    RectTransform R = T.gameObject.GetComponent<RectTransform>();
                    R.sizeDelta = new Vector2(R.sizeDelta.x, YSize);
                }
            }
            TextObjectRT.sizeDelta = new Vector2(TextObjectRT.sizeDelta.x, YSize + 30);
            B.height = YSize;
            ypos += 30 + YSize;
        } else {

            GameObject TextObject = Instantiate(OutgoingPrefab);
            B.Object = TextObject;
            TextObject.SetActive(true);
            // Outgoing entries use IncomingPrefab's parent and anchored position, so both kinds
            // stack in one column.
            TextObject.transform.SetParent(IncomingPrefab.transform.parent,false);
            RectTransform IncomingRT = IncomingPrefab.GetComponent<RectTransform>();
            RectTransform TextObjectRT = TextObject.GetComponent<RectTransform>();
            TextObjectRT.anchoredPosition = new Vector2(IncomingRT.anchoredPosition.x, IncomingRT.anchoredPosition.y-ypos);
            B.RT = TextObjectRT;

            float YSize = 15;
            Text[] TextObjects = TextObject.GetComponentsInChildren<Text>();
            foreach (Text T in TextObjects) {
                if (T.gameObject.name == "Name") {
                    T.text = LM.SourceName;
                } else if (T.gameObject.name == "Time") {
                    T.text = LM.Stamp.ToString();
                } else {
                    T.text = LM.Content;
                    YSize = T.preferredHeight;
                    RectTransform R = T.gameObject.GetComponent<RectTransform>();
                    R.sizeDelta = new Vector2(R.sizeDelta.x, YSize);
                }
            }
            TextObjectRT.sizeDelta = new Vector2(TextObjectRT.sizeDelta.x, YSize + 30);
            B.height = YSize;
            ypos += 30 + YSize;

        }
        ChatObjects.Add(B);

        if (AutoSize) {
            RectTransform ViewArea = LogList.transform.GetChild(0).gameObject.GetComponent<RectTransform>();
            ViewArea.sizeDelta = new Vector2(ViewArea.sizeDelta.x, Mathf.Max(ViewArea.sizeDelta.y, ypos + 40));
        }
        ScrollRect R2 = LogList.GetComponent<ScrollRect>();
        R2.normalizedPosition = new Vector2(1, 0);
        // Refreshes the input placeholder after every line, so it follows channel changes.
        UpdateChanges();
    }

    /// <summary>
    /// Only drops the entry from the layout list; the GameObject is not destroyed and nothing moves
    /// until UpdateChatObjects runs. An unknown object gives a null lookup, and removing it changes
    /// nothing.
    /// </summary>
    public void RemoveChatObject(GameObject ChatOb) {
        ChatObject CO = ChatObjects.Find(x => x.Object == ChatOb);
        ChatObjects.Remove(CO);
        return;
    }

    /// <summary>
    /// Rebuilds ypos from zero and repositions every remaining entry using its stored height plus
    /// 30; the content area is not resized.
    /// </summary>
    public void UpdateChatObjects() {
        ypos = 0;
        RectTransform RT = IncomingPrefab.GetComponent<RectTransform>();
        foreach (ChatObject CO in ChatObjects) {
            CO.RT.anchoredPosition = new Vector2(RT.anchoredPosition.x, RT.anchoredPosition.y - ypos);
            ypos += CO.height + 30;
        }
    }

    public void UpdateChanges() {
        string Channel = Connection.ChannelName();
        // ChannelID 2 is labelled "Everyone" instead of using ChannelName().
        if (Connection.ChannelID == 2) {
            Channel = "Everyone";
        }
        MessagePlaceholder.text = "Message To " + Channel + "...";
    }

    /// <summary>
    /// Each replayed line is added without resizing; the content area is resized and scrolled to
    /// the bottom once at the end.
    /// </summary>
    private void LoadBase() {
        foreach (LoggedMessage LM in Messages) {
            AddLine(LM, false);
        }
        RectTransform ViewArea = LogList.transform.GetChild(0).gameObject.GetComponent<RectTransform>();
        ViewArea.sizeDelta = new Vector2(ViewArea.sizeDelta.x, Mathf.Max(ViewArea.sizeDelta.y, ypos + 40));
        ScrollRect R = LogList.GetComponent<ScrollRect>();
        R.normalizedPosition = new Vector2(1, 0);
    }

    public void ProcessButton() {

    }

    public void SendTextMessage() {
        string S = Field.text;
        // Empty or whitespace-only input is ignored and the field is left as it is.
        if (S.Trim() == string.Empty) {
            return;
        }
        if (UserID >= 0) {
            Connection.SendTextMessageToUser(S, UserID);
        }
        if (GroupID >= 0) {
            // GroupID only gates the send; the message goes to the connection's current ChannelID.
            Connection.SendTextMessageToGroup(S, Connection.ChannelID);
        }

        Field.text = string.Empty;
        //Add to the end of the list
        LoggedMessage LM = new LoggedMessage();
        // SourceID -1 sends the local echo through the outgoing-prefab branch of AddLine.
        LM.SourceID = -1;
        LM.SourceName = "You";
        LM.Content = S;
        LM.Stamp = DateTime.Now;
        AddLine(LM, true);
        //Play a message sound
        AudioSource AS = GetAudioSource();
        if (!AS.isPlaying) {
            AS.clip = MessageSent;
            AS.loop = false;
            AS.Play();
        }
    }

    /// <summary>
    /// Layout record for one displayed entry; height excludes the 30-unit gap added when
    /// restacking.
    /// </summary>
    private class ChatObject {
        public GameObject Object;
        public float height;
        public RectTransform RT;
    }

    /// <summary>
    /// One chat line; the sign of SourceID decides which prefab AddLine uses.
    /// </summary>
    private class LoggedMessage {
        public string SourceName;
        public int SourceID;
        public DateTime Stamp;
        public string Content;
    }
}
