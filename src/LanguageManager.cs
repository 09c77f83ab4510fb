// What the game asks about the chosen language.
public static class LanguageManager
{
	public static bool isEnglish
	{
		get { return Translations.CurrentLanguage == LanguageCode.EN; }
	}
}
