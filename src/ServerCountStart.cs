using UnityEngine;

// The room's start countdown label: counts the seconds down from Show until zero; Hide stops it.
public class ServerCountStart : MonoBehaviour
{
	public UILabel countLabel;
	float remaining;
	bool counting;

	public void Show(float seconds)
	{
		remaining = seconds;
		counting = true;
		if (countLabel != null) countLabel.gameObject.SetActive(true);
	}

	public void Hide()
	{
		counting = false;
		if (countLabel != null) countLabel.gameObject.SetActive(false);
	}

	void Update()
	{
		if (!counting) return;
		remaining = Mathf.Max(0f, remaining - Time.deltaTime);
		if (countLabel != null) countLabel.text = ((int)System.Math.Ceiling(remaining)).ToString();
		if (remaining <= 0f) counting = false;
	}
}
