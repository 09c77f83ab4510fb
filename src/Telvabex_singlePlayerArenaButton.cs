using UnityEngine;

/// <summary>
/// Placeholder button; Activate and DeActivate do nothing.
/// </summary>
public class Telvabex_singlePlayerArenaButton : MonoBehaviour {


    GameObject arena;

	// Use this for initialization
	void Start () {
	
	}

    void Activate() {
    }
    void DeActivate()
    {

    }
	// Update is called once per frame
	void Update () {

    
	}
}
