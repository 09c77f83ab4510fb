/*
 * Stores a selected level's LevelInformation name under TimeTrialDifficult. It disables itself at
 * Start, but messages still reach OnSelectItem.
 */
using UnityEngine;


public class telvabex_TimeSetter : MonoBehaviour
{

	void Start()
	{
        Debug.LogError("prepare to delete. should i keep this ");
        this.enabled = false;
	}
	void OnSelectItem(GameObject level)
	{
		LevelInformation c = level.GetComponent <LevelInformation>();
		if ( c )
		{
			PlayerPrefsWrapper.SetString( "TimeTrialDifficult" , c.name );
			Debug.Log("you select TimeTrialDifficult "  + c.name);
			
		}
		
	}
}
