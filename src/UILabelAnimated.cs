using UnityEngine;

// A label that shows new text at full alpha and fades it out after a moment.
public class UILabelAnimated : MonoBehaviour
{
	public float showTime = 1.5f;
	public float fadeTime = 0.5f;

	private UILabel label;
	private float shownAt = -100f;

	public string Text
	{
		get { return Label != null ? Label.text : string.Empty; }
		set
		{
			if (Label == null)
				return;
			Label.text = value;
			Label.alpha = 1f;
			shownAt = Time.realtimeSinceStartup;
		}
	}

	private UILabel Label
	{
		get
		{
			if (label == null)
				label = GetComponent<UILabel>();
			return label;
		}
	}

	void Update()
	{
		if (Label == null)
			return;
		float t = Time.realtimeSinceStartup - shownAt - showTime;
		if (t > 0)
			Label.alpha = Mathf.Clamp01(1f - t / fadeTime);
	}
}
