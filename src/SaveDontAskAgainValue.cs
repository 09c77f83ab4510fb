/*
 * Passes Save on to the first DontAskAgain under this object's parent, if one exists.
 */
using UnityEngine;

public class SaveDontAskAgainValue : MonoBehaviour {

	void Start () {
	
	}

	public void Save() {
		DontAskAgain dontAskAgain = transform.parent.GetComponentInChildren<DontAskAgain>();

		if(dontAskAgain)
			dontAskAgain.Save();
	}
}
