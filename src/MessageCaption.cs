// A dialog's text: shown by the label on the same object, translated when that label is a UILabelDynamic.
using UnityEngine;

public class MessageCaption : MonoBehaviour
{
	string text = "";

	public string Text
	{
		get { return text; }
		set
		{
			text = value ?? "";
			UILabel label = GetComponent<UILabel>();
			if (label is UILabelDynamic dynamic) dynamic.TextKey = text;
			else if (label != null) label.text = text;
		}
	}
}
