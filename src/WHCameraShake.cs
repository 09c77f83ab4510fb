/*
 * Jitters the local position around a rest point, fading the jitter linearly to nothing over
 * duration, then puts the object back at rest.
 */
using UnityEngine;

public class WHCameraShake : MonoBehaviour
{
	public float amount = 0.2f;
	public float duration = 0.5f;
	public float timeLeft;

	private Vector3 restPosition;

	public void Shake()
	{
		// Only a fresh shake records the rest point, so a shake restarted mid-shake never saves a
		// jittered position as rest.
		if (timeLeft <= 0)
			restPosition = transform.localPosition;
		timeLeft = duration;
	}

	void Update()
	{
		if (timeLeft <= 0)
			return;
		timeLeft -= Time.deltaTime;
		transform.localPosition = timeLeft > 0 ? restPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * amount * (timeLeft / duration) : restPosition;
	}
}
