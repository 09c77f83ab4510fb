using UnityEngine;

public class WallWalk : MonoBehaviour
{
	private CarControl carControl;
	
	private RelayGUIInput rlInput;
	
	private float rigidVelocity;
	
	public float wallWalkTime;
	
	private float timeOffset = 0;

	// Use this for initialization
	void Start () 
	{
		carControl = GetComponent<CarControl>();
		if(rlInput == null)
		{
			rlInput = FindObjectOfType(typeof(RelayGUIInput)) as RelayGUIInput;
		}

	}
	
	// Update is called once per frame
	void Update ()
	{
		// is the game over?
		 
		if (rlInput != null && rlInput.isGameOver)
        {
            return;
        }
        // don't check for wallwalking if the car control is not assigned
		if(carControl == null)
		{
			return;
		}
		
		
		rigidVelocity = rigidbody.velocity.magnitude;
		
		
		// Wall time only changes while the car is moving faster than 1 m/s. When it stops, the run
		// is neither reported nor reset.
		if(rigidVelocity > 1f)
		{
			if(carControl.wallWalk)
			{
				wallWalkTime += Time.deltaTime;
			}
			else
			{
				// A finished run longer than timeOffset, zero by default, is reported once and the
				// timer restarts.
				if(wallWalkTime > timeOffset)
				{
					GameData.Wall_Walk(wallWalkTime);
				}
				wallWalkTime = 0;
			}
		}	
	}
}
