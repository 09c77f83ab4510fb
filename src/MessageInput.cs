// A dialog's text input: Text is the UIInput's text on the same object; every change is reported to Receiver as Action(this).
using UnityEngine;

public class MessageInput : MonoBehaviour
{
	public GameObject Receiver;
	public string Action = "";
	[HideInInspector] public Message Owner;
	string text = "";
	string reported = "";

	public string Text
	{
		get
		{
			UIInput input = GetComponent<UIInput>();
			return input != null ? input.text : text;
		}
		set
		{
			text = value ?? "";
			UIInput input = GetComponent<UIInput>();
			if (input != null) input.text = text;
			Changed();
		}
	}

	void Update()
	{
		if (Text != reported) Changed();
	}

	void Changed()
	{
		reported = Text;
		if (Receiver != null && !string.IsNullOrEmpty(Action)) Receiver.SendMessage(Action, this, SendMessageOptions.DontRequireReceiver);
	}
}
