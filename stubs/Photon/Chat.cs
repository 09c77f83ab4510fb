// Stand-in for Photon Chat (ExitGames.Client.Photon.Chat): chat clients of this process talk to each other directly, no server.
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.Chat
{
    public enum ChatState { Uninitialized, ConnectingToNameServer, ConnectedToFrontEnd, Disconnecting, Disconnected }

    public interface IChatClientListener
    {
        void OnConnected();
        void OnDisconnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    public class AuthenticationValues
    {
        public string UserId;

        public AuthenticationValues() { }

        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }
    }

    public class ChatChannel
    {
        public readonly string Name;
        public readonly List<string> Senders = new List<string>();
        public readonly List<object> Messages = new List<object>();

        public ChatChannel(string name)
        {
            Name = name;
        }

        public void Add(string sender, object message)
        {
            Senders.Add(sender);
            Messages.Add(message);
        }
    }

    public class ChatClient
    {
        static readonly List<ChatClient> online = new List<ChatClient>();
        readonly IChatClientListener listener;
        readonly HashSet<string> friends = new HashSet<string>();

        public readonly Dictionary<string, ChatChannel> PublicChannels = new Dictionary<string, ChatChannel>();

        public ChatClient(IChatClientListener listener)
        {
            this.listener = listener;
        }

        public string UserId { get; set; }
        public ChatState State { get; private set; }
        public bool CanChat { get { return State == ChatState.ConnectedToFrontEnd; } }

        void SetState(ChatState s)
        {
            State = s;
            listener.OnChatStateChange(s);
        }

        /// <summary>
        /// Connects at once without a server: the state passes through ConnectingToNameServer to
        /// ConnectedToFrontEnd and OnConnected fires before this returns, whereas Photon Chat
        /// reports these later from Service(). appId and appVersion are ignored.
        /// </summary>
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (CanChat) return false;
            if (authValues != null && authValues.UserId != null) UserId = authValues.UserId;
            SetState(ChatState.ConnectingToNameServer);
            online.Add(this);
            SetState(ChatState.ConnectedToFrontEnd);
            listener.OnConnected();
            TellFriends(2);
            return true;
        }

        /// <summary>
        /// Empty here, since each callback is already made inside the call that caused it; in
        /// Photon Chat, Service() is what sends queued operations and dispatches incoming messages.
        /// </summary>
        public void Service()
        {
        }

        public void Disconnect()
        {
            if (!online.Remove(this)) return;
            SetState(ChatState.Disconnecting);
            PublicChannels.Clear();
            SetState(ChatState.Disconnected);
            listener.OnDisconnected();
            TellFriends(0);
        }

        void TellFriends(int status, bool gotMessage = false, object message = null)
        {
            foreach (var c in online.Where(c => c != this && c.friends.Contains(UserId)).ToArray())
                c.listener.OnStatusUpdate(UserId, status, gotMessage, message);
        }

        public bool SetOnlineStatus(int status, object message)
        {
            if (!CanChat) return false;
            TellFriends(status, true, message);
            return true;
        }

        /// <summary>
        /// messagesFromHistory is ignored, and every named channel is reported as subscribed.
        /// </summary>
        public bool Subscribe(string[] channels, int messagesFromHistory = 0)
        {
            if (!CanChat || channels == null) return false;
            foreach (var c in channels)
                if (!PublicChannels.ContainsKey(c)) PublicChannels[c] = new ChatChannel(c);
            listener.OnSubscribed(channels, channels.Select(c => true).ToArray());
            return true;
        }

        public bool Unsubscribe(string[] channels)
        {
            if (!CanChat || channels == null) return false;
            foreach (var c in channels) PublicChannels.Remove(c);
            listener.OnUnsubscribed(channels);
            return true;
        }

        public bool PublishMessage(string channelName, object message)
        {
            if (!CanChat) return false;
            foreach (var c in online.ToArray())
            {
                ChatChannel ch;
                if (!c.PublicChannels.TryGetValue(channelName, out ch)) continue;
                ch.Add(UserId, message);
                c.listener.OnGetMessages(channelName, new[] { UserId }, new[] { message });
            }
            return true;
        }

        public bool AddFriends(string[] friends)
        {
            if (!CanChat || friends == null) return false;
            foreach (var f in friends)
            {
                this.friends.Add(f);
                listener.OnStatusUpdate(f, online.Any(c => c.UserId == f) ? 2 : 0, false, null);
            }
            return true;
        }

        public bool RemoveFriends(string[] friends)
        {
            if (!CanChat || friends == null) return false;
            foreach (var f in friends) this.friends.Remove(f);
            return true;
        }
    }
}
