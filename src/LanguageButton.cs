// One choice on the language picker: a tap selects its language; selected is its marker, up/down/left/right its neighbours for the keys.
using UnityEngine;

public class LanguageButton : MonoBehaviour
{
	public LanguageCode language = LanguageCode.EN;
	public GameObject selected;
	public LanguageButton up;
	public LanguageButton down;
	public LanguageButton left;
	public LanguageButton right;

	void OnClick()
	{
		if (SelectLanguageGui.Instance != null) SelectLanguageGui.Instance.SelectLanguage(this);
	}
}
