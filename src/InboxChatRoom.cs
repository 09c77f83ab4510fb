/*
 * LoadChat must come first: it sets the friend and the message list, marks them read and draws the
 * labels and buttons, and the dialog handlers below use that friend without a null check. While
 * the room is enabled it listens to InboxManager, and a message for this chat makes it fetch that
 * chat's list again from the manager. Friend changes only refresh the buttons. Each confirm dialog
 * is pushed with this gameObject as its target.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// A private chat with one player: shows the messages (marking them read), sends typed ones, and adds, removes, mutes or
/// blocks the player after the confirm dialogs (their OK buttons send the _Do... messages).
public class InboxChatRoom : MonoBehaviour
{
    public UILabel title;
    public UILabel history;
    public UIInput input;
    public LoadUserProfile profile;
    public GameObject addFriendButton;
    public GameObject deleteFriendButton;
    public GameObject muteIcon;
    public GameObject blockedIcon;

    /// <summary>
    /// Null until LoadChat. It is the manager's own object, so the manager's in-place updates show
    /// up here.
    /// </summary>
    IMResponeFriend friend;
    List<IMMessage> messages = new List<IMMessage>();

    void OnEnable()
    {
        InboxManager.OnReceiveIMMessage += OnReceiveIMMessage;
        InboxManager.OnReceiveIMFriends += OnReceiveIMFriends;
    }

    void OnDisable()
    {
        InboxManager.OnReceiveIMMessage -= OnReceiveIMMessage;
        InboxManager.OnReceiveIMFriends -= OnReceiveIMFriends;
    }

    public void LoadChat(IMResponeFriend frnd, List<IMMessage> msgs)
    {
        friend = frnd;
        messages = msgs;
        if (title != null) title.text = friend.name;
        if (profile != null) profile.Setup(friend);
        // Clears the friend's unread count and read flags, tells the server and refreshes the
        // badge.
        InboxManager.instance.MarkMessagesRead(friend.friendID);
        ShowMessages();
        UpdateButtons();
    }

    void ShowMessages()
    {
        StringBuilder text = new StringBuilder();
        foreach (IMMessage m in messages)
        {
            if (text.Length > 0) text.Append('\n');
            // Messages from the friend are shown under the friend's name and all others as "Me",
            // one per line, e.g. "Ann: hi\nMe: hello".
            text.Append(m.from == friend.friendID ? friend.name : "Me").Append(": ").Append(m.message);
        }
        history.text = text.ToString();
    }

    void UpdateButtons()
    {
        // Hidden for friends and while this player's own request is pending, so a request received
        // from them still shows it.
        if (addFriendButton != null) addFriendButton.SetActive(!friend.isFriend() && friend.status != IMResponeFriend.REQUEST_SENT);
        if (deleteFriendButton != null) deleteFriendButton.SetActive(friend.isFriend());
        if (muteIcon != null) muteIcon.SetActive(friend.isMute);
        if (blockedIcon != null) blockedIcon.SetActive(friend.isBlocked);
    }

    void OnReceiveIMMessage(IMMessage m)
    {
        // Texts of other chats are ignored. m.to matches when this player's own sent message comes
        // back from the server.
        if (friend == null || (m.from != friend.friendID && m.to != friend.friendID)) return;
        messages = InboxManager.instance.GetUserMessages(friend.friendID);
        // Only incoming texts are marked read; the echo of this player's own message is not.
        if (m.from == friend.friendID) InboxManager.instance.MarkMessagesRead(friend.friendID);
        ShowMessages();
    }

    void OnReceiveIMFriends(List<IMResponeFriend> friends)
    {
        // The friend object was updated in place by the manager, so only the buttons need
        // redrawing.
        if (friend != null) UpdateButtons();
    }

    void OnSend()
    {
        if (friend == null || string.IsNullOrEmpty(input.text)) return;
        if (friend.isBlocked)
        {
            // A blocked player gets a notice instead of the message, and the typed text stays in
            // the input.
            GuiManager.PushGui(GuiManager.ShowUserIsBlockedMessage(gameObject, friend.name), string.Empty);
            return;
        }
        // Queued by the manager while the socket is down, so the input is cleared either way.
        InboxManager.instance.SendIMessage(friend.friendID, friend.name, input.text);
        input.text = string.Empty;
    }

    void OnSubmit(string text)
    {
        OnSend();
    }

    void OnAddFriend()
    {
        GuiManager.PushGui(GuiManager.ShowAddFriendMessage(gameObject, friend.name), string.Empty);
    }

    void _DoAddFriendOK()
    {
        // A request already received from this player is accepted; otherwise a new request is
        // sent.
        if (friend.isFriendRequestReceived()) InboxManager.instance.AcceptFriendRequest(friend.friendID);
        else InboxManager.instance.SendFriendRequest(friend.friendID);
    }

    void OnDeleteFriend()
    {
        GuiManager.PushGui(GuiManager.ShowDeleteFriendMessage(gameObject, friend.name), string.Empty);
    }

    void _DoDeleteFriendOk()
    {
        InboxManager.instance.DeleteFriend(friend.friendID);
    }

    void OnMute()
    {
        GuiManager.PushGui(GuiManager.ShowMuteFriendMessage(gameObject, friend.name), string.Empty);
    }

    void _DoMuteFriendOK()
    {
        InboxManager.instance.MuteFriend(friend.friendID, true);
    }

    void OnBlock()
    {
        GuiManager.PushGui(GuiManager.ShowBlockFriendMessage(gameObject, friend.name), string.Empty);
    }

    void _DoBlockFriendOK()
    {
        InboxManager.instance.BlockFriend(friend.friendID);
    }
}
