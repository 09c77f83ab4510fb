/*
 * Pings a master server address and, once the ping completes, shows a join button. A click
 * restarts the ping coroutine, hides any leftover loading overlay and hides the button until the
 * new ping completes. The host label's text key comes from Namelabel when Init is called.
 */
using UnityEngine;
using System.Collections;

public class PhysicalServerInformation : MonoBehaviour {

    public string masterServerIP = string.Empty;
    public int masterServerPort;
    public string facilatorIP = string.Empty;
    public int facilatorPort;
	public int sentRate = 30;
    public UIGridSelected grid;
    private NetworkLobby lobby;
    public GameObject joinButton;
	
	public string Namelabel = "Server";

	void Start() {
	
		// Cached at start; it is null if no NetworkLobby exists in the scene.
		lobby = FindObjectOfType (typeof(NetworkLobby)) as NetworkLobby;
	}

	/// <summary>
	/// Expects a child named "hostLabel" that carries a UILabelDynamic.
	/// </summary>
	public void Init(){
		
		UILabelDynamic l = transform.FindChild("hostLabel").GetComponent<UILabelDynamic>();
		
		l.TextKey			= Namelabel;
	}
	
    /// <summary>
    /// Marks this entry as selected in the grid, shows a loading overlay and polls the ping about
    /// once per second for up to 10 seconds before giving up.
    /// </summary>
    IEnumerator testAndChange() {
		
        if (grid != null) {
            grid.ForceSelected(gameObject);
        }
		
		Manager m = FindObjectOfType (typeof(Manager)) as Manager;
		
		if(m){
			m.ShowLoading("ping master server",false,false,false);	
		}
		
        Ping tester = new Ping(masterServerIP);
		float oldTime = Time.realtimeSinceStartup;
		while(!tester.isDone) {
			float now = Time.realtimeSinceStartup;
			if((now - oldTime) > 10) {
				break;
			}
			
			float waitStart = Time.realtimeSinceStartup;
			while((Time.realtimeSinceStartup - waitStart) < 1f) yield return null;
		}
		
		if(m){
			m.HideLoading("ping master server");	
		}
		float t = Time.realtimeSinceStartup;
		
        // After a timeout the ping is still unfinished: only an error is logged and the join
        // button stays hidden.
        if (!tester.isDone) {
            Debug.LogError("ping failed");
			GuiManager gui = FindObjectOfType (typeof(GuiManager)) as GuiManager;
        }
        else {
			if(lobby) {
			}
			else {
				GuiManager gui = FindObjectOfType (typeof(GuiManager)) as GuiManager;
			}
            joinButton.SetActiveRecursively(true);
        }

    }

    void OnClick() {
		Manager m = FindObjectOfType (typeof(Manager)) as Manager;
		
		if(m){
			m.HideLoading("ping master server");	
		}
        joinButton.SetActiveRecursively(false);
        // Stopping by name works here because the coroutine is always started by name, so a second
        // click restarts the ping instead of running two at once.
        StopCoroutine("testAndChange");
        StartCoroutine("testAndChange");
    }

    void OnSelectItem() {

    }

    void OnUnSelectItem() {

    }

    void OnDestroy() {
		
		
    }

}
