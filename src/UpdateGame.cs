/*
 * Survives scene loads, and a click opens the configured Google Play URL.
 */
using UnityEngine;

public class UpdateGame : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	void OnClick()
	{
		Application.OpenURL(ConfigFile.GooglePlayUrl);
	}
	
}
