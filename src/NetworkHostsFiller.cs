/*
 * Drives a host list view. After a one-second delay it asks a NetworkLobby found in the scene to
 * enter "JointHostState". Every frame it eases each child's scale toward the hostIcon template's
 * scale and points each child's UIDragCamera at the shared viewCamera and rootForBounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class NetworkHostsFiller : MonoBehaviour
{
	public GameObject hostIcon;
	public UIGridPaging paging;
	public UIGridSelected grid;
	public UIDraggableCamera viewCamera;
	public Transform rootForBounds;
	public Vector2 cellSize;

	GuiManager gui;
	
	IEnumerator Start()
	{
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if (lobby)
		{
			// This runs only when a NetworkLobby exists; otherwise Start ends without changing any
			// state.
			yield return new WaitForSeconds(1f);
			lobby.NextState("JointHostState");
		}
	}
	public Vector3 scale = Vector3.one;

	void OnEnable()
	{
		if (!Manager.Instance.Release) Debug.Log("OnEnable NetworkHostsFiller");
		StartCoroutine("DoFill");
	}


	void OnDisable()
	{
		// Manager.Instance is tested before Release, so the log is skipped when no Manager
		// instance is available.
		if (Manager.Instance && !Manager.Instance.Release)
			Debug.Log("OnDisable NetworkHostsFiller");
		StopCoroutine("DoFill");
	}


	bool hostsAreChanged(NetworkLobby lobby)
	{
		return true;
	 
	}
	void Update() {

		for (int i = 0; i < transform.childCount; i++) {
			GameObject t = transform.GetChild (i).gameObject;
			Vector3 pos = hostIcon.transform.localScale;
			t.transform.localScale = Vector3.MoveTowards (t.transform.localScale, pos, Time.deltaTime);
			UIDragCamera c = t.GetComponent<UIDragCamera>();
			if (c)
			{ 	
				c.draggableCamera = viewCamera;
				c.draggableCamera.rootForBounds = rootForBounds;
				

			}
		}
	}

	void _Update()
	{
		for (int i = 0; i < transform.childCount; i++)
		{ 
			GameObject t = transform.GetChild(i).gameObject;
			Vector3 pos = Vector3.zero; 
			// Child i targets (-i*cellSize.x, -i*cellSize.y). For example, cellSize (0, 40) puts
			// the third child at y = -80, reached at one unit per second.
			pos.x -= i * cellSize.x;
			pos.y -= i * cellSize.y;
			t.transform.localPosition = Vector3.MoveTowards(t.transform.localPosition, pos, Time.deltaTime);
			UIDragCamera c = t.GetComponent<UIDragCamera>();
			if (c)
			{ 	
				c.draggableCamera = viewCamera;
				c.draggableCamera.rootForBounds = rootForBounds;

			}

		}
	}
	void DoFilling(NetworkLobby lobby) { 
		
	}
	
}
