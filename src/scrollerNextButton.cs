using UnityEngine;

// The garage's next/previous car arrow: selects the neighbouring car of the car grid, wrapping at either end.
public class scrollerNextButton : MonoBehaviour
{
	public UIGridSelected grid;
	public bool previous;

	void OnClick()
	{
		if (grid == null) return;
		if (grid.SortedChilds.Count == 0) grid.CalculatedSorted();
		int n = grid.SortedChilds.Count;
		if (n == 0) return;
		int at = grid.Selected == null ? -1 : grid.SortedChilds.FindIndex(t => t != null && t.gameObject == grid.Selected);
		int next = ((at + (previous ? -1 : 1)) % n + n) % n;
		if (at < 0) next = previous ? n - 1 : 0;
		grid.Selected = grid.SortedChilds[next].gameObject;
	}
}
