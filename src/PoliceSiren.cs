/*
 * Shows or hides a car's siren object to match CarControl.sirenOn. Start finds the CarControl and
 * the child named "Siren" if they were not assigned in the inspector and forces the siren off, and
 * then Update mirrors the flag every frame.
 */
using UnityEngine;

public class PoliceSiren : MonoBehaviour {

	
	private CarControl carControl;
	public Transform sirenObject;
	
	// Use this for initialization
	void Start () {
		
		if (carControl == null)
			carControl = GetComponent<CarControl>();
		
		if(sirenObject == null)
			sirenObject = utiles.findChildByName<Transform>(transform , "Siren" , false);
		
		carControl.sirenOn = false;
		
		
		
		
	}
	
	// Update is called once per frame
	void Update () {
		
		// If either reference is missing, the component does nothing instead of throwing each
		// frame.
		if(carControl == null || sirenObject == null)
			return;
		
		
		if (carControl.sirenOn) {			
			// SetActive is called only when the state actually differs, so nothing is toggled on
			// frames where it already matches.
			if(!sirenObject.gameObject.activeSelf)
			{	
				sirenObject.gameObject.SetActive (true);
			}

		} else {
		
			if(sirenObject.gameObject.activeSelf)
			{			
				sirenObject.gameObject.SetActive (false);
			}
		
		}
	}
}
