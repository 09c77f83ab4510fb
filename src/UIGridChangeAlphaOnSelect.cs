/*
 * Reacts to grid selection messages by enabling or disabling itself. It sets the alpha of every
 * UISprite and UILabel under target, or under this object when target is unset, to selectedAlpha
 * or unselectedAlpha, keeping each widget's RGB.
 */
using UnityEngine;


public class UIGridChangeAlphaOnSelect : MonoBehaviour
{

	public GameObject target = null;

	public float selectedAlpha;
	public float unselectedAlpha = 0; 

	// Use this for initialization
	void Start ()
	{
	
	}

	void OnSelectItem()
	{
		this.enabled = true;

		// Unity object truthiness is used here, so a destroyed target also falls back to this
		// object.
		GameObject t = ( target ) ? target : gameObject;
		
		UISprite[] sps = t.GetComponentsInChildren <UISprite>();
		foreach(UISprite sp in sps)
		{
			Color nwCol = new Color(sp.color.r , sp.color.g , sp.color.b , selectedAlpha );
			sp.color=nwCol;
		}

		UILabel[] lbs = t.GetComponentsInChildren <UILabel>();
		foreach(UILabel lb in lbs)
		{
			Color nwCol = new Color(lb.color.r , lb.color.g , lb.color.b , selectedAlpha );
			lb.color=nwCol;
		}
	}
	void OnUnSelectItem()
	{
		this.enabled = false;
		

		GameObject t = ( target ) ? target : gameObject;
		
		UISprite[] sps = t.GetComponentsInChildren <UISprite>();
		foreach(UISprite sp in sps)
		{
			Color nwCol = new Color(sp.color.r , sp.color.g , sp.color.b , unselectedAlpha );
			sp.color=nwCol;
		}
		
		UILabel[] lbs = t.GetComponentsInChildren <UILabel>();
		foreach(UILabel lb in lbs)
		{
			Color nwCol = new Color(lb.color.r , lb.color.g , lb.color.b , unselectedAlpha );
			lb.color=nwCol;
		}

	}

}
