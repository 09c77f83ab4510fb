// The game's selection grid: its nodes are the active children of nodesParent (or of its own object) in layout order; selecting a node tells it OnSelectItem,
// the node selected before OnUnSelectItem, and every receiver OnSelectItem(node). The first node is selected at start.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGridSelected : MonoBehaviour
{
	public enum Alighnment { Horizontal, Vertical, Both }

	public Alighnment alignment = Alighnment.Horizontal;
	public GameObject nodesParent;
	public GameObject[] receivers;
	public bool selectFirstOnStart = true;
	[HideInInspector] public List<Transform> SortedChilds = new List<Transform>();
	GameObject selected;

	public GameObject Selected
	{
		get { return selected; }
		set { if (value != selected) ForceSelected(value); }
	}

	void Start()
	{
		CalculatedSorted();
		if (selected == null && selectFirstOnStart && SortedChilds.Count > 0) ForceSelected(SortedChilds[0].gameObject);
	}

	// Horizontal grids run left to right, vertical ones top to bottom, and Both row by row.
	public void CalculatedSorted()
	{
		Transform root = nodesParent ? nodesParent.transform : transform;
		var nodes = new List<Transform>();
		for (int i = 0; i < root.childCount; i++)
			if (root.GetChild(i).gameObject.activeSelf) nodes.Add(root.GetChild(i));
		if (alignment == Alighnment.Horizontal) SortedChilds = nodes.OrderBy(t => t.localPosition.x).ToList();
		else if (alignment == Alighnment.Vertical) SortedChilds = nodes.OrderByDescending(t => t.localPosition.y).ToList();
		else SortedChilds = nodes.OrderByDescending(t => t.localPosition.y).ThenBy(t => t.localPosition.x).ToList();
	}

	public void ForceSelected(GameObject node)
	{
		GameObject old = selected;
		selected = node;
		if (old != null && old != node) old.SendMessage("OnUnSelectItem", SendMessageOptions.DontRequireReceiver);
		if (node == null) return;
		node.SendMessage("OnSelectItem", node, SendMessageOptions.DontRequireReceiver);
		if (receivers == null) return;
		foreach (GameObject r in receivers)
			if (r != null && r != node) r.SendMessage("OnSelectItem", node, SendMessageOptions.DontRequireReceiver);
	}
}
