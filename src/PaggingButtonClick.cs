/*
 * Handles a paging button: a click sends "OnUnSelectItem" to the grid's current selection and then
 * forces targetObject to be selected.
 */
using UnityEngine;

public class PaggingButtonClick : MonoBehaviour {

	public GameObject targetObject;
	public UIGridSelected grid;

	// Use this for initialization
	void Start () {
		;
	}

	void OnClick()
	{
		grid.Selected.SendMessage ("OnUnSelectItem");
		grid.ForceSelected (targetObject);
	}

	/// <summary>
	/// The selected look hides "icon" and shows "icon_d"; DeSelect reverses both.
	/// </summary>
	void Select(){
		// Enable / dSisable Checkmar
		utiles.enableChildrenByName (gameObject.transform, false, "icon");
		utiles.enableChildrenByName (gameObject.transform, true, "icon_d");
	}
	
	void DeSelect(){
		// Enable / Disable Checkmar
		utiles.enableChildrenByName (gameObject.transform, true, "icon");
		utiles.enableChildrenByName (gameObject.transform, false, "icon_d");
	}
}
