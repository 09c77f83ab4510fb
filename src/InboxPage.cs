using System.Collections.Generic;

/// The inbox tab: the players this player has a chat with (blocked ones left out), latest chat first.
public class InboxPage : InboxHandler
{
    public override void OnReceiveIMFriend(List<IMResponeFriend> iMFriends)
    {
        friends.RemoveAll(f => !HasChat(f));
        foreach (IMResponeFriend f in iMFriends)
        {
            if (HasChat(f) && !friends.Contains(f))
            {
                friends.Add(f);
            }
        }
        friends.Sort((a, b) => b.lastNewMsgTime.CompareTo(a.lastNewMsgTime));
        update = true;
    }

    static bool HasChat(IMResponeFriend f)
    {
        return !f.isBlocked && InboxManager.instance != null && InboxManager.instance.GetUserLastMessage(f.friendID) != null;
    }
}
