using UnityEngine;
using System.Collections;

/// <summary>
/// Spawns a networked pickup here. If destroyAfter is not -1, it is removed after that many
/// seconds.
/// </summary>
public class SupplySpawnPoint : MonoBehaviour {
	
	public string prefab;
	private GameObject created;
	public int destroyAfter = -1;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Spawn()
	{
		// Only the last spawn is kept here; each pending destroy remembers the object it was
		// started for.
		created = PhotonNetwork.Instantiate(prefab, transform.position, transform.rotation, 0);
		
		if(destroyAfter != -1)
		{
			StartCoroutine(dodestroy(destroyAfter));
		}
	}
	
	IEnumerator dodestroy(int delay)
	{
		GameObject target = created;
		yield return new WaitForSeconds(delay);
		
		PhotonNetwork.Destroy(target);
	}
}
