/*
 * On click, plays the root's closing animation, then pops the GUI. Legacy Animation clips are
 * rewound to their end and played backwards, and Close is invoked after the longest clip length.
 * Without them, every Animator plays "Exit" and Update pops once more than 0.6 real seconds have
 * passed. With neither, the GUI pops at once.
 */
using UnityEngine;
using System.Linq;

public class PopGuiButton : MonoBehaviour
{
	bool update = false;
	float startTime;
	void Start()
	{
	}

	void OnClick()
	{
		UnityEngine.Animation[] animationes = this.gameObject.transform.root.GetComponentsInChildren<UnityEngine.Animation>();
		if (animationes.Length > 0)
		{
			foreach (UnityEngine.Animation a in animationes)
			{
				a[a.clip.name].speed = -1;
				a[a.clip.name].normalizedTime = 1;
				a.Sample();
				a.Play();
			}

			Invoke("Close", animationes.ToList().Max(x => x.clip.length));
		}
		else
		{
			Animator[] animators = this.gameObject.transform.root.GetComponentsInChildren<Animator>();
			if (animators.Length > 0)
			{
				foreach (Animator a in animators)
				{
					a.Play("Exit");
				}
				update = true;
				startTime = Time.realtimeSinceStartup;
			}
			else
			{
				Close();
			}
		}
	}

	void Close()
	{
		GuiManager.Pop();
	}

	void Update()
	{
		if (update)
		{
			if ((Time.realtimeSinceStartup - startTime) > 0.6f)
			{
				update = false;
				Close();
			}
		}
	}
}
