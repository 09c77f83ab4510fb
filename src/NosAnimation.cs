/*
 * Plays the open or close clip only when isOpen changes, so repeated calls do nothing; without an
 * assigned Animation it uses the first found in children.
 */
using UnityEngine;

public class NosAnimation : MonoBehaviour
{
	public Animation nosAnimation;
	public string openClip = "NosOpen";
	public string closeClip = "NosClose";
	public bool isOpen;

	void Start()
	{
		if (nosAnimation == null)
			nosAnimation = GetComponentInChildren<Animation>();
	}

	public void PlayNosAnimationOpen()
	{
		if (isOpen)
			return;
		isOpen = true;
		if (nosAnimation != null)
			nosAnimation.Play(openClip);
	}

	public void PlayNosAnimationClose()
	{
		if (!isOpen)
			return;
		isOpen = false;
		if (nosAnimation != null)
			nosAnimation.Play(closeClip);
	}
}
