/*
 * Slides this object along x between two anchor transforms when ToggleOpenClose is called. A
 * moving flag blocks new toggles until the current slide ends, and OnEnable resets both the toggle
 * and that flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CloseOpenGUI : MonoBehaviour
{
    public UIToggle openCloseToggle;
    public Transform openPos;
    public Transform closePos;
    private bool moving;
    public float speed = 10;

    void Awake()
    {
        
    }

	// Use this for initialization
	void Start ()
    {
       
	}

    void OnEnable()
    {
        openCloseToggle.State = false;
        moving = false;
    }

    public void ToggleOpenClose()
    { 
        if (moving)
            return;

        // A false state slides to closePos and a true state to openPos, and the state is then
        // flipped.
        if (openCloseToggle.State)
            StartCoroutine(move(openPos));
        else
            StartCoroutine(move(closePos));

        openCloseToggle.State = !openCloseToggle.State;
    }

    IEnumerator move(Transform target)
    {
        
        moving = true;
        while (Mathf.Abs(target.position.x - transform.position.x) >= 0.001f)
        {
            Vector3 p = transform.position;
           
            // Each frame closes a fixed share of the remaining x gap, so the slide slows as it
            // nears the target. With speed 10 and deltaTime 0.02, it covers 20% of the gap per
            // frame.
            p.x = p.x + (target.position.x - p.x) * Time.deltaTime * speed;
            transform.position = p;
            yield return null;
        }
        // Once the gap is under 0.001, the object snaps to the full target position, including y
        // and z.
        transform.position = target.position;
        moving = false;
    }

}
