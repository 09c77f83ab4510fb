using System.Collections.Generic;
using UnityEngine;

// The chat panel's message list: the loaded lines of the open channel, scrolled by drags, shown in chatLabel;
// the Show* flags say which action (private message, mute, invite) a tap on a line offers.
public class ChatView : MonoBehaviour
{
	public static ChatView instance;
	public UILabel chatLabel;
	public UILabel GlobalChatLabel;
	public UILabel GameChatLabel;
	public Collider bigChatCollider;
	public GameObject anchor;
	public bool ShowPMButton = true;
	public bool ShowMuteButton;
	public bool ShowInviteButton;
	public int visibleLines = 8;
	public float lineHeight = 30f;
	public readonly List<ChatMessage> lines = new List<ChatMessage>();
	float scrolled;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public void ClearView()
	{
		lines.Clear();
		ResetView();
	}

	public void ResetView()
	{
		scrolled = 0f;
		Refresh();
	}

	public void LoadChat(string channelName, string[] senders, object[] messages, LanguageCode language)
	{
		if (messages == null) return;
		for (int i = 0; i < messages.Length; i++)
		{
			ChatMessage m = messages[i] as ChatMessage;
			if (m == null && messages[i] != null)
				m = new ChatMessage(null, senders != null && i < senders.Length ? senders[i] : string.Empty, messages[i].ToString());
			if (m != null) lines.Add(m);
		}
		Refresh();
	}

	// Dragging down shows older lines; lines is never scrolled past its first or last one.
	public void Drag(Vector2 delta)
	{
		scrolled = Mathf.Clamp(scrolled + delta.y / lineHeight, 0f, Mathf.Max(0, lines.Count - visibleLines));
		Refresh();
	}

	void Refresh()
	{
		if (chatLabel == null) return;
		int last = lines.Count - (int)scrolled;
		int first = Mathf.Max(0, last - visibleLines);
		var text = new System.Text.StringBuilder();
		for (int i = first; i < last; i++)
			text.Append(i > first ? "\n" : string.Empty).Append(lines[i].SenderName).Append(": ").Append(lines[i].Message);
		chatLabel.text = text.ToString();
	}
}
