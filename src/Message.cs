// One of GuiManager's dialogs: its buttons, captions and inputs are the MessageButton, MessageCaption and MessageInput parts under it, in hierarchy order;
// with TimeToDelete above zero it closes itself after that many seconds.
using UnityEngine;

public class Message : MonoBehaviour
{
	public MessageButton[] Buttons = new MessageButton[0];
	public MessageCaption[] Captions = new MessageCaption[0];
	public MessageInput[] Inputs = new MessageInput[0];
	public float TimeToDelete;

	void Awake()
	{
		Buttons = GetComponentsInChildren<MessageButton>(true);
		Captions = GetComponentsInChildren<MessageCaption>(true);
		Inputs = GetComponentsInChildren<MessageInput>(true);
		foreach (MessageButton b in Buttons) b.Owner = this;
		foreach (MessageInput i in Inputs) i.Owner = this;
	}

	void Update()
	{
		if (TimeToDelete <= 0f) return;
		TimeToDelete -= Time.deltaTime;
		if (TimeToDelete <= 0f) Destroy(gameObject);
	}
}
