using UnityEngine;

public class MainMenuButton : MonoBehaviour
{
    private GameObject camera;

    // Use this for initialization
    void Start()
    {
        // Looks for the HeartBeat object once at start; if none exists a press does nothing.
        HeartBeat hm = FindObjectOfType(typeof(HeartBeat)) as HeartBeat;
        if(hm)
        {
            camera = hm.gameObject;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnPress()
    {
        if(camera)
        {
            // Calls DoPulse by message on that object.
            camera.SendMessage("DoPulse");
        }
    }
}
