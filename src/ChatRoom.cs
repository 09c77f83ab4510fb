/*
 * Drives one chat panel: it picks a channel by room type (global, country, club or the current
 * network game room), turns input on or off with the chat client's connection state, and fills a
 * ChatView with cached or newly received messages. OnEnable subscribes to four static ChatManager
 * events and either asks ChatManager to reconnect or starts the Init coroutine; OnDisable removes
 * the same four handlers, so the two lists must stay matched. Init sets selectedChannelName and
 * the button art, then LoadChat reads that channel from ChatManager.Instance.chatMsgs. Update
 * re-checks the connection every six seconds, and OnGlobal, OnLocal and OnGame switch rooms by
 * rerunning Init.
 */
using ExitGames.Client.Photon.Chat;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake overwrites the static Instance, so with several panels alive only the one that woke last
/// is reachable through it.
/// </summary>
public class ChatRoom : MonoBehaviour
{
    /// <summary>
    /// Init maps Global and Local to fixed channel names without joining, while Club and Game join
    /// a channel named after the club or the network room.
    /// </summary>
    public enum RoomType
    {
        Global,
        Club,
        Local,
        Game, 
    }
    /// <summary>
    /// Read by Init to choose the channel, and compared by the room switch methods so that picking
    /// the current room again does nothing.
    /// </summary>
    public RoomType roomType;
    public UIInput userInput;
    public UILabel connectedLabel;
    public UILabel notConnectedLabel;
    public UIButtonMessageParam sendButton;
    /// <summary>
    /// Target of sends and the filter for incoming messages; the Club branch of Init leaves it
    /// unchanged when no active club is found.
    /// </summary>
    public string selectedChannelName;
    public UILabelDynamic currentChatLabel;
    public GameObject pmBtn;
    public GameObject muteBtn;
    public GameObject inviteButton;
    private GameObject global;
    private GameObject local;
    private GameObject onAr;
    private GameObject onEn;
    /// <summary>
    /// Static, so it carries over between panel instances; passed to ChatView for received messages
    /// and used by the room switch methods to choose OnAR or OnEN.
    /// </summary>
    static LanguageCode lastSelectedLanguage = LanguageCode.EN;
    /// <summary>
    /// Set by Init in the Global, Local and Game branches, but not in the Club branch.
    /// </summary>
    static RoomType lastSelectedRoom = RoomType.Global;
    /// <summary>
    /// Filled with the network room name when a channel subscription completes while in a room.
    /// </summary>
    string photonRoomName;
    #region Singleton
    public static ChatRoom Instance;
    #endregion

    /// <summary>
    /// Both status labels start hidden until SetState shows the one that matches the connection.
    /// </summary>
    void Awake()
    {
        if (connectedLabel)
        {
            connectedLabel.gameObject.SetActive(false);
        }
        if (notConnectedLabel)
        {
            notConnectedLabel.gameObject.SetActive(false);
        }
        Instance = this;
    }

    void Start()
    {
        // Buttons are found by child name and may stay null; Init searches again before use, and
        // Select/Deselect skip null buttons.
        global = utiles.findChildByName(gameObject, "Global_button");
        local = utiles.findChildByName(gameObject, "Local_button");
        onAr = utiles.findChildByName(gameObject, "ar_button");
        onEn = utiles.findChildByName(gameObject, "eng_button");
        if (local)
        {
            UITextureDynamic flag = utiles.findChildByName <UITextureDynamic>(local, "Flag");
            if (flag)
            {
                // The flag path is "flags/flag_" followed by ChatManager.MyCountry.
                flag.File = "flags/flag_" + ChatManager.MyCountry;
            }
        }
    }

