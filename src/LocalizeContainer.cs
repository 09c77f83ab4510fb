/*
 * Keeps one snapshot per language of this object's UILabel settings and local transform, and
 * writes the matching snapshot back when the language changes. Save reads the label and transform
 * into the entry whose languageCode equals Translations.CurrentLanguage, creating one if needed.
 * SwitchLanguage, called from OnEnable and open to other callers, finds an entry the same way and
 * copies it back onto the label and transform. Both methods find the UILabel on first use and keep
 * it in defaultLabel. ExecuteInEditMode makes OnEnable run in the editor too, so saved snapshots
 * are applied while editing.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LocalizeContainer : MonoBehaviour {


	/// <summary>
	/// Entries are looked up with List.Find, which returns the first match, so only the first entry
	/// for a language is ever read or updated.
	/// </summary>
	public List<LabelContainer> containers;
	/// <summary>
	/// Found on the same GameObject on first use by Save or SwitchLanguage; both throw when no
	/// UILabel is present.
	/// </summary>
	UILabel defaultLabel;


	void Awake () {

	}

	void Start(){

	}

	void OnEnable(){
		// Uses the current global language, so enabling the object shows the snapshot for whatever
		// language is active.
		SwitchLanguage (Translations.CurrentLanguage);


	}

	/// <summary>
	/// Run from the inspector's context menu to capture how the label looks now under the current
	/// language.
	/// </summary>
	[ContextMenu("Save")]
	public void Save(){

		if (defaultLabel == null) {
			defaultLabel = GetComponent<UILabel>();
		}

		if (defaultLabel == null) {
			throw new Exception("UILabel Not found on "  + gameObject.name);
		}

		if (containers == null) {
			containers = new List<LabelContainer>();
		}

		// An existing entry is changed in place, so saving twice in one language keeps a single
		// entry holding the latest values.
		LabelContainer container = containers.Find (x => x.languageCode == Translations.CurrentLanguage);

		if(container == null){
			container = new LabelContainer();
		}

		container.language = Translations.CurrentLanguage.ToString();
		container.languageCode = Translations.CurrentLanguage;
		container.position = transform.localPosition;
		container.rotation = transform.localRotation;
		container.scale = transform.localScale;

		Font trueTypeFont = null;
		UIFont font = null;


		// Only one font is kept: a non-null trueTypeFont wins and font stays null, which lets
		// SwitchLanguage pick which one to restore.
		if(defaultLabel.trueTypeFont != null){
			trueTypeFont = defaultLabel.trueTypeFont;
		}
		else{
			font = defaultLabel.font;
		}

		container.labelInfo = new LabelInfo(){font=font,
											trueTypeFont=trueTypeFont,
											text=defaultLabel.text,
											lineWidth = defaultLabel.lineWidth,
											lineCount = defaultLabel.maxLineCount,
											password = defaultLabel.password,
											encoding = defaultLabel.supportEncoding,
											fixArabic = defaultLabel.mFixArabic,
											fixHindi = defaultLabel.mFixHindi,
											symbols = defaultLabel.symbolStyle,
											effect = defaultLabel.effectStyle,
											effectColor = defaultLabel.effectColor,
											depth = defaultLabel.depth,
											pivot = defaultLabel.pivot
		};

		// Only a newly created container is appended; one returned by Find is already in the list.
		if(!containers.Contains(container))
			containers.Add (container);
	}

	public void SwitchLanguage(LanguageCode code){

		// Outside play mode, an object with no parent applies nothing on this call and asks
		// swtchAfter to call this method again after a wait.
		if (!Application.isPlaying && transform.parent == null) {
				StartCoroutine(swtchAfter(0.1f,code));
				return;
		}

		if (containers == null) {
			return;
		}

		if (defaultLabel == null) {
			defaultLabel = GetComponent<UILabel>();
		}

		if (defaultLabel == null) {
			throw new Exception("UILabel Not found on "  + gameObject.name);
		}

		string defVal = defaultLabel.text;

		// The entry is chosen by Translations.CurrentLanguage; the code argument only decides the
		// Hindi text conversion below.
		LabelContainer container = containers.Find (x => x.languageCode == Translations.CurrentLanguage);

		// With no entry, play mode falls back to the EN entry; edit mode, or play mode without an
		// EN entry, returns and leaves the label untouched.
		if (container == null) {
			Debug.LogError(" Not found on "  + gameObject.name);

			if(Application.isPlaying){
				container = containers.Find (x => x.languageCode == LanguageCode.EN);
				if(container == null){
					return;
				}
			}
			else{
				return;
			}
		}
		transform.localPosition = container.position;
		transform.localRotation = container.rotation;
		transform.localScale = container.scale;

		// A stored trueTypeFont is assigned when present; otherwise the stored UIFont is assigned,
		// even when it is null.
		if (container.labelInfo.trueTypeFont != null) {
			defaultLabel.trueTypeFont = container.labelInfo.trueTypeFont;
		} else {
			defaultLabel.font = container.labelInfo.font;
		}

		// For HI the saved text goes through utiles.ToHindi before display; other languages show
		// it exactly as saved.
		if (code == LanguageCode.HI) {
			defaultLabel.text = utiles.ToHindi(container.labelInfo.text);
		}else{
			defaultLabel.text = container.labelInfo.text;
		}
		defaultLabel.lineWidth = container.labelInfo.lineWidth;
		defaultLabel.maxLineCount = container.labelInfo.lineCount;
		defaultLabel.password = container.labelInfo.password;
		defaultLabel.mFixArabic = container.labelInfo.fixArabic;
		defaultLabel.mFixHindi = container.labelInfo.fixHindi;
		defaultLabel.supportEncoding = container.labelInfo.encoding;
		defaultLabel.symbolStyle = container.labelInfo.symbols;
		defaultLabel.effectStyle = container.labelInfo.effect;
		defaultLabel.effectColor = container.labelInfo.effectColor;
		defaultLabel.depth = container.labelInfo.depth;
		defaultLabel.pivot = container.labelInfo.pivot;



	}

	/// <summary>
	/// The wait is a fixed 0.1 seconds before it retries SwitchLanguage with the same code.
	/// </summary>
	IEnumerator swtchAfter(float sec,LanguageCode code){
		yield return new WaitForSeconds (0.1f);
		SwitchLanguage (code);
	}

	/// <summary>
	/// Returns the saved text for the current language, or an empty string when the list is empty
	/// or has no matching entry.
	/// </summary>
	public  string DefaultValue(){

		if (containers.Count == 0) {
			return string.Empty;
		}

		LabelContainer container = containers.Find (x => x.languageCode == Translations.CurrentLanguage);

		if (container != null) {
			return container.labelInfo.text;
		}
		return string.Empty;
	}


}
