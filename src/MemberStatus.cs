/// A chat friend's last known status (GameWorldController.ConnectionState value) and status message (the room he plays in).
public class MemberStatus
{
    public int status;
    public string message;
}
