// A dialog's button: a tap sends Action to Receiver (with the dialog's first input text when it has one) and closes the dialog.
using UnityEngine;

public class MessageButton : MonoBehaviour
{
	public GameObject Receiver;
	public string Action = "";
	[HideInInspector] public Message Owner;

	void OnClick()
	{
		if (Receiver != null && !string.IsNullOrEmpty(Action))
		{
			if (Owner != null && Owner.Inputs.Length > 0) Receiver.SendMessage(Action, Owner.Inputs[0].Text);
			else Receiver.SendMessage(Action);
		}
		if (Owner != null) Destroy(Owner.gameObject);
	}
}
