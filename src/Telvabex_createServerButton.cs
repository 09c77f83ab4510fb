using UnityEngine;

/// <summary>
/// Click handler with no effect; the field is never assigned.
/// </summary>
public class Telvabex_createServerButton : MonoBehaviour {

    GameObject serverScreen;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    void OnClick() {
    }
}
