using UnityEngine;

/// <summary>
/// Shows each object only while its saved PlayerPrefs string equals the expected value, and hides
/// everything when this component is disabled.
/// </summary>
public class ActivateFromPlayerPref : MonoBehaviour
{
    [System.Serializable]
    public class Activator
    {
        // the key of the equal condition 
        public string key;
        // value of player pref with specific key delcared upwards
        public string val;
        // the object that will be activated or deactivated recursively 
        public GameObject obj;
    }

    // collection of Activators that are used to activate game object according to the condition of player prefs value
    public Activator[] activators;

    // Use this for initialization
    void Start()
    {
        DoActivate();
	}

    // method used to activate gameobjects according to the player prefs values in the collcetion
    private void DoActivate() {
        // foreach activator
        foreach (Activator item in activators)
        {
            // fetch the player pref value for the key
            string s = PlayerPrefsWrapper.GetString(item.key);
            // in case the value is the selected value activate the game objects
            if (s == item.val)
            {
                // Unlike OnDisable, this loop does not skip a null activator or object, so an
                // empty inspector slot throws here.
                item.obj.SetActiveRecursively(true);
            }
            else
            {
                // deactivate it
                item.obj.SetActiveRecursively(false);
            }
        }
    }
	/// <summary>
	/// Raises the enable event.
	/// </summary>
    void OnEnable()
    {
        // Runs again on every enable, so prefs changed while the object was hidden take effect
        // when it is shown.
        DoActivate();
    }
    void OnDisable()
    {
        foreach (Activator item in activators)
        {
            if (item != null && item.obj != null)
            {
                // deactivate all objects when disable
                item.obj.SetActiveRecursively(false);
            }
        }
    }
}
