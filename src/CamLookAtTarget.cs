using UnityEngine;

public class CamLookAtTarget : MonoBehaviour
{
	public Transform target;

	public float distance = 10;
	public float height = 5;
	
	public CamLookAtTarget()
	{
	    
	}

	// Use this for initialization
	void Start ()
	{
	    
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		if (!target)
			return;

		// Copies the target's rotation but sits at a fixed world offset (distance on x and z,
		// height on y), so the offset does not turn with the target.
		transform.rotation = this.target.rotation;
		transform.position = new Vector3(target.position.x + distance, target.position.y + height, target.position.z + distance);
	}
}
