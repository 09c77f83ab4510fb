/*
 * Fades a row of labels in proportion to progress, also while in the editor, and copies the
 * visible color to a preview label. Each child covers an equal share of 0–100. Redraws happen only
 * when the clamped progress changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NewsLoading : MonoBehaviour
{
	private float lastprogress;
	public Transform[] children;
	public float progress = 100;
	public bool animate;
	public UILabel colorPreview;

	// Use this for initialization
	void Start ()
	{
		// Setting -1, which no clamped progress can equal, forces the first Update to redraw.
		lastprogress = -1;
		Update();
	}
	
	void refreshChildern()
	{
		if(children!=null && children.Length > 0)
		{
			float l = 100f/children.Length;
			for (int i = 0; i < children.Length; i++){
				Transform child = children[i];
				UILabel sp = child.GetComponent<UILabel>();
				if(sp)
				{
					Color c = sp.color;
					// With 4 children each share is 25. At progress 60 the alphas are 1, 1, 0.4
					// and 0.
					c.a = Mathf.Clamp((progress-i*l)/l, 0f, 1f);
					sp.color = c;
					// Later visible children overwrite earlier ones, so the preview takes the last
					// visible color at full alpha. At progress 0 it takes child 0.
					if(colorPreview && ((c.a>0) || (i==0 && progress ==0)))
					{
						c.a = 1f;
						colorPreview.color = c;
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(animate && this.enabled){
			// The sine gives 0–200 before clamping, so progress stays at 100 for the upper half of
			// each cycle.
			progress = mathUtiles.ToInt((Mathf.Sin(Time.realtimeSinceStartup)+1)*100);
		}
		
		progress = Mathf.Clamp(progress, 0, 100);
		if(lastprogress != progress)
		{
			lastprogress = progress;
			refreshChildern();
		}
	}
}
