using UnityEngine;

/// Base of a BetterList row: remembers its full scale and starts collapsed until a row's Setup gives it data.
public class BetterListItem : MonoBehaviour
{
    protected bool inited;
    protected Vector3 targetScale;
    protected int imgsize = 50;

    protected void Awake()
    {
        if (inited) return;
        inited = true;
        targetScale = transform.localScale;
        transform.localScale = new Vector3(targetScale.x, 0, targetScale.z);
    }
}
