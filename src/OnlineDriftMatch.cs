/*
 * Scores an online drift match as the average of its per-cone ranks, where a cone scores 100 if
 * the local player collected it and 0 otherwise.
 */
using System.Collections.Generic;

using UnityEngine;

public class DriftOnlineConeCollect
{
	public bool CollectedByMe;
	public int PlayerCount;

	public float GetRank()
	{
		if (CollectedByMe)
			return 100f;
		return 0f;
	}
}

public class DriftOnlineMatch
{
	public float PlayTime;

	public float PlayRank;

	public List<DriftOnlineConeCollect> PlayConeCollected = new List<DriftOnlineConeCollect> ();


	public float GetRank()
	{
		// A match with no cones gives a neutral 50; with 3 cones of which 2 were collected, the
		// result is 200 / 3 ≈ 66.7.
		if (PlayConeCollected.Count == 0)
			return 50f;

		float r = 0f;

		for (int i = 0; i < PlayConeCollected.Count; i++)
		{
			float cr = PlayConeCollected [i].GetRank ();

			r += cr;
		}

		return r / PlayConeCollected.Count;
	}
}
