/*
 * ProcessSpree picks a name for a run length and shows it on the label, and Update counts showTime
 * down each frame and hides the label at zero. A single cone is announced only while firstBlood is
 * still set.
 */
using UnityEngine;

// Announces cone sprees: the first cone of a run, then double, triple and longer runs.
public class ConeSpreeManager : MonoBehaviour
{
	public bool firstBlood = true;
	public string[] spreeNames = { "First Blood", "Double Cone", "Triple Cone", "Cone Spree", "Unstoppable" };
	public UILabel label;
	public float showTime = 2f;
	public int bestSpree;

	private float shownFor;

	public void ProcessSpree(int count)
	{
		if (count <= 0)
			return;
		if (count > bestSpree)
			bestSpree = count;
		string text = string.Empty;
		if (count == 1)
		{
			if (firstBlood)
				text = spreeNames[0];
			firstBlood = false;
		}
		else
		{
			// A count of 3 gives index 2, and any count past the end of the table reuses its last
			// name.
			text = spreeNames[Mathf.Min(count - 1, spreeNames.Length - 1)];
		}
		if (text.Length == 0)
			return;
		shownFor = showTime;
		if (label != null)
		{
			label.text = text;
			label.gameObject.SetActive(true);
		}
	}

	void Update()
	{
		if (shownFor <= 0)
			return;
		shownFor -= Time.deltaTime;
		if (shownFor <= 0 && label != null)
			label.gameObject.SetActive(false);
	}
}
