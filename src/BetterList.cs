/*
 * Converts drag deltas into a vertical offset plus a first-row index for a list of count items
 * showing rowsCount rows. It then sends that index to UpdateItemsTarget.
 */
using UnityEngine;

public class BetterList : MonoBehaviour
{
    public int index;
    public Vector2 cellSize;
    public int count = 100;
    public int rowsCount = 5;
    public Vector2 uiScale = Vector2.one;
    public GameObject UpdateItemsTarget;

    public void DoFilling(int totalItems)
    {
        count = totalItems;
        Drag(Vector2.zero);
    }

    public void Drag(Vector2 delta)
    {
        Vector2 moveVector = Vector2.Scale(delta, uiScale);
        float pos = transform.localPosition.y + moveVector.y;

        if (count > rowsCount)
        {
            // Each whole cell of offset moves index one row and pulls pos one cell toward zero.
            // For example, with cellSize.y 40 and pos 95, index rises by 2 and pos ends at 15. A
            // zero cell height skips the loop.
            while (cellSize.y > 0f && Mathf.Abs(pos) > cellSize.y)
            {
                index += pos > 0f ? 1 : -1;
                pos = Mathf.MoveTowards(pos, 0, cellSize.y);
            }

            index = Mathf.Clamp(index, 0, count - rowsCount);

            // At either end, the leftover offset may only point back into range, so the list can't
            // be dragged past the first or last row.
            if (index == 0)
            {
                pos = Mathf.Max(pos, 0f);
            }
            if (index >= count - rowsCount)
            {
                pos = Mathf.Min(pos, 0f);
            }
        }
        else
        {
            index = 0;
            pos = 0;
        }

        transform.localPosition = new Vector3(transform.localPosition.x, pos, transform.localPosition.z);

        UpdateItemsTarget.SendMessage("UpdateItems", index, SendMessageOptions.RequireReceiver);
    }

    public void Scroll(float delta)
    {
    }
}
