/*
 * Starts a coroutine looked up by the name "DoFill" whenever the component is enabled, and stops
 * it by the same name on disable, logging both outside release builds.
 */
using UnityEngine;

public class NetworkPlayersFiller : MonoBehaviour
{
	public GameObject playerPref;
	public UIGridPaging paging;
	public UIGridSelected grid;
	public UIDraggableCamera viewCamera;
	public Transform rootForBounds;
	public float cellHeight;
	public Transform playerPos;

	public Vector3 scale = Vector3.one;
	 

	void Start()
	{
	}

	void OnEnable()
	{
		if (!Manager.Instance.Release) Debug.Log("start NetworkPlayersFiller");
		StartCoroutine("DoFill");
	}

	void OnDisable()
	{
		if (Manager.Instance && !Manager.Instance.Release)
			Debug.Log("stop NetworkPlayersFiller");
		StopCoroutine("DoFill");
	}

	void OnDestroy()
	{
	}



}
