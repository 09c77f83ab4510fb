/*
 * Plays car door animations through triggers on the child Animator. Offline cars open their doors
 * at Start. Cars created over Photon skip that and instead fire closeDoor when they are
 * instantiated. StartAnimation and EndAnimation find the Animator lazily if it isn't cached yet.
 */
using UnityEngine;

public class CarAnimations : MonoBehaviour
{
	private Animator animator;		// Reference to the car animator component.
	private bool shouldStartOnAwake = true;
	
	void Start()
	{
        if(PhotonNetwork.connected) return;
        
		if(animator == null)
			animator = GetComponentInChildren<Animator>();
		
		if(shouldStartOnAwake)
			StartAnimation();		// Start the car animations
	}

    void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        if (animator == null)
            animator = GetComponentInChildren<Animator>();

        if (animator)
            animator.SetTrigger("closeDoor"); 
    }
	
	public void StartAnimation()
	{
		if(animator == null)
			animator = GetComponentInChildren<Animator>();
		if(animator)
			animator.SetTrigger("openDoor");
	}
	
	public void EndAnimation()
	{
		if(animator == null)
			animator = GetComponentInChildren<Animator>();
		if(animator)
			animator.SetTrigger("closeDoor");
	}
}
