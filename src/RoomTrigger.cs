/*
 * Forwards cars entering and leaving this trigger to the MysteryRoom above it in the hierarchy.
 * Only colliders named "carcolider" (any case) count, and the collider's grandparent object is
 * passed on as the car.
 */
using UnityEngine;

public class RoomTrigger : MonoBehaviour
{
    private MysteryRoom mysteryRoom;

    private void Awake()
    {
        // Cached once; when no parent room exists, both trigger callbacks return immediately.
        mysteryRoom = GetComponentInParent<MysteryRoom>();
    }

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void OnTriggerEnter(Collider collider)
    {
        if (mysteryRoom == null || collider.name.ToLower() != "carcolider")
            return;
        mysteryRoom.CarEnteredRoom(this, collider.transform.parent.parent.gameObject);
    }

    private void OnTriggerExit(Collider collider)
    {
        if (mysteryRoom == null || collider.name.ToLower() != "carcolider")
            return;
        mysteryRoom.CarExitedRoom(this, collider.transform.parent.parent.gameObject);
    }
}
