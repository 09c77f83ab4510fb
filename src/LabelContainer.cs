/*
 * Serializable record holding a language, placement values and one label's settings.
 */
using UnityEngine;

[System.Serializable]
public class LabelContainer
{
public string language;
public LanguageCode languageCode = LanguageCode.N;
public Vector3 position;
public Quaternion rotation;
public Vector3 scale;

	public LabelInfo labelInfo;
}
