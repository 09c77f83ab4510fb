/*
 * Loads scenes by name. loadTrackWithPath first stores the chosen path under the PathToLoad
 * preference key and then loads the TrackName scene.
 */
using UnityEngine;

public class LoadTrack : MonoBehaviour {
	
	public string TrackName = "Telvabex";
		
	public void loadTrackWithPath(string pathName){
		
		Debug.Log("pathname: "+ pathName);
		PlayerPrefsWrapper.SetString("PathToLoad", pathName);

        Application.LoadLevel(TrackName);
	}
    public void loadLevel(string levelName)
    {
        Application.LoadLevel(levelName);
    }
}
