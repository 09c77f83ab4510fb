using UnityEngine;


public class telvabex_arenaSetter : MonoBehaviour
{

    void Start()
    {
        // Disabled on start like telvabex_TimeSetter; message calls still reach OnSelectItem.
        Debug.LogError("prepare to delete. should i keep this ");
        this.enabled = false;
    }
    void OnSelectItem(GameObject level)
	{
		LevelInformation c = level.GetComponent <LevelInformation>();
        // Locked levels are never saved as the chosen scene.
        if (c && !c.isLocked)
		{
			PlayerPrefsWrapper.SetString( "scene" , c.name );
			Debug.Log("you select scene "  + c.name);
			
		}
		
	}
}