    void OnEnable()
    {
        // The events are static, so a handler left attached after OnDisable would keep calling
        // into this panel after it closes.
        ChatManager.OnChatConnected += OnChatConnected;
        ChatManager.OnChatStateChanged += OnChatStateChanged;
        ChatManager.OnSubscribeChannel += OnSubscribeChannel;
        ChatManager.OnReceiveChatMessage += OnReceiveChatMessage;

        if (InboxUIHandler.instance != null) {
            InboxUIHandler.instance.Reset();
        }
        
        // Every open starts in private-message mode, with the PM button shown selected and mute
        // and invite modes off.
        chatView.ShowPMButton = true;
        chatView.ShowMuteButton = false;
        chatView.ShowInviteButton = false;
        Select(pmBtn, "TurboBall/SendMessageIcon_d");
        Deselect(muteBtn, "TurboBall/MuteIcon");
        Deselect(inviteButton, "TurboBall/game_invite");
        if (inviteButton)
        {
            // Invite only works inside a network room; outside one its collider is off so taps are
            // ignored, and the "_d" texture is shown.
            if (PhotonNetwork.room != null)
            {
                inviteButton.GetComponent<Collider>().enabled = true;
                utiles.findChildByName <UITextureDynamic>(inviteButton, "back_bg").File = "TurboBall/game_invite";
            }
            else
            {
                inviteButton.GetComponent<Collider>().enabled = false;
                utiles.findChildByName <UITextureDynamic>(inviteButton, "back_bg").File = "TurboBall/game_invite_d";
            }
        }
        chatView.ResetView();
        bool conActive = true;
        // A client that exists but cannot chat is restarted through ChatManager.Init and input is
        // disabled; Init then runs from the OnChatConnected handler when that event is raised. If
        // ChatManager or its client is missing, or the client can already chat, the coroutine
        // starts at once.
        if (conActive && ChatManager.Instance != null && ChatManager.Instance.chatClient != null && !ChatManager.Instance.chatClient.CanChat)
        {
            ChatManager.Instance.Init();
            SetState(false);
        }
        else
        {
            StartCoroutine(Init());
        }
    }

    void OnDisable()
    {
        ChatManager.OnChatConnected -= OnChatConnected;
        ChatManager.OnChatStateChanged -= OnChatStateChanged;
        ChatManager.OnSubscribeChannel -= OnSubscribeChannel;
        ChatManager.OnReceiveChatMessage -= OnReceiveChatMessage;
    }

