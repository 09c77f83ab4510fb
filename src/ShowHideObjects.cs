/*
 * Shows a group of objects when the main button is pressed and hides them again after showDuration
 * seconds of real time. While the group is shown, the main button collider is disabled.
 */
using UnityEngine;

public class ShowHideObjects : MonoBehaviour
{
    public GameObject mainButtonCollider;
    public GameObject[] allObjects;
    public bool enableOnStart = false;
    public float showDuration = 5f;
    private float lastTime;
    private bool mouseWasDown = false;

    // Use this for initialization
    void Start()
    {

        foreach (GameObject allObject in allObjects)
        {

            // Every object starts in the enableOnStart state. When that is true, OnMouseDown
            // starts the hide timer straight away.
            allObject.SetActiveRecursively(enableOnStart);
        }

        if (enableOnStart)
        {
            OnMouseDown();
        }
    }

    // Update is called once per frame
    void Update()
    {

        //INFO: this function hides the objects
        //if they are not touched after some seconds


        if (mouseWasDown)
        {
            // Real time keeps running when timeScale is zero, so the group still hides while the
            // game is paused. For example, with showDuration 5 and a press at 12.0, the group
            // hides on the first frame after 17.0.
            float timeNow = Time.realtimeSinceStartup;
            float timeDelta = timeNow - lastTime;
            if (timeDelta > showDuration)
            {

                foreach (GameObject allObject in allObjects)
                {

                    allObject.SetActiveRecursively(false);
                }

                mouseWasDown = false;
                mainButtonCollider.SetActiveRecursively(true);
                lastTime = Time.realtimeSinceStartup;

            }
            else
            {

            }

        }

    }

    public void OnMouseDown()
    {
        // Each press restarts the timer, so pressing again while the group is shown extends it.
        lastTime = Time.realtimeSinceStartup;
        mainButtonCollider.SetActiveRecursively(false);
        mouseWasDown = true;
        foreach (GameObject allObject in allObjects)
        {

            allObject.SetActiveRecursively(true);
        }

    }
}
