/*
 * On click, while this component is enabled, stores the fixed string val under key in
 * PlayerPrefsWrapper.
 */
using UnityEngine;



public class UIButtonSetPlayerPref : MonoBehaviour
{
	
	public string key;
	public string val;
	
	void Start()
	{
		
	}
	
	
	void OnClick()
	{
		if ( !this.enabled )
		{
			return;
		}
		
		PlayerPrefsWrapper.SetString( key , val );
		Debug.Log( "UIButtonSetPlayerPref : key is " + key + " -- val is   " + val );
	}
}
