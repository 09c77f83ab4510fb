/*
 * Moves the selection of the UIGridSelected on the object named arenaGrid one child left or right
 * in transform order. When the selection is already at that end, the grid is moved along x by
 * boarderShift instead. The grid is found by name once at Start, so it must exist by then.
 */
using UnityEngine;



public class telvabex_arena_nextButton : MonoBehaviour
{
	public enum NextType
	{
		Left,
		Right,
	}

	public NextType type;

	public float boarderShift;

	private GameObject arenaGrids;
	// Use this for initialization
	void Start ()
	{
		arenaGrids = GameObject.Find ("arenaGrid");
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	private Vector3 temp;
	void OnClick()
	{
		if(arenaGrids)
		{
            UIGridSelected gs = arenaGrids.GetComponent<UIGridSelected>();
            if(gs)
            {
                // The selection is captured before the loop, so setting gs.Selected inside it
                // cannot cause a second step on a later child.
                GameObject nextSelected = gs.Selected;
                for (int i = 0; i < arenaGrids.transform.childCount; ++ i)
                {
                    if (arenaGrids.transform.GetChild(i).gameObject == nextSelected)
                    {
                        if (this.type == NextType.Right)
                        {
                            // Right clamps to the last child: with 5 children and the selection at
                            // index 4, m stays 4, the target equals the selection, and the grid
                            // moves left by boarderShift.
                            int m = Mathf.Min(i + 1, arenaGrids.transform.childCount - 1);
                            GameObject toSelect = arenaGrids.transform.GetChild(m).gameObject;
                            if (toSelect != gs.Selected)
                            {
                                gs.Selected = toSelect;
                            }
                            else
                            {
                                //Move the grids.
                                temp = arenaGrids.transform.position;
                                temp.x -= this.boarderShift;
                                arenaGrids.transform.position = temp;
                            }
                        }
                        else
                        {
                            int m = Mathf.Min(i + 1, arenaGrids.transform.childCount - 1);
                            // Left clamps to index 0, so at the first child the grid moves right
                            // by boarderShift instead of changing the selection.
                            GameObject toSelect = arenaGrids.transform.GetChild(Mathf.Max(i - 1, 0)).gameObject;
                            if (toSelect != gs.Selected)
                            {
                                gs.Selected = toSelect;
                            }
                            else
                            {
                                //Move the grids.
                                temp = arenaGrids.transform.position;
                                temp.x += this.boarderShift;
                                arenaGrids.transform.position = temp;
                            }

                        }
                    }
                }
            }
			
		}
	}
}
