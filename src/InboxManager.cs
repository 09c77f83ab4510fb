/*
 * Texts from the socket's thread go into a queue, and Update handles them on the main thread, so
 * every event below is raised there. The socket callbacks enqueue OPENED and CLOSED markers, which
 * drive login and reset. While the player is authenticated and no socket is open or connecting,
 * Update tries to connect again every reconnectInterval seconds. On open it logs in, asks for news
 * since the last batch and flushes the actions queued while offline. Friends and chats are kept by
 * player ID; the same friend objects are handed to the pages and updated in place.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using WebSocketSharp;

/// The inbox's connection to its server: a WebSocket at ConfigFile.IM_URL + "inbox" carrying "Command:json" texts both
/// ways. Once the player is signed in it logs in, keeps the friends, requests, blocks, messages and news the server
/// reports and sends the player's actions. Texts arrive on the socket's thread and are handled in Update.
public class InboxManager : MonoBehaviour
{
    public class IMLogin { public string userID; public string name; }
    public class IMLoginReply { public int pushState; }
    public class IMFriendAction { public string friendID; public long time; }
    public class IMSendMessage { public string to; public string name; public string message; }
    public class IMSearchUsers { public string name; }
    public class IMPushState { public int state; }
    /// <summary>
    /// Reply bodies whose list sits under a named field.
    /// </summary>
    class IMFriendsList { public List<IMResponeFriend> friends; }
    class IMMessagesList { public List<IMMessage> messages; }
    class IMUserSearchList { public List<IMUserSearch> users; }

    public static InboxManager instance;

    /// <summary>
    /// Raised from Update on the main thread.
    /// </summary>
    public static Action<List<IMResponeFriend>> OnReceiveIMFriends;
    public static Action<IMFriendOnline> OnReceiveIMFriendOnline;
    public static Action<List<IMNews>> OnReceiveIMNews;
    public static Action<IMMessage> OnReceiveIMMessage;
    public static Action<List<IMUserSearch>> OnReceiveIMUserSearch;
    /// Badge count (unread messages, friend requests and unread news) and whether to animate the badge.
    public static Action<int, bool> OnNewNotification;

    /// <summary>
    /// The control-character prefix keeps these markers apart from server texts of the form
    /// Command:json.
    /// </summary>
    const string OPENED = "\u0001opened", CLOSED = "\u0001closed";

    /// <summary>
    /// Seconds between connection attempts.
    /// </summary>
    public float reconnectInterval = 5f;
    public List<IMNews> allNews = new List<IMNews>();
    /// <summary>
    /// Set from the login reply or by SetPushNotificationState.
    /// </summary>
    public int pushState;

    /// <summary>
    /// Keyed by friendID. Entries are never removed here, only added or updated.
    /// </summary>
    readonly Dictionary<string, IMResponeFriend> friends = new Dictionary<string, IMResponeFriend>();
    /// <summary>
    /// Keyed by the other player's ID; each list is sorted by time, oldest first.
    /// </summary>
    readonly Dictionary<string, List<IMMessage>> messages = new Dictionary<string, List<IMMessage>>();
    /// <summary>
    /// Filled on the socket's thread and emptied in Update.
    /// </summary>
    readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
    // Actions made while the socket is down, sent after the next login.
    readonly List<string> waiting = new List<string>();
    /// <summary>
    /// Callbacks of an older socket compare against this field and are dropped once it has changed.
    /// </summary>
    WebSocket socket;
    float retryTimer;
    /// <summary>
    /// "0" asks for all news at first; after that it holds the server's lastTime, so only newer
    /// news is asked for.
    /// </summary>
    string newsLastTime = "0";

    public bool authenticated { get { return Social.localUser.authenticated && ConfigFile.UserIDAssigned; } }
    // Open and logged in: what is sent before the login would be refused by the server.
    public bool IsAlive { get { return socket != null && socket.ReadyState == WebSocketState.Open && loggedInSocket == socket; } }
    /// <summary>
    /// Set as soon as the login is sent, not when it is answered. A new socket is therefore not
    /// alive until its OPENED marker is handled.
    /// </summary>
    WebSocket loggedInSocket;

    /// <summary>
    /// Blocked and muted players add nothing to the badge.
    /// </summary>
    public int totalUnreadMsgsCount { get { return friends.Values.Where(f => !f.isBlocked && !f.isMute).Sum(f => f.UnReadMessageCount); } }
    public int totalRequestsCount { get { return friends.Values.Count(f => f.isFriendRequestReceived() && !f.isBlocked); } }
    public int totalUnreadNewsCount { get { return allNews.Count(n => !n.read); } }

    void Awake()
    {
        // A second manager destroys itself, so the first one and its socket stay.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
        Close();
    }

    void OnApplicationQuit()
    {
        Close();
    }

    void Close()
    {
        if (socket == null) return;
        // The field is cleared first, so this socket's close callback enqueues no CLOSED marker.
        // The close runs on a pool thread, so the main thread does not wait for it.
        WebSocket ws = socket;
        socket = null;
        System.Threading.Tasks.Task.Run(() => ws.Close());
    }

    void Update()
    {
        string text;
        // Every text queued since the last frame is handled now, in arrival order.
        while (received.TryDequeue(out text))
        {
            Handle(text);
        }
        // retryTimer starts at 0, so the first attempt is made at once. Connect sets it to
        // reconnectInterval, and it only counts down while there is no open or connecting socket.
        // With the default of 5, a lost socket is retried 5 seconds later.
        if ((socket == null || socket.ReadyState == WebSocketState.Closed) && authenticated)
        {
            retryTimer -= Time.unscaledDeltaTime;
            if (retryTimer <= 0f) Connect();
        }
    }

    void Connect()
    {
        retryTimer = reconnectInterval;
        string url = ConfigFile.IM_URL;
        url = "ws" + url.Substring(url.IndexOf(':')) + "inbox";
        WebSocket ws = new WebSocket(url);
        ws.Log.Output = (data, file) => { };
        // These run on the socket's thread, so they only enqueue.
        ws.OnOpen += (s, e) => { if (ws == socket) received.Enqueue(OPENED); };
        ws.OnMessage += (s, e) => { if (ws == socket && e.IsText) received.Enqueue(e.Data); };
        ws.OnClose += (s, e) => { if (ws == socket) received.Enqueue(CLOSED); };
        // Assigned before connecting, so that the callbacks' ws == socket test holds for this
        // socket.
        socket = ws;
        // The package's own async calls use delegate BeginInvoke, which .NET lacks.
        System.Threading.Tasks.Task.Run(() => ws.Connect());
    }

    void Handle(string text)
    {
        // Order matters: the login comes first, because the server refuses anything sent before
        // it.
        if (text == OPENED)
        {
            IMLogin login = new IMLogin();
            login.userID = ConfigFile.UserId;
            // Uses the stored playerName, or the platform user name if there is none.
            login.name = PlayerPrefsWrapper.GetString("playerName", Social.localUser.userName);
            socket.Send("IMLogin:" + JsonMapper.ToJson(login));
            loggedInSocket = socket;
            IMRequestNews news = new IMRequestNews();
            news.from = newsLastTime;
            news.to = string.Empty;
            socket.Send("IMRequestNews:" + JsonMapper.ToJson(news));
            // Actions made offline are sent in the order they were made.
            foreach (string w in waiting) socket.Send(w);
            waiting.Clear();
            return;
        }
        if (text == CLOSED)
        {
            // Update reconnects once the retry timer runs out.
            socket = null;
            // A server-time question asked on the lost socket gets no answer: the checker may ask again.
            if (SpeedHackChecker.Instance != null) SpeedHackChecker.Instance.waitServerReply = false;
            // Every friend is marked offline, and a notice is raised for each one that was online.
            foreach (IMResponeFriend f in friends.Values) SetOnline(f, false);
            return;
        }

        // Splits at the first colon only, so colons inside the JSON stay, e.g. "IMMessage:{...}"
        // gives "IMMessage".
        int colon = text.IndexOf(':');
        if (colon < 0) return;
        string command = text.Substring(0, colon);
        string json = text.Substring(colon + 1);
        switch (command)
        {
            case "IMLoginReply":
                pushState = JsonMapper.ToObject<IMLoginReply>(json).pushState;
                break;
            case "IMResponeFriends":
                foreach (IMResponeFriend f in JsonMapper.ToObject<IMFriendsList>(json).friends) Merge(f);
                FriendsChanged();
                break;
            case "IMResponeFriend":
                Merge(JsonMapper.ToObject<IMResponeFriend>(json));
                FriendsChanged();
                break;
            case "IMMessages":
                foreach (IMMessage m in JsonMapper.ToObject<IMMessagesList>(json).messages) AddMessage(m);
                // A batch of history refreshes the badge without animating it.
                SetInboxNotification(false);
                break;
            case "IMMessage":
                IMMessage msg = JsonMapper.ToObject<IMMessage>(json);
                AddMessage(msg);
                if (OnReceiveIMMessage != null) OnReceiveIMMessage(msg);
                // Only a message from someone else animates the badge; this player's own echoed
                // message does not.
                SetInboxNotification(msg.from != ConfigFile.UserId);
                break;
            case "IMResponeNews":
                ReceiveNews(JsonMapper.ToObject<IMResponeNews>(json));
                break;
            case "IMFriendOnline":
                IMFriendOnline online = JsonMapper.ToObject<IMFriendOnline>(json);
                IMResponeFriend friend = GetFriendById(online.friendID);
                // A friend not yet known is not added, but the notice is still passed on.
                if (friend != null) friend.isOnline = online.isOnline;
                if (OnReceiveIMFriendOnline != null) OnReceiveIMFriendOnline(online);
                break;
            case "IMUserSearch":
                if (OnReceiveIMUserSearch != null) OnReceiveIMUserSearch(JsonMapper.ToObject<IMUserSearchList>(json).users);
                break;
            case "IMGetServerTimeReply":
                SpeedHackChecker.IMGetServerTimeReply reply = JsonMapper.ToObject<SpeedHackChecker.IMGetServerTimeReply>(json);
                if (reply.speedHacker)
                {
                    SpeedHackChecker.speedHackDetected = true;
                    Debug.LogWarning(reply.message);
                }
                // Cleared on every reply, so the checker can ask again.
                if (SpeedHackChecker.Instance != null) SpeedHackChecker.Instance.waitServerReply = false;
                break;
            default:
                Debug.LogWarning("inbox: unknown command " + command);
                break;
        }
    }

    // Updates the known object in place: pages and rows hold it and see its new state.
    void Merge(IMResponeFriend f)
    {
        // New players are added as they are; known ones keep their object and get every listed
        // field copied in.
        IMResponeFriend known = GetFriendById(f.friendID);
        if (known == null)
        {
            friends[f.friendID] = f;
            return;
        }
        known.name = f.name;
        known.country = f.country;
        known.status = f.status;
        known.isBlocked = f.isBlocked;
        known.isMute = f.isMute;
        // Goes through SetOnline so that a presence change also raises a notice.
        SetOnline(known, f.isOnline);
        known.lastNewMsgTime = f.lastNewMsgTime;
        known.UnReadMessageCount = f.UnReadMessageCount;
    }

    // A presence change seen here (lost socket, fresh list) is handed on as the server's notice is, so rows show it.
    void SetOnline(IMResponeFriend f, bool online)
    {
        // Nothing is raised when the state is unchanged.
        if (f.isOnline == online) return;
        f.isOnline = online;
        IMFriendOnline notice = new IMFriendOnline();
        notice.friendID = f.friendID;
        notice.isOnline = online;
        if (OnReceiveIMFriendOnline != null) OnReceiveIMFriendOnline(notice);
    }

    void FriendsChanged()
    {
        if (OnReceiveIMFriends != null) OnReceiveIMFriends(GetAllFriends());
        SetInboxNotification(false);
    }

    void AddMessage(IMMessage m)
    {
        // This player's own messages are filed under the recipient, and others' under the sender.
        string other = m.from == ConfigFile.UserId ? m.to : m.from;
        List<IMMessage> list;
        if (!messages.TryGetValue(other, out list)) messages[other] = list = new List<IMMessage>();
        // A message whose id is already stored, e.g. one in a history batch after its live copy,
        // is dropped.
        if (list.Exists(x => x.id == m.id)) return;
        list.Add(m);
        // Kept ascending by time, so the last item is the latest.
        list.Sort((a, b) => a.time.CompareTo(b.time));
    }

    void ReceiveNews(IMResponeNews reply)
    {
        foreach (IMNews n in reply.news)
        {
            // News with a known id replaces the old copy.
            allNews.RemoveAll(x => x.id == n.id);
            allNews.Add(n);
        }
        if (!string.IsNullOrEmpty(reply.lastTime)) newsLastTime = reply.lastTime;
        if (OnReceiveIMNews != null) OnReceiveIMNews(allNews);
        // Animates the badge only when this batch held any news.
        SetInboxNotification(reply.news.Count > 0);
    }

    public void PostToSocket(string text, bool keepWhileOffline)
    {
        // While offline, the text is queued if keepWhileOffline is set and dropped otherwise.
        if (IsAlive)
        {
            socket.Send(text);
        }
        else if (keepWhileOffline)
        {
            waiting.Add(text);
        }
    }

    void Post(string command, object data)
    {
        PostToSocket(command + ":" + JsonMapper.ToJson(data), true);
    }

    void FriendAction(string command, string friendID, long time = 0)
    {
        IMFriendAction action = new IMFriendAction();
        action.friendID = friendID;
        action.time = time;
        Post(command, action);
    }

    public List<IMResponeFriend> GetAllFriends()
    {
        // A new list, but it holds the same friend objects.
        return friends.Values.ToList();
    }

    public List<IMResponeFriend> GetAllFriendRequests()
    {
        return friends.Values.Where(f => f.isFriendRequestReceived()).ToList();
    }

    public IMResponeFriend GetFriendById(string id)
    {
        IMResponeFriend f;
        // A null id returns null, because Dictionary throws on a null key.
        return id != null && friends.TryGetValue(id, out f) ? f : null;
    }

    public List<IMMessage> GetUserMessages(string friendID)
    {
        List<IMMessage> list;
        // An unknown player gets a fresh empty list that is not stored, so changes to it are not
        // kept.
        return messages.TryGetValue(friendID, out list) ? list : new List<IMMessage>();
    }

    public IMMessage GetUserLastMessage(string friendID)
    {
        return GetUserMessages(friendID).LastOrDefault();
    }

    public void SetInboxNotification(bool anim)
    {
        // For example, 2 unread messages, 1 request and 3 unread news give a badge of 6.
        if (OnNewNotification != null) OnNewNotification(totalUnreadMsgsCount + totalRequestsCount + totalUnreadNewsCount, anim);
    }

    public void SendIMessage(string friendID, string friendName, string text)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(friendID)) return;
        IMSendMessage send = new IMSendMessage();
        send.to = friendID;
        send.name = friendName;
        send.message = text;
        Post("IMSendMessage", send);
    }

    public void MarkMessagesRead(string friendID)
    {
        IMResponeFriend f = GetFriendById(friendID);
        // The local state changes first, so the badge drops at once, even while offline.
        if (f != null) f.UnReadMessageCount = 0;
        foreach (IMMessage m in GetUserMessages(friendID)) m.read = true;
        FriendAction("IMMessagesRead", friendID);
        SetInboxNotification(false);
    }

    /// Deletes this player's copy of the chat up to the given time; later messages stay.
    public void DeleteFriendChat(string friendID, long lastNewMsgTime)
    {
        // For example, with lastNewMsgTime 100, messages at time 100 or earlier go and one at time
        // 101 stays.
        GetUserMessages(friendID).RemoveAll(m => m.time <= lastNewMsgTime);
        IMResponeFriend f = GetFriendById(friendID);
        if (f != null) f.UnReadMessageCount = 0;
        FriendAction("IMDeleteChat", friendID, lastNewMsgTime);
    }

    public void SendFriendRequest(string friendID) { FriendAction("IMFriendRequest", friendID); }
    public void AcceptFriendRequest(string friendID) { FriendAction("IMAcceptFriend", friendID); }
    public void DeleteFriendRequest(string friendID) { FriendAction("IMDeclineFriend", friendID); }
    public void DeleteFriend(string friendID) { FriendAction("IMDeleteFriend", friendID); }
    public void BlockFriend(string friendID) { FriendAction("IMBlock", friendID); }
    public void UnBlockFriend(string friendID) { FriendAction("IMUnBlock", friendID); }
    public void MuteFriend(string friendID, bool mute) { FriendAction(mute ? "IMMute" : "IMUnMute", friendID); }

    public void SearchUsers(string name)
    {
        if (string.IsNullOrEmpty(name)) return;
        IMSearchUsers search = new IMSearchUsers();
        search.name = name;
        // Not queued: a search made while offline is dropped, and results come through
        // OnReceiveIMUserSearch.
        PostToSocket("IMSearchUsers:" + JsonMapper.ToJson(search), false);
    }

    public void SetPushNotificationState(int state)
    {
        pushState = state;
        IMPushState push = new IMPushState();
        push.state = state;
        Post("IMPushState", push);
    }

    public void MarkNewsAsRead(IMNews news)
    {
        // News that is null or already read sends nothing.
        if (news == null || news.read) return;
        news.read = true;
        IMUserNewsRead read = new IMUserNewsRead();
        read.newsID = news.id;
        Post("IMUserNewsRead", read);
        // Listeners get the whole news list again, with this item now read.
        if (OnReceiveIMNews != null) OnReceiveIMNews(allNews);
        SetInboxNotification(false);
    }
}
