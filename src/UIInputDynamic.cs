// The game's text input: while it is empty its label shows the translated hint key, otherwise what was typed.

public class UIInputDynamic : UIInput
{
	public UILabel label;
	public string hintKey = "";

	void LateUpdate()
	{
		if (label == null) return;
		label.text = text.Length > 0 ? text : hintKey.Length > 0 ? Translations.Get(hintKey, Translations.CurrentLanguage) : "";
	}
}
