/*
 * Keeps a per-language copy of a UI texture's local transform, file, pivot and colour, so one
 * widget can show a different localized image per language. Save captures the current state into
 * the entry for Translations.CurrentLanguage. SwitchLanguage, called from OnEnable, writes the
 * matching entry back onto the transform and the UITextureDynamic. Because of ExecuteInEditMode,
 * this also runs in the editor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[System.Serializable]
public class TextureContainer
{
	public string language;
	public LanguageCode languageCode;
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 scale;
	public string file;
	public UITextureDynamic.Pivot pivot;
	public Color color;
}


[ExecuteInEditMode]
public class TextureLocalizeContainer : MonoBehaviour 
{
	public List<TextureContainer> containers;
	UITextureDynamic defaultTexture;
	
	void Awake()
	{
	}
	
	void Start()
	{		
	}
	
	void OnEnable()
	{
		SwitchLanguage(Translations.CurrentLanguage);
	}
	
	[ContextMenu("Save")]
	public void Save()
	{
		if( defaultTexture == null ) defaultTexture = GetComponent<UITextureDynamic>();
		if( defaultTexture == null ) throw new System.Exception("UITextureDynamic Not found on " + gameObject.name);
		
		// Find returns an existing entry for the current language, so Save overwrites it in place.
		// Only a new entry is appended, which keeps at most one entry per language from this
		// method.
		if(containers == null) containers = new List<TextureContainer>();
				
		TextureContainer tc = containers.Find(x=>x.languageCode==Translations.CurrentLanguage);
		
		if(tc == null)
			tc = new TextureContainer();
		
		tc.language = Translations.CurrentLanguage.ToString();
		tc.languageCode = Translations.CurrentLanguage;
		tc.position = transform.localPosition;
		tc.rotation = transform.localRotation;
		tc.scale = transform.localScale;
		tc.file = defaultTexture.File;
		tc.pivot = defaultTexture.pivot;
		tc.color = defaultTexture.TextureColor;
		
		if(!containers.Contains (tc))
			containers.Add (tc);
		
	}

	public void SwitchLanguage(LanguageCode code)
	{
		// In edit mode, an object with no parent is handled by retrying after a short delay
		// through the coroutine instead of being applied now.
		if(Application.isPlaying == false && transform.parent == null)
		{
			StartCoroutine(swtchAfter(0.1f, code));
			return;
		}
		
		if(containers == null) return;
		if( defaultTexture == null ) defaultTexture = GetComponent<UITextureDynamic>();
		if( defaultTexture == null ) throw new System.Exception("UITextureDynamic Not found on " + gameObject.name);
		
		// The lookup uses Translations.CurrentLanguage.
		TextureContainer tc = containers.Find(x=>x.languageCode==Translations.CurrentLanguage);
		if(tc == null) 
		{
			Debug.LogError(" Not found on " + gameObject.name);
			// In play mode a missing language falls back to the EN entry. In edit mode the widget
			// is left unchanged so the editor state is not overwritten.
			if(Application.isPlaying)
			{
				tc = containers.Find(x=>x.languageCode==LanguageCode.EN);
				if(tc == null) return;
			}
			else
			{
				return;
			}
		}
					
		transform.localPosition = tc.position;
		transform.localRotation = tc.rotation;
		transform.localScale = tc.scale;
		defaultTexture.File = tc.file;
		defaultTexture.pivot = tc.pivot;
		defaultTexture.TextureColor = tc.color;
	}
	private IEnumerator swtchAfter(float sec, LanguageCode code) 
	{
		// The wait is a fixed 0.1 seconds. After it, SwitchLanguage runs again and may defer once
		// more if the same edit-mode condition still holds.
		yield return new WaitForSeconds(0.1f);
		SwitchLanguage(code);
		
	}

}
