using UnityEngine;

/// Scrolls a view camera down at a steady speed so long text moves up like credits, starting again from where it was
/// enabled once it has gone the whole distance.
public class CreditScrollUp : MonoBehaviour
{
    public float speed = 20f;
    public float distance = 1000f;
    Vector3 start;

    void OnEnable()
    {
        start = transform.localPosition;
    }

    void Update()
    {
        Vector3 p = transform.localPosition;
        p.y -= speed * Time.deltaTime;
        if (start.y - p.y > distance) p.y = start.y;
        transform.localPosition = p;
    }
}
