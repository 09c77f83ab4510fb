/*
 * When enabled, moves the scene's NetworkLobby to "InitState" and polls Network.TestConnection
 * once per frame until the status is determined. It then shows the result in the label and about a
 * second later deactivates its own GameObject.
 */
using UnityEngine;
using System.Collections;

public class ConnectingTesting : MonoBehaviour {

    public UILabel message;
	// Use this for initialization
	void Start () {
	
	}
    void OnEnable()
    {
        // Started by name, so StopAllCoroutines in OnDisable ends it, including when the coroutine
        // deactivates this object itself.
        StartCoroutine("testConnection");
    }
    IEnumerator testConnection() {
      NetworkLobby lobby = (NetworkLobby)GameObject.FindObjectOfType(typeof(NetworkLobby));
      lobby.NextState("InitState");

      message.text = "checking connection"; 
      // Polled until the test reports a determined status.
      ConnectionTesterStatus result = Network.TestConnection ();
      while (result == ConnectionTesterStatus.Undetermined) {
          yield return null;
          result = Network.TestConnection ();
      }

      yield return new  WaitForSeconds(0.1f);
      message.text = result.ToString();

      Debug.Log ("ConnectingTesting : " + result.ToString ());


      yield return new WaitForSeconds (0.9f);
      gameObject.SetActiveRecursively (false);
    }
    void OnDisable()
    {
        StopAllCoroutines();
    }
	// Update is called once per frame
	void Update () {
	
	}
}
