/*
 * A networked pickup. Start caches its PhotonView and reports the spawn position and item to
 * GameData. Any car hitting it removes it, but only the local player's car reports the collection,
 * and item 0 also shows the +10 nos effect.
 */
using UnityEngine;

public class SupplySupportItem : MonoBehaviour {
	public int item;
	
	private PhotonView photon;

	// Use this for initialization
	void Start () 
	{
		if(photon == null)
			photon = gameObject.GetComponent ("PhotonView") as PhotonView;
		
		GameData.ItemSpawnedAt(transform.position, item);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnDisable()
	{
		Debug.Log("OnDisable "+ gameObject.name);
	}
	
	void OnDestroy()
	{
		Debug.Log("OnDestroy "+ gameObject.name);
	}
	
	void OnCollisionEnter(Collision collision) 
	{
		print("OnCollisionEnter  " + collision);
				
		CarControl car = collision.gameObject.GetComponent<CarControl>();
        if (car != null)
        {
        	if(RelayGUIInput.instance != null && RelayGUIInput.instance.CarObject == car.gameObject)
            {
                GameData.ItemCollectedAt(transform.position, item);	
                
                if(item == 0)
                {
            		RelayGUIInput.instance.ShowAdd10NosEffect();
                }
            }
            if(photon == null)
            	photon = gameObject.GetComponent("PhotonView") as PhotonView;
            
            photon.transform.parent = null;
            if(photon.isMine)
            {
            	PhotonNetwork.Destroy(photon);
            } 
            else 
            {
            	// Only the owning client calls PhotonNetwork.Destroy; other clients move their
            	// copy far off so it cannot be hit again before the owner's destroy reaches them.
            	transform.position = new Vector3(9999,99999,99999);
            }
        }
	}
}
