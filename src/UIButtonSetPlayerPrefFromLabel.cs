/*
 * On click, stores the assigned UILabel's current text under key in PlayerPrefsWrapper, whether or
 * not the component is enabled.
 */
using UnityEngine;




public class UIButtonSetPlayerPrefFromLabel : MonoBehaviour
{
	
	public string key;
	public UILabel label;
	
	void Start()
	{
		
	}
	
	
	void OnClick()
	{
		PlayerPrefsWrapper.SetString( key , label.text );
		Debug.Log( "UIButtonSetPlayerPref : key is " + key + " -- val is   " + label.text );
	}
	
	
}
