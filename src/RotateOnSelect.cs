/*
 * Spins target about the up axis while selected and fades its sprites with selection. OnSelectItem
 * enables spinning and makes the sprites opaque, while OnUnSelectItem stops spinning and sets
 * their alpha to 0.2. OnSelect tells the grid's previous selection to unselect, then marks this
 * object selected.
 */
using UnityEngine;

public class RotateOnSelect : MonoBehaviour
{

	public UnityEngine.GameObject target;
	public float speed;
	private Vector3 temp;
	public UIGridSelected grid;
	
	public bool changeAlpa = true;

	void Start()
	{
	}

	void Update()
	{
		// Without a target, the component disables itself and stays off until the next
		// OnSelectItem.
		if (!target)
		{
			enabled = false;
			return;}
		target.transform.Rotate(Vector3.up, speed * Time.deltaTime);
	}

	void OnSelectItem()
	{
		enabled = true;
		if (changeAlpa)
		{
			// If there is no target, this object's own sprites are faded instead.
			GameObject targ = target ? target : this.gameObject;
			UISprite[] sprites = targ.GetComponentsInChildren<UISprite>();
			foreach (var item in sprites)
			{	
				Color cl = new Color(item.color.r,item.color.g,item.color.b,1);
				item.color = cl;
			}
		}
	}

	void OnUnSelectItem()
	{ 
		enabled = false;
		if (changeAlpa)
		{
			GameObject targ = target ? target : this.gameObject;
			UISprite[] sprites = targ.GetComponentsInChildren<UISprite>();
			foreach (var item in sprites)
			{ 
				Color cl = new Color(item.color.r, item.color.g, item.color.b,0.2f);
				item.color = cl;
			}
		}
	}

	void OnSelect()
	{
		if (grid)
		{
			if (grid.Selected != null && grid.Selected != gameObject)
			{
				grid.Selected.SendMessage("OnUnSelectItem");
			}
			grid.ForceSelected(gameObject);
		}
	}

}
