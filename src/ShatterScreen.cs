using UnityEngine;

// A cone effect: the car that takes the cone gets a shattered screen for a while.
public class ShatterScreen : MonoBehaviour
{
	public GameObject overlay;
	public float duration = 3f;
	public float timeLeft;

	public void OnCarHit(GameObject car, NetworkRigidbody player)
	{
		if (player == null || !player.IsMine)
			return;
		timeLeft = duration;
		if (overlay != null)
			overlay.SetActive(true);
	}

	void Update()
	{
		if (timeLeft <= 0)
			return;
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0 && overlay != null)
			overlay.SetActive(false);
	}
}
