using UnityEngine;

/// One other player as the inbox server reports him to this player: the relation, block/mute, presence and chat counters.
/// status is seen from this player: 0 none, 1 request sent, 2 friends, 3 request declined, 4 request received, 6 unfriended.
public class IMResponeFriend
{
    public const int REQUEST_SENT = 1, FRIENDS = 2, REQUEST_RECEIVED = 4;

    public string friendID;
    public string name;
    public string country;
    public int status;
    public bool isBlocked;
    public bool isMute;
    public bool isOnline;
    public long lastNewMsgTime;
    public int UnReadMessageCount;

    public Texture2D image;
    public Texture2D bigImage;
    public bool imageDownloaded;
    public bool imageDownloading;
    public bool flagDownloaded;

    public bool isFriend()
    {
        return status == FRIENDS;
    }

    public bool isFriendRequestReceived()
    {
        return status == REQUEST_RECEIVED;
    }
}
