/*
 * Deactivates every direct child of this object on start and reactivates them all when this object
 * receives a mouse-down.
 */
using UnityEngine;

public class ButtonVisibility : MonoBehaviour {

	public bool shouldHide = false;
	
	void Start () {
	
		hideButton ( true );
	}

	void OnPress ( bool flag )
	{
	}
	
	void OnHover ( bool flag )
	{
	}
	
	void OnMouseDown ()
	{
		hideButton ( false );
	}
	
	void hideButton ( bool flag  )
	{
		if ( flag )
		{
			foreach ( Transform child in transform )
			{
				child.gameObject.active = false;
			}
		}
		else 
		{
			foreach ( Transform child in transform )
			{
				child.gameObject.active = true;
			}
		}
	}
}
