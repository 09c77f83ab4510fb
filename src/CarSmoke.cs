/*
 * Turns on the car's children named Smoke for a given number of seconds and turns them off when
 * the countdown runs out.
 */
using UnityEngine;

public class CarSmoke : MonoBehaviour
{
	public static Color[] defaultColors = { Color.white, Color.gray, Color.black };

	public float smokeTimeLeft;

	public bool isSmoking
	{
		get { return smokeTimeLeft > 0; }
	}

	public static Color[] LoadColors()
	{
		// Returns a copy, so a caller that changes it leaves defaultColors as it was.
		return (Color[])defaultColors.Clone();
	}

	public void ApplySmoke(float seconds)
	{
		smokeTimeLeft = seconds;
		utiles.enableChildrenByName(transform, true, "Smoke");
	}

	void Update()
	{
		if (smokeTimeLeft <= 0)
			return;
		smokeTimeLeft -= Time.deltaTime;
		if (smokeTimeLeft <= 0)
		{
			smokeTimeLeft = 0;
			utiles.enableChildrenByName(transform, false, "Smoke");
		}
	}
}
