// The game's label that is given a key: it shows the key's translation in the current language and follows a change of language.

public class UILabelDynamic : UILabel
{
	string key = "";
	LanguageCode shownIn = LanguageCode.N;

	public string TextKey
	{
		get { return key; }
		set
		{
			key = value ?? "";
			Translate();
		}
	}

	void Start()
	{
		if (key.Length == 0 && text.Length > 0) TextKey = text;
	}

	void LateUpdate()
	{
		if (key.Length > 0 && shownIn != Translations.CurrentLanguage) Translate();
	}

	void Translate()
	{
		shownIn = Translations.CurrentLanguage;
		text = key.Length == 0 ? "" : Translations.Get(key, shownIn);
	}
}
