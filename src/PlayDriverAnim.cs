using UnityEngine;

// Added to a newly delivered car: plays the animations of the driver or delivery man sitting in it, once.
public class PlayDriverAnim : MonoBehaviour
{
	void Start()
	{
		foreach (Animation a in GetComponentsInChildren<Animation>())
			if (a.gameObject != gameObject) a.Play();
	}
}
