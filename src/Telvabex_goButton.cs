/*
 * Starts the chosen level from player prefs. For "path" games it first checks the path's progress
 * key and, if the path is locked, activates the difficulty button instead. Otherwise it saves
 * prefs, hides the whole UI root and loads the "scene" level. Start logs an error and disables
 * this component.
 */
using UnityEngine;

public class Telvabex_goButton : MonoBehaviour {

    public UIRadioButton difficultyButton;

    public GameObject loadingLabel;
	// Use this for initialization
	void Start () {
        Debug.LogError("prepare to delete. should i keep this ");
        this.enabled = false;
	}
	
	void Go () {

        string gameType = PlayerPrefsWrapper.GetString("gameType", "");

        if (gameType == "path")
        {
            // Example: scene "desert" and PathToLoad "2" give the key "Desert_2 Path_Status".
            string pathToLoad =UppercaseFirst( PlayerPrefsWrapper.GetString("scene")) +
                                "_" +
                                PlayerPrefsWrapper.GetString("PathToLoad", "") +
                                " Path_Status";
            bool locked = !PlayerProgress.IsUnlocked(pathToLoad);

            if (locked)  
            {
                Debug.Log(pathToLoad + "  path is locked ");
                
                difficultyButton.Activate();
                return;
            }
            
        }
        PlayerPrefsWrapper.Save();
        transform.root.gameObject.SetActiveRecursively(false);
        this.enabled = false;

        string level = PlayerPrefsWrapper.GetString("scene");
        ProgressLoadingLevel.loadLevel(level, false);

        Debug.Log("Go is called ");
    }
   

    public string UppercaseFirst(string s)
    {

        // s must be non-empty, because a[0] throws on an empty array.
        char[] a = s.ToCharArray();
        a[0] = System.Char.ToUpper(a[0]);
        return new string(a);


    }

}
