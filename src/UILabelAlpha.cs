/*
 * Every frame, in edit mode too, copies Alpha into the sibling UIWidget's alpha2, caching the
 * widget after the first lookup.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UILabelAlpha : MonoBehaviour
{
	UIWidget _widget = null;

	UIWidget widget
	{
		get
		{
			if (_widget == null)
			{
				_widget = GetComponent<UIWidget>();
			}
			return _widget;
		}
	}

	[Range(0, 1)]
	public float Alpha = 1;

	void Update()
	{
		widget.alpha2 = Alpha;
	}
}
