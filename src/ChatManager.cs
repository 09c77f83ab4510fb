/*
 * Lives across scene loads as a single Instance, and Update must keep calling Service so the
 * Photon chat client sends and receives. Init connects under the assigned user id or the device
 * id. OnConnected then subscribes to the global and country channels, and OnSubscribed records
 * each channel that succeeded. Incoming messages, private ones included, are stored per channel,
 * trimmed to the newest maxMessagesPerChannel, and raised through OnReceiveChatMessage. Other
 * users' status updates are kept in playingOnline.
 */
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon.Chat;
using UnityEngine;

// The chat connection: joins the global and country channels, keeps every channel's messages, sends the player's lines,
// tells friends which match room the player is in, and passes all chat events on to the chat panels.
public class ChatManager : MonoBehaviour, IChatClientListener
{
	public static ChatManager Instance;
	public static string MyCountry = "unknown";
	public static bool enableChat = true;
	public static bool showChat = true;
	public static event Action OnChatConnected;
	public static event Action<ChatState> OnChatStateChanged;
	public static event Action<string[], bool[]> OnSubscribeChannel;
	public static event Action<string, string[], object[]> OnReceiveChatMessage;

	public const string GlobalChannel = "Global";
	public int maxMessagesPerChannel = 100;
	public ChatClient chatClient;
	public readonly Dictionary<string, List<object>> chatMsgs = new Dictionary<string, List<object>>();
	public readonly List<string> JoinedChannels = new List<string>();
	public readonly Dictionary<string, MemberStatus> playingOnline = new Dictionary<string, MemberStatus>();
	string roomChannel;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		Init();
	}

	void OnDestroy()
	{
		if (chatClient != null) chatClient.Disconnect();
		if (Instance == this) Instance = null;
	}

	void Update()
	{
		if (chatClient != null) chatClient.Service();
	}

	static string UserId
	{
		get { return ConfigFile.UserIDAssigned ? ConfigFile.UserId : ConfigFile.deviceUniqueIdentifier; }
	}

	public void Init()
	{
		if (chatClient == null) chatClient = new ChatClient(this);
		// Returns early when the client can already chat, so calling Init again doesn't reconnect.
		if (chatClient.CanChat) return;
		chatClient.Connect(ConfigFile.AppName, GameConfig.bundleVersion, new AuthenticationValues(UserId));
	}

	public void JoinChannel(string channel)
	{
		if (string.IsNullOrEmpty(channel) || chatClient == null || !chatClient.CanChat) return;
		// JoinedChannels fills only once the server confirms in OnSubscribed, so a second call
		// before then still subscribes.
		if (JoinedChannels.Contains(channel)) return;
		chatClient.Subscribe(new[] { channel });
	}

	public void DoSend(string channel, string content)
	{
		if (chatClient == null || !chatClient.CanChat || string.IsNullOrEmpty(channel)) return;
		string name = PlayerPrefsWrapper.GetString("playerName", "guest");
		// Each message is sent as a ChatMessage carrying the user id and the saved player name,
		// which defaults to guest.
		chatClient.PublishMessage(channel, new ChatMessage(chatClient.UserId, name, content));
	}

	// Friends see the player as playing in this room until it is left.
	public void SendJoinRoomMessage(string roomName)
	{
		if (chatClient == null || !chatClient.CanChat) return;
		roomChannel = roomName;
		chatClient.SetOnlineStatus((int)GameWorldController.ConnectionState.PLAYING, roomName);
	}

	void OnLeftRoom()
	{
		// Does nothing unless SendJoinRoomMessage has stored a room. Otherwise it announces the
		// departure in that room's channel, unsubscribes and sets the status back to online.
		if (roomChannel == null || chatClient == null || !chatClient.CanChat) return;
		DoSend(roomChannel, "[FF0000]has left the room!");
		chatClient.Unsubscribe(new[] { roomChannel });
		roomChannel = null;
		chatClient.SetOnlineStatus((int)GameWorldController.ConnectionState.ONLINE, null);
	}

	public void OnConnected()
	{
		chatClient.Subscribe(new[] { GlobalChannel, MyCountry });
		if (OnChatConnected != null) OnChatConnected();
	}

	public void OnDisconnected()
	{
		// Only the joined list is cleared; stored messages are kept.
		JoinedChannels.Clear();
	}

	public void OnChatStateChange(ChatState state)
	{
		if (OnChatStateChanged != null) OnChatStateChanged(state);
	}

	public void OnGetMessages(string channelName, string[] senders, object[] messages)
	{
		List<object> list;
		if (!chatMsgs.TryGetValue(channelName, out list)) chatMsgs[channelName] = list = new List<object>();
		list.AddRange(messages);
		// For example, 95 stored messages plus 10 new ones with a limit of 100 removes the 5
		// oldest.
		if (list.Count > maxMessagesPerChannel) list.RemoveRange(0, list.Count - maxMessagesPerChannel);
		if (OnReceiveChatMessage != null) OnReceiveChatMessage(channelName, senders, messages);
	}

	public void OnPrivateMessage(string sender, object message, string channelName)
	{
		// A private message is stored under its channel name like any other message.
		OnGetMessages(channelName, new[] { sender }, new[] { message });
	}

	public void OnSubscribed(string[] channels, bool[] results)
	{
		for (int i = 0; i < channels.Length; i++)
		{
			// Failed subscriptions aren't recorded, but listeners still receive them along with
			// their results.
			if (!results[i]) continue;
			if (!JoinedChannels.Contains(channels[i])) JoinedChannels.Add(channels[i]);
			if (!chatMsgs.ContainsKey(channels[i])) chatMsgs[channels[i]] = new List<object>();
		}
		if (OnSubscribeChannel != null) OnSubscribeChannel(channels, results);
	}

	public void OnUnsubscribed(string[] channels)
	{
		foreach (string c in channels) JoinedChannels.Remove(c);
	}

	public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
	{
		MemberStatus m;
		if (!playingOnline.TryGetValue(user, out m)) playingOnline[user] = m = new MemberStatus();
		m.status = status;
		// The message is replaced only when the update came with one; a message that isn't a
		// string is stored as null.
		if (gotMessage) m.message = message as string;
	}
}
