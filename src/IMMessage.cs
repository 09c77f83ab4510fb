/// One private message between two players; time is the server's Unix time in milliseconds.
public class IMMessage
{
    public const int SHORT_LENGTH = 30;

    public string id;
    public string from;
    public string to;
    public string message;
    public long time;
    public bool read;

    public string shortMessage
    {
        get
        {
            string text = (message ?? string.Empty).Replace('\n', ' ');
            return text.Length > SHORT_LENGTH ? text.Substring(0, SHORT_LENGTH) + "..." : text;
        }
    }
}
