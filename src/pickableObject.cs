using UnityEngine;

// A cone or item on the track: the first car to touch it collects it, the mode scores it and the next one spawns.
public class pickableObject : MonoBehaviour
{
	public float coneValue = 1f;
	public string item = string.Empty;
	public ShatterScreen shatterEffect;
	public bool collected;

	void OnTriggerEnter(Collider other)
	{
		if (collected)
			return;
		NetworkRigidbody player = other.GetComponentInParent<NetworkRigidbody>();
		if (player == null)
			return;
		collected = true;
		player.coneValue = coneValue;
		player.lastConeTransform = transform;
		player.itemCollected = item;
		if (item.Length == 0 && InitializeMultiplayerTimeTrialMode.instance != null)
			InitializeMultiplayerTimeTrialMode.instance.coneCollected(player);
		InitializeTimeTrialMode mode = InitializeTimeTrialMode.instance;
		if (mode != null && mode.enabled)
		{
			if (item.Length > 0)
				mode.itemCollected(player);
			else
				mode.coneCollected(player);
		}
		Destroy(gameObject);
		if (mode != null && mode.enabled && mode.nextCone == gameObject && !mode.session.isGameOver)
			mode.spawnCone();
	}
}
