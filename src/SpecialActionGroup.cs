/*
 * Triggers the first currently visible special-action button, found through a lazily located
 * static instance.
 */
using UnityEngine;

public class SpecialActionGroup : MonoBehaviour {
	
	public UIButtonMessage[] specialbuttons;
	
	private static SpecialActionGroup _instance = null;
	public static SpecialActionGroup instance
	{
		get {
			
			if (_instance == null)
				_instance = GameObject.FindObjectOfType<SpecialActionGroup>();
			
			return _instance;
		}
	}
	
	public void FireActiveAction()
	{			
		foreach( UIButtonMessage btn_go in specialbuttons )
		{
			if( btn_go.gameObject.activeInHierarchy )
			{				
				// Sends OnPress(true) to the first button in array order that is active in the
				// hierarchy. break means at most one button fires.
				btn_go.gameObject.SendMessage("OnPress", true);
				break;
			}
		}		
	}
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
