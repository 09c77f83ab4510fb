/*
 * Forwards clicks as a named message to whichever object a UIGridSelected has selected. When told
 * a car was selected, it enables its child UITextureDynamic components and collider and plays
 * SprayCan only if the car's CarInformations lists body textures; otherwise it disables them. The
 * static Instance holds the most recently awoken copy.
 */
using UnityEngine;



public class UIButtonSendMessageToGridSelected : MonoBehaviour
{
	public UIGridSelected grid;
	
	public string function;
	
	
	public static UIButtonSendMessageToGridSelected Instance;
	
	void Awake()
	{
		Instance = this;
	}
	
	void Start()
	{
		
	}
	
	
	void OnClick()
	{
		if ( grid != null && grid.Selected != null )
		{
			grid.Selected.SendMessage( function );
		}
	}

	public void OnSelectItem(GameObject car)
	{
		// Objects without CarInformations leave the button's state unchanged.
		CarInformations c = car.GetComponent <CarInformations>();
		if ( c != null )
		{
			if ( c.allBodyTexturesNames.Length > 0 )
			{

				UITextureDynamic[] uiTextureDyn = gameObject.GetComponentsInChildren <UITextureDynamic>();
				foreach(UITextureDynamic uitd in uiTextureDyn)
				{
					uitd.enabled =  true;
				}
				
				gameObject.collider.enabled = true;

				Animator a = gameObject.GetComponent<Animator>();
				if (a) a.Play("SprayCan", -1 , 0);
			}
            else
			{
				UITextureDynamic[] uiTextureDyn = gameObject.GetComponentsInChildren <UITextureDynamic>();
				foreach(UITextureDynamic uitd in uiTextureDyn)
				{
					uitd.enabled = false;
				}
				gameObject.collider.enabled = false;
			}
		}

	}
}
