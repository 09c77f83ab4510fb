/*
 * Colors child sprites as a bar, also while in the editor. The first progress percent of the
 * children take colors from colors, and the rest from dcolors. Redraws happen only when progress
 * or smoothColoring changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class progressBarGUI : MonoBehaviour {

	public int progress = 100;
	private int lastprogress = -1;
	public Color[] colors = {Color.white};
	public Color[] dcolors = {Color.black};
	public bool smoothColoring = true;
	
	private bool lastsc = true;
	
	Color getObjectColor (int id, Color[] ocolors)
	{
		if(ocolors.Length == 0) return Color.white;
		
		// Maps the child index onto the palette. For example, with 10 children and 2 colors, child
		// 4 gives 0.8, which picks index 0 when not smoothed.
		float mv = Mathf.Clamp((float)id*ocolors.Length/transform.childCount, 0, ocolors.Length-1);
		
		if (!smoothColoring)
			return ocolors[(int)mv];
			
		// When smoothed, child 4 becomes 0.6 and blends 60% toward color 1. For child 0 the blend
		// factor is negative, and Color.Lerp clamps it to the first color.
		mv -= 0.2f;
		
		int id1 = Mathf.Clamp((int)mv, 0, ocolors.Length-1);
		int id2 = Mathf.Clamp(id1+1, 0, ocolors.Length-1);
		float val = (mv-id1);
		return Color.Lerp(ocolors[id1], ocolors[id2], val);

	}
	
	void refreshChildern()
	{
		// Integer math: progress 55 over 10 children gives 5, so children 0–4 are filled.
		int p = progress*transform.childCount/100;
		for (int i = 0; i < transform.childCount; i++)
		{
			bool isBlue = i<p;
			Transform child = transform.GetChild(i);
			UISprite sp = child.GetComponent<UISprite>();
			if(sp)
			{
				if(isBlue)
					sp.color = getObjectColor(i, colors);
				else
					sp.color = getObjectColor(i, dcolors);
			}
		}
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		progress = Mathf.Clamp(progress, 0, 100);
		if(lastprogress != progress || smoothColoring != lastsc)
		{
			lastsc = smoothColoring;
			lastprogress = progress;
			refreshChildern();
		}
	}
	
}
