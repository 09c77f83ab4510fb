/*
 * Logs an error each time it is enabled and does nothing else.
 */
using UnityEngine;

public class LocalizedImage : MonoBehaviour {

	void Start () {
	
	}

	void OnEnable (){
		Debug.LogError ("THIS IS USED");
	}
}
