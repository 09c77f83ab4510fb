/*
 * Each time the object is enabled, shows the next tip label in rotation and hides the rest. The
 * index is stored in PlayerPrefs, so the rotation continues between sessions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tips : MonoBehaviour
{
	public List<UILabel> tips;

	private void OnEnable()
	{
		// The default of -1 makes the first run show index 0.
		int tipIndex = PlayerPrefs.GetInt("currentTip", -1);
		tipIndex++;
		// Also resets to 0 if the list has shrunk below the stored index.
		if (tipIndex >= tips.Count)
		{
			tipIndex = 0;
		}
		PlayerPrefs.SetInt("currentTip", tipIndex);
		for (int i = 0; i < tips.Count; i++)
		{
			if (i == tipIndex)
			{
				tips[i].enabled = true;
			}
			else
			{
				tips[i].enabled = false;
			}
		}
	}
}
