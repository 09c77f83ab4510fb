/*
 * When a NetworkBall hits this object, spawns Effect at the first contact point with its up axis
 * along the contact normal, then destroys it after Period seconds.
 */
using UnityEngine;

public class HitWallEffect : MonoBehaviour {
	public GameObject Effect;
	public float Period;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnCollisionEnter(Collision c){
		NetworkBall ball = c.gameObject.GetComponent<NetworkBall>();
		if(ball != null){
			if(Effect){
				GameObject gObj = GameObject.Instantiate(Effect) as GameObject;
				gObj.transform.position = c.contacts[0].point;
				gObj.transform.up = c.contacts[0].normal;
				GameObject.Destroy(gObj,Period);
			}else{
				Debug.LogWarning("HitWallEffect: Effect is null");
			}
		}
	}
}
