/// Pushed by the inbox server when a player of this player's list comes online or goes offline.
public class IMFriendOnline
{
    public string friendID;
    public bool isOnline;
}
