// Sits on a shutter's root: when the shutter's animation reaches its loading point it loads levelName while the shutter holds still.
using UnityEngine;

public class LoadSceneOnAnimTime : MonoBehaviour
{
	public string levelName = "";

	public void LoadTheLevel()
	{
		if (!string.IsNullOrEmpty(levelName)) Application.LoadLevel(levelName);
	}
}
