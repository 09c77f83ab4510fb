/*
 * On start, records the application start, then uploads the game data.
 */
using UnityEngine;

public class ValidateScores : MonoBehaviour {
	
	private void Start ()
	{
		GameData.ApplicationStarted();
        GameData.Upload(null, null);
	}
}
