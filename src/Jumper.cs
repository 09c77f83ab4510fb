/*
 * Plays a jump effect. JumpOn turns on the particle emitter and the heatwave object and starts a
 * coroutine that shows an air-blast object at this transform for about 1.5 seconds, then destroys
 * it. JumpOff turns the effects off again, and Start calls it so they begin off.
 */
using UnityEngine;
using System.Collections;

public class Jumper : MonoBehaviour
{
	public ParticleEmitter emmitter;
	public GameObject heatwave;
	private NetworkRigidbody nbody;
	private GameObject airBlastObj;
	private bool jump = false;
	
	void Awake(){
		nbody = GetComponentInParent<NetworkRigidbody>();
	}
	
	// Use this for initialization
	void Start ()
	{
		JumpOff();
	}

	public void JumpOn(){
		emmitter.emit = true;
		heatwave.SetActive(true);
		jump = true;
		StartCoroutine(SpawnAirBlast());
	}
	public void JumpOff(){
		emmitter.emit = false;
		heatwave.SetActive(false);
		jump = false;
	}
	IEnumerator SpawnAirBlast(){
		if(airBlastObj){
			if(airBlastObj.activeSelf){
				airBlastObj.SetActive(false);
			}

			airBlastObj.SetActive(true);
			airBlastObj.transform.position = transform.position;
			airBlastObj.transform.rotation = transform.rotation;
			yield return new WaitForSeconds(1.5f);
		}else{
			float loadTime = Time.timeSinceLevelLoad;
			ResourceRequest req = Resources.LoadAsync<GameObject>("AirBlast");
			yield return req;
			if(req.asset)
				airBlastObj = (GameObject)Instantiate(req.asset, transform.position, transform.rotation);
			// The load time is taken off the wait so the blast lasts about 1.5 s from the request;
			// for example, a 0.4 s load leaves a 1.1 s wait.
			loadTime = Time.timeSinceLevelLoad - loadTime;
			yield return new WaitForSeconds(1.5f-loadTime);
		}

		if(airBlastObj){
			Destroy(airBlastObj);
		}

	}
}
