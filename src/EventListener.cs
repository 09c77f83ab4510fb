// A tap or grid selection made into events: OnClicked when tapped, OnSelect when its grid selects it, each with Data; left and right link neighbours.
using UnityEngine;

public class EventListener : MonoBehaviour
{
	public delegate void Handler(EventListener self, object data);

	public event Handler OnClicked;
	public event Handler OnSelect;
	public object Data;
	public EventListener left;
	public EventListener right;

	void OnClick()
	{
		if (OnClicked != null) OnClicked(this, Data);
	}

	void OnSelectItem()
	{
		if (OnSelect != null) OnSelect(this, Data);
	}
}
