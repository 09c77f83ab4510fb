using UnityEngine;
using System.Collections;

public class ConnectingTesting : MonoBehaviour {

    public UILabel message;
	// Use this for initialization
	void Start () {
	
	}
    void OnEnable()
    {
        StartCoroutine("testConnection");
    }
    /// <summary>
    /// Resets the lobby, shows the connection test result for about 1 s, then hides itself.
    /// </summary>
    IEnumerator testConnection() {
      // Throws when no NetworkLobby exists.
      NetworkLobby lobby = (NetworkLobby)GameObject.FindObjectOfType(typeof(NetworkLobby));
      lobby.NextState("InitState");

      message.text = "checking connection"; 
      // Sampled once; the status shown may still be an undetermined value.
      ConnectionTesterStatus result = Network.TestConnection ();

      yield return new  WaitForSeconds(0.1f);
      message.text = result.ToString();

      Debug.Log ("ConnectingTesting : " + result.ToString ());


      yield return new WaitForSeconds (0.9f);
      gameObject.SetActiveRecursively (false);
    }
    void OnDisable()
    {
        // Hiding stops the test, so re-enabling starts it fresh.
        StopAllCoroutines();
    }
	// Update is called once per frame
	void Update () {
	
	}
}
