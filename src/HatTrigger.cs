/*
 * Watches its collider for the car held in carMain.Cars[0]. On a matching hit it sends "hitHat"
 * with that car's NetworkRigidbody to the object named MAIN, then removes itself.
 */
using UnityEngine;
 
public class HatTrigger : MonoBehaviour
{

	CarMain carMain;
	public Transform SnowManBase;

	// Use this for initialization
	void    Start ()
	{
        this.carMain = FindObjectOfType(typeof(CarMain)) as CarMain;
		SnowManBase = gameObject.transform.parent.FindChild("SnowManBase");
		
	}
	
	void OnCollisionEnter (Collision collision)
	{
		if (false == collision.collider.enabled || SnowManBase == null)
        {
			return;
		}
		
		Debug.Log("Hat collided with " +collision);
		// The hit collider is expected to sit two levels below the car root that holds CarControl.
		Transform nameLogo = collision.collider.transform.parent.parent;
		if (nameLogo == null)
        {
		    return;
		}
		
		CarControl rCarControl = nameLogo.GetComponent<CarControl>();
		if (null != rCarControl && null != this.carMain && this.carMain.Cars[0] == rCarControl)
		{
			NetworkRigidbody nRigidBody = nameLogo.GetComponent<NetworkRigidbody>();
			GameObject.Find("MAIN").SendMessage("hitHat", nRigidBody,SendMessageOptions.DontRequireReceiver);
			// Destroys only this component, not the GameObject, so later hits are ignored.
			GameObject.Destroy(this);
		}	
	}
}
