/*
 * Each physics step, lifts the rigidbody back to groundHeight if it has dropped below it; velocity
 * is left unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class PreventBelowGround : MonoBehaviour
{
    public float groundHeight;

    private Rigidbody rigid;

    void Awake()
    {
        rigid = this.GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        Vector3 pos = rigid.position;

        if (pos.y < groundHeight)
        {
            pos.y = groundHeight;
            rigid.position = pos;
        }
    }
}
