// One chat line as it travels over a chat channel: its text and who sent it.
public class ChatMessage
{
	public string Message;
	public string SenderName;

	public ChatMessage()
	{
	}

	public ChatMessage(string senderId, string senderName, string message)
	{
		SenderName = senderName;
		Message = message;
	}

	public override string ToString()
	{
		return SenderName + ": " + Message;
	}
}
