/*
 * Runs the language picker. On Start it selects the button matching the device's system language.
 * Arrow or WASD keys move the selection along each button's up, down, left and right links, and
 * Return continues. Selecting switches translations and lights only the chosen button's marker.
 * Continuing falls back to English when nothing is selected, stores a flag per bundle version and
 * loads SplashScene.
 */
using System.Collections.Generic;
using UnityEngine;


public class SelectLanguageGui : MonoBehaviour
{
	public List<LanguageButton> buttons = new List<LanguageButton>();

	/// <summary>
	/// This field is static, so it is shared across instances and outlives this one. Update reacts
	/// to keys only once it is set.
	/// </summary>
	static LanguageButton selectedLanguage;
	/// <summary>
	/// Awake sets this to the most recently awakened picker.
	/// </summary>
	static public SelectLanguageGui Instance = null;
	 
	void Awake()
	{
		Instance = this;
	}
	void Start()
	{
		selectSystemLanguage();
	}

	/// <summary>
	/// System languages outside these fifteen select nothing, which leaves the keys idle until a
	/// button is chosen another way.
	/// </summary>
	void selectSystemLanguage()
	{
		SystemLanguage sl = Application.systemLanguage;
		
		if (sl == SystemLanguage.English)
		{
			SelectLanguage(LanguageCode.EN);
		}
		else if (sl == SystemLanguage.Arabic)
		{
			SelectLanguage(LanguageCode.AR);
		}
		else if (sl == SystemLanguage.Russian)
		{
			SelectLanguage(LanguageCode.RU);
		}
		else if (sl == SystemLanguage.Italian)
		{
			SelectLanguage(LanguageCode.IT);
		}
		else if (sl == SystemLanguage.Spanish)
		{
			SelectLanguage(LanguageCode.ES);
		}
		else if (sl == SystemLanguage.Turkish)
		{
			SelectLanguage(LanguageCode.TR);
		}
		else if (sl == SystemLanguage.Indonesian)
		{
			SelectLanguage(LanguageCode.ID);
		}
		else if (sl == SystemLanguage.Vietnamese)
		{ 
			SelectLanguage(LanguageCode.VI);
		}
		else if (sl == SystemLanguage.Polish)
		{ 
			SelectLanguage(LanguageCode.PL);
		}
		else if (sl == SystemLanguage.Danish)
		{ 
			SelectLanguage(LanguageCode.DA);
		}
		else if (sl == SystemLanguage.German)
		{ 
			SelectLanguage(LanguageCode.DE);
		}
		else if (sl == SystemLanguage.French)
		{ 
			SelectLanguage(LanguageCode.FR);
		}
		else if (sl == SystemLanguage.Japanese)
		{ 
			SelectLanguage(LanguageCode.JA);
		}
		else if (sl == SystemLanguage.Chinese)
		{ 
			SelectLanguage(LanguageCode.ZH);
		}
		else if (sl == SystemLanguage.Korean)
		{ 
			SelectLanguage(LanguageCode.KO);
		}

	}

	void OnContinueClicked()
	{
				if (selectedLanguage == null)
				{
					Debug.LogError("No Language selected");
					SelectLanguage(LanguageCode.EN);
				}
				// Because the key includes the bundle version, each new version starts without the
				// flag.
				string CODE = "LanguageSelected" + GameConfig.bundleVersion;
				PlayerPrefs.SetInt(CODE, 1);
				Application.LoadLevel("SplashScene");
		 
	}

	public void SelectLanguage(LanguageCode code)
	{
		// Only the first button with that code is used; if none exists, the failure is only
		// logged.
		LanguageButton b = buttons.Find((x) => {return x.language == code;} );
		if (b != null)
		{
			SelectLanguage(b);
		}
		else
		{
			Debug.LogError("Can not find language gui for " + code );
		}

	}

	public void SelectLanguage(LanguageButton lang)
	{ 
		Debug.Log("language " + lang.language + " selected ");
		// The selection and markers below update even when SwitchLanguageTo is skipped.
		if (lang.language != LanguageCode.ENGLISH)
		{
			Translations.SwitchLanguageTo(lang.language); 

		}
		selectedLanguage = lang;
		// Afterwards exactly one marker is active if lang is in buttons; otherwise all markers are
		// hidden.
		for (int i = 0; i < buttons.Count; i++)
		{
			if (buttons[i] == lang)
			{
				buttons[i].selected.gameObject.SetActive(true);
			}
			else
			{
				buttons[i].selected.gameObject.SetActive(false);
			}
		}

	}

	void Update()
	{
		 
		if (selectedLanguage != null)
		{
			// Only one key is handled per frame, tested in the order up, left, right, down, then
			// Return. A missing link leaves the selection unchanged.
			if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
			{
				if (selectedLanguage.up != null)
				{
					SelectLanguage(selectedLanguage.up);
				}
			}
			else if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
			{
				if (selectedLanguage.left != null)
				{
					SelectLanguage(selectedLanguage.left);
				}
			}
			else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
			{
				if (selectedLanguage.right != null)
				{
					SelectLanguage(selectedLanguage.right);
				}
			}
			else if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
			{
				if (selectedLanguage.down != null)
				{
					SelectLanguage(selectedLanguage.down);
				}
			}
			else if (Input.GetKeyDown(KeyCode.Return))
			{
				OnContinueClicked();
			}
		}
	}
}