    /// <summary>
    /// Waits 0.2 s, then yields frame by frame until chatView is set, enables input and sets the
    /// channel and button art for roomType. Global uses the fixed name "Global" and Local uses
    /// ChatManager.MyCountry, neither calling JoinChannel here, while Club and Game call
    /// JoinChannel. It ends by loading the cached history for the chosen channel.
    /// </summary>
    IEnumerator Init()
    {
        yield return new WaitForSeconds(0.2f);
        while (chatView == null)
        {
            yield return null;
        }
        SetState(true);
        chatView.ClearView();
        if (roomType == RoomType.Global)
        {
            selectedChannelName = "Global";
            if (currentChatLabel)
            {
                currentChatLabel.TextKey = "Global Chat Room";
            }
            if (!global)
            {
                global = utiles.findChildByName(gameObject, "Global_button");
            }
            Select(global, "TurboBall/WorldChatIcon_d");
            if (!local)
            {
                local = utiles.findChildByName(gameObject, "Local_button");
            }
            Deselect(local, "TurboBall/country_chat");
            lastSelectedRoom = roomType;
        }
        else if (roomType == RoomType.Local)
        {
            selectedChannelName = ChatManager.MyCountry;
            if (currentChatLabel)
            {
                currentChatLabel.TextKey = "Country Chat Room";
            }
            if (!global)
            {
                global = utiles.findChildByName(gameObject, "Global_button");
            }
            Deselect(global, "TurboBall/WorldChatIcon");
            if (!local)
            {
                local = utiles.findChildByName(gameObject, "Local_button");
            }
            Select(local, "TurboBall/country_chat_d");
            lastSelectedRoom = roomType;
        }
        else if (roomType == RoomType.Club)
        {
            // A club channel is used only for a joined club whose club_info.active is true;
            // otherwise a message is shown and selectedChannelName keeps its old value, so
            // LoadChat below loads that earlier channel.
            if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null && DriftClubManager.instance.joinedClub.club_info.active)
            {
                selectedChannelName = DriftClubManager.instance.joinedClub.club_info.name;
                ChatManager.Instance.JoinChannel(selectedChannelName);
            }
            else
            {
                GuiManager.ShowYouAreNotInClubMessage();
            }
        }
        else if (roomType == RoomType.Game)
        {
            // Outside a network room the fixed name "InGameTemporaryRoom" is joined instead.
            if (PhotonNetwork.room != null)
            {
                selectedChannelName = PhotonNetwork.room.name;
            }
            else
            {
                selectedChannelName = "InGameTemporaryRoom";
            }
            ChatManager.Instance.JoinChannel(selectedChannelName);
            if (currentChatLabel)
            {
                currentChatLabel.TextKey = "Game Chat Room";
            }
            if (!global)
            {
                global = utiles.findChildByName(gameObject, "Global_button");
            }
            Deselect(global, "TurboBall/WorldChatIcon_d");
            if (!local)
            {
                local = utiles.findChildByName(gameObject, "Local_button");
            }
            Select(local, "TurboBall/country_chat");
            lastSelectedRoom = roomType;
        }
        chatView.ClearView();
        // Only the history already cached is shown here; later messages arrive through
        // OnReceiveChatMessage.
        LoadChat();
    }

    /// <summary>
    /// Trims the text, turns newlines into spaces and cuts it to userInput.maxChars before sending
    /// to selectedChannelName; with maxChars 100, a 130-character text sends its first 100
    /// characters. Empty or whitespace-only input sends nothing and leaves the field as it is.
    /// </summary>
    private void DoSend()
    {
        string content = userInput.text.Trim();
        content = content.Replace("\n", " ");
        if (!string.IsNullOrEmpty(content))
        {
            if (content.Length > userInput.maxChars)
            {
                content = content.Substring(0, userInput.maxChars);
            }
            ChatManager.Instance.DoSend(selectedChannelName, content);
            userInput.text = string.Empty;
            content = string.Empty;
        }
    }

    /// <summary>
    /// Switches the view to invite mode, only while in a network room. The first time on this
    /// device, tracked by the "invite_friends_is_used" value in EncryptedPlayerPrefs, a how-to
    /// message is shown and the value set to 1 so it is not shown again.
    /// </summary>
    private void ShowInvite()
    {
        if (PhotonNetwork.room == null)
        {
            return;
        }
        chatView.ShowPMButton = false;
        chatView.ShowMuteButton = false;
        chatView.ShowInviteButton = true;
        Deselect(pmBtn, "TurboBall/SendMessageIcon");
        Deselect(muteBtn, "TurboBall/MuteIcon");
        Select(inviteButton, "TurboBall/game_invite_p");

        if (chatView.ShowInviteButton)
        {
            int counter = EncryptedPlayerPrefs.GetInt("invite_friends_is_used", 0);
            if (counter == 0)
            {
                EncryptedPlayerPrefs.SetInt("invite_friends_is_used", 1);
                GuiManager.ShowHowToUseInvite();
            }        
        }
        // Each mode change ends with a zero-offset Drag on the view, the same call LoadChat
        // schedules after loading.
        chatView.Drag(Vector2.zero);
    }

    /// <summary>
    /// Same pattern as ShowInvite for mute mode with its own first-use value, but it works outside
    /// a room and only changes the invite button's art when in one.
    /// </summary>
    private void ShowMute()
    {
        chatView.ShowPMButton = false;
        chatView.ShowMuteButton = true;
        chatView.ShowInviteButton = false;
        Deselect(pmBtn, "TurboBall/SendMessageIcon");
        Select(muteBtn, "TurboBall/MuteIcon_d");
        if (PhotonNetwork.room != null)
        {
            Deselect(inviteButton, "TurboBall/game_invite");
        }

        if (chatView.ShowMuteButton)
        {
            int counter = EncryptedPlayerPrefs.GetInt("mute_friends_is_used", 0);
            if (counter == 0)
            {
                EncryptedPlayerPrefs.SetInt("mute_friends_is_used", 1);
                GuiManager.ShowHowToUseMute();
            }        
        }

        chatView.Drag(Vector2.zero);
    }

    /// <summary>
    /// Returns to the private-message mode that OnEnable sets, with no first-use message.
    /// </summary>
    private void ShowPM()
    {
        chatView.ShowPMButton = true;
        chatView.ShowMuteButton = false;
        chatView.ShowInviteButton = false;
        Select(pmBtn, "TurboBall/SendMessageIcon_d");
        Deselect(muteBtn, "TurboBall/MuteIcon");
        if (PhotonNetwork.room != null)
        {
            Deselect(inviteButton, "TurboBall/game_invite");
        }
        chatView.Drag(Vector2.zero);
    }

    /// <summary>
    /// Unlike DoSend, newlines are kept and the text is not cut to maxChars; only trimming and the
    /// empty check apply.
    /// </summary>
    private void DoSendInGame()
    {
        string content = userInput.text.Trim();
        if (!string.IsNullOrEmpty(content))
        {
            ChatManager.Instance.DoSend(selectedChannelName, content);
            userInput.text = string.Empty;
            content = string.Empty;
        }
    }

    /// <summary>
    /// Switches typing and the send button's collider together, swaps the send texture between the
    /// plain and "_g" files, and shows exactly one of the two status labels when they exist.
    /// sendButton and its "texture" child are used without a null check, so both must be present.
    /// </summary>
    void SetState(bool state)
    {
        userInput.enabled = state;
        sendButton.GetComponent<Collider>().enabled = state;
        if (state)
        {
            string backTextureFile = "TurboBall/BlueButtonSmall2";
            utiles.findChildByName <UITextureDynamic>(sendButton, "texture").File = backTextureFile;
        }
        else
        {
            string backTextureFile = "TurboBall/BlueButtonSmall2_g";
            utiles.findChildByName <UITextureDynamic>(sendButton, "texture").File = backTextureFile;
        }
        if (connectedLabel)
        {
            connectedLabel.gameObject.SetActive(state);
        }
        if (notConnectedLabel)
        {
            notConnectedLabel.gameObject.SetActive(!state);
        }
    }

    /// <summary>
    /// Hands the whole cached list for selectedChannelName to chatView, always with LanguageCode.EN
    /// and no senders array. Does nothing without ChatManager or a selected channel, and logs an
    /// error when the cache has no entry for it.
    /// </summary>
    public void LoadChat()
    {
        if (ChatManager.Instance != null)
        {
            if (!string.IsNullOrEmpty(selectedChannelName))
            {
                if (ChatManager.Instance.chatMsgs.ContainsKey(selectedChannelName))
                {
                    List<object> messages = ChatManager.Instance.chatMsgs[selectedChannelName];
                    chatView.LoadChat(selectedChannelName, null, messages.ToArray(), LanguageCode.EN);
                    // Invoke finds Drag by its name string, so renaming Drag would break this call
                    // without a compile error.
                    Invoke("Drag", 0.1f);
                }
                else
                {
                    Debug.LogError("LoadChat : " + selectedChannelName + " not found in chatMsgs cache");
                }
            }
        }
    }

    void Drag()
    {
        chatView.Drag(Vector2.zero);
    }

    public void ClearChat()
    {
        chatView.ClearView();
    }

    /// <summary>
    /// Public and possibly set from outside; Init waits for it to be non-null before using it.
    /// </summary>
    public ChatView chatView;
    float elapsed = 0f;
    /// <summary>
    /// Update adds frame time to elapsed and runs the check once it passes interval, then resets to
    /// zero, so any time past 6 s is dropped rather than carried over.
    /// </summary>
    float interval = 6f;
    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed > interval)
        {
            elapsed = 0.0f;
            if (ChatManager.Instance != null)
            {
                bool conActive = true;
                // chatClient is null-checked here, as in OnEnable.
                if (conActive && ChatManager.Instance.chatClient != null && !ChatManager.Instance.chatClient.CanChat)
                {
                    ChatManager.Instance.Init();
                    SetState(false);
                }
            }
        }
    }

    /// <summary>
    /// Clicking the current room does nothing; otherwise roomType changes, Init reruns and OnAR or
    /// OnEN is called from the remembered language. OnLocal and OnGame follow the same steps for
    /// their room.
    /// </summary>
    public void OnGlobal()
    {
        if (roomType == RoomType.Global)
        {
            return;
        }
        roomType = RoomType.Global;
        StartCoroutine(Init());
        if (lastSelectedLanguage == LanguageCode.AR)
        {
            OnAR();
        }
        else
        {
            OnEN();
        }
    }

    public void OnLocal()
    {
        if (roomType == RoomType.Local)
        {
            return;
        }
        roomType = RoomType.Local;
        StartCoroutine(Init());
        if (lastSelectedLanguage == LanguageCode.AR)
        {
            OnAR();
        }
        else
        {
            OnEN();
        }
    }

    public void OnGame()
    {
        if (roomType == RoomType.Game)
        {
            return;
        }
        roomType = RoomType.Game;
        StartCoroutine(Init());
        if (lastSelectedLanguage == LanguageCode.AR)
        {
            OnAR();
        }
        else
        {
            OnEN();
        }
    }

    public void OnAR()
    {
    }

    public void OnEN()
    {
        
    }

    /// <summary>
    /// Select and Deselect both set the "back_bg" child texture; the look comes only from the image
    /// path the caller passes.
    /// </summary>
    void Select(GameObject btn, string image)
    {
        if (btn != null)
        {
            utiles.findChildByName <UITextureDynamic>(btn, "back_bg").File = image;
        }
    }

    void Deselect(GameObject btn, string image)
    {
        if (btn != null)
        {
            utiles.findChildByName <UITextureDynamic>(btn, "back_bg").File = image;
        }
    }

    #region Chanel message event listeners

    /// <summary>
    /// Reruns Init so that the channel is chosen and input enabled once ChatManager reports a
    /// connection.
    /// </summary>
    private void OnChatConnected()
    {
        StartCoroutine(Init());
    }

    /// <summary>
    /// Only disables input; it is enabled again when Init next runs. ChatManager.Instance and its
    /// chatClient must be non-null when the event is raised.
    /// </summary>
    private void OnChatStateChanged(ChatState state)
    {
        if (!ChatManager.Instance.chatClient.CanChat)
        {
            SetState(false);
        }
    }

    /// <summary>
    /// Runs on any subscription result without checking which channels or results came back. For
    /// Club it adds the club members as chat friends once the selected channel is joined; for Game
    /// inside a room it posts the join notice to the room channel. In any room it also calls
    /// SendJoinRoomMessage and stores the room name.
    /// </summary>
    private void OnSubscribeChannel(string[] channels, bool[] results)
    {
        if (roomType == RoomType.Club)
        {
            if (ChatManager.Instance.JoinedChannels.Contains(selectedChannelName))
            {
                if (DriftClubManager.instance.joinedClub != null)
                {
                    if (DriftClubManager.instance.joinedClub.members.Count > 0)
                    {
                        ChatManager.Instance.chatClient.AddFriends(DriftClubManager.instance.joinedClub.GetMemberInfo());
                    }
                }
            }
        }
        else if (roomType == RoomType.Game)
        {
            if (PhotonNetwork.room != null)
            {
                //notify other member added to this channel
                ChatManager.Instance.DoSend(PhotonNetwork.room.name, "[00FF00]has joined the room!");
                photonRoomName = PhotonNetwork.room.name;
            }
        }
        if (PhotonNetwork.room != null) {
            ChatManager.Instance.SendJoinRoomMessage(PhotonNetwork.room.name);
            photonRoomName = PhotonNetwork.room.name;
        }
    }

    /// <summary>
    /// A batch is normally shown only when it belongs to the selected channel. For channels other
    /// than "Global", a batch whose last message contains the join or leave notice text also
    /// reloads the view under selectedChannelName, even when it came from another channel.
    /// </summary>
    private void OnReceiveChatMessage(string channelName, string[] senders, object[] messages)
    {
        if (chatView == null) {
            Debug.LogError("chatView == null");
            return;
        }

        if (channelName != "Global")
        {
            string content = string.Empty;
            string senderName = string.Empty;
            if (messages != null && messages.Length > 0)
            {
                // Only the last message of the batch is checked, and the cast requires every such
                // entry to be a ChatMessage.
                ChatMessage cm = (ChatMessage)messages[messages.Length - 1];
                content = cm.Message;
                senderName = cm.SenderName;
            }
            if (content.Contains("[00FF00]has joined the room!") || content.Contains("[FF0000]has left the room!"))
            {
                chatView.LoadChat(selectedChannelName, senders, messages, lastSelectedLanguage);
            }
        }

        // Equals is an exact, case-sensitive match, so "Global" and "global" count as different
        // channels.
        if (!string.IsNullOrEmpty(selectedChannelName) && selectedChannelName.Equals(channelName))
        {
            chatView.LoadChat(selectedChannelName, senders, messages, lastSelectedLanguage);
        }
    }

    #endregion

    /// <summary>
    /// Acts only when NetworkLobby.guiState is "ChatJoin" and this client is not the master client.
    /// If the master has started the game, the player is marked as started and the room's
    /// "gameTrack" level is loaded through NetworkLobby at the current network time; otherwise
    /// RemoveAllCommandsAfterScene is called with the loaded scene name on the first Manager found.
    /// </summary>
    public void OnJoinedRoom(){
        if (NetworkLobby.guiState != "ChatJoin") {
            return;
        }
        if (PhotonNetwork.isMasterClient) {
            return;
        }

        PhotonNetwork.SetLevelPrefix(0);
        if (!PhotonNetwork.masterClient.customProperties.ContainsKey ("gameStarted")) {
            // A missing value defaults to false so the bool cast below always finds a key.
            PhotonNetwork.masterClient.customProperties["gameStarted"] = false;    
        }
        if ((bool)PhotonNetwork.masterClient.customProperties["gameStarted"]) {
            PhotonNetwork.player.customProperties["gameStarted"] = true;   
            string levelName = (string)PhotonNetwork.room.customProperties["gameTrack"];
            NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(levelName, 1, (float)PhotonNetwork.time));
        } else {
            var find = (UnityEngine.Object.FindObjectOfType(typeof (Manager)) as Manager);
            if (find) {
                find.RemoveAllCommandsAfterScene(Application.loadedLevelName);
            }
        }
    }
}
