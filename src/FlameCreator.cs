/*
 * FireToggle turns on the children named Flame for flameTime seconds, and Update turns them off at
 * zero. A new call restarts the timer.
 */
using UnityEngine;

public class FlameCreator : MonoBehaviour
{
	public float flameTime = 1.5f;
	public float flameTimeLeft;

	public void FireToggle()
	{
		flameTimeLeft = flameTime;
		utiles.enableChildrenByName(transform, true, "Flame");
	}

	void Update()
	{
		if (flameTimeLeft <= 0)
			return;
		flameTimeLeft -= Time.deltaTime;
		if (flameTimeLeft <= 0)
		{
			flameTimeLeft = 0;
			utiles.enableChildrenByName(transform, false, "Flame");
		}
	}
}
