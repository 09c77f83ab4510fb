/*
 * On selecting a flag item, stores its flagInformation fileName under driver_flag_texture in
 * PlayerPrefsWrapper; items without one are ignored.
 */
using UnityEngine;


public class telvabex_flagSetter : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}

	void OnSelectItem(GameObject flag)
	{
		flagInformation c = flag.GetComponent <flagInformation>();
		if ( c )
		{
			PlayerPrefsWrapper.SetString( "driver_flag_texture" , c.fileName );
			Debug.Log("you select flag "  + c.fileName);
			
		}
		
	}
}
