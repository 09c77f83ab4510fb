// Pages of a selection grid: with createIcons it makes one tab (from tabPrefab, a PaggingButtonClick) per itemsPerPage nodes; the tab of the selected
// node's page is told Select and the others DeSelect.
using System.Collections.Generic;
using UnityEngine;

public class UIGridPaging : MonoBehaviour
{
	public UIGridSelected grid;
	public GameObject tabPrefab;
	public Transform tabsParent;
	public int itemsPerPage = 4;
	public bool createIcons = true;
	readonly List<GameObject> tabs = new List<GameObject>();
	GameObject lastSelected;
	int lastCount = -1;

	void Update()
	{
		if (grid == null) return;
		if (createIcons && tabPrefab != null && grid.SortedChilds.Count != lastCount) BuildTabs();
		if (grid.Selected != lastSelected)
		{
			lastSelected = grid.Selected;
			MarkTabs();
		}
	}

	void BuildTabs()
	{
		lastCount = grid.SortedChilds.Count;
		foreach (GameObject t in tabs) if (t != null) Destroy(t);
		tabs.Clear();
		for (int i = 0; i < lastCount; i += Mathf.Max(1, itemsPerPage))
		{
			GameObject tab = Instantiate(tabPrefab);
			tab.transform.parent = tabsParent ? tabsParent : transform;
			PaggingButtonClick click = tab.GetComponent<PaggingButtonClick>();
			if (click != null)
			{
				click.grid = grid;
				click.targetObject = grid.SortedChilds[i].gameObject;
			}
			tabs.Add(tab);
		}
		MarkTabs();
	}

	void MarkTabs()
	{
		int index = lastSelected ? grid.SortedChilds.FindIndex(t => t != null && t.gameObject == lastSelected) : -1;
		int page = index < 0 ? -1 : index / Mathf.Max(1, itemsPerPage);
		for (int i = 0; i < tabs.Count; i++)
			if (tabs[i] != null) tabs[i].SendMessage(i == page ? "Select" : "DeSelect", SendMessageOptions.DontRequireReceiver);
	}
}
