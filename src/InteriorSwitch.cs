/*
 * Links the camera's CamFixTo component to the CarInterior found above its Pos transform. When the
 * fixed camera is on, the interior is retargeted and shown; when it is off, ChangeTarget switches
 * back to normal and the interior is hidden. EnableHighRes always shows the interior, while
 * DisableHighRes runs the same on/off logic as Next.
 */
using UnityEngine;

public class InteriorSwitch : MonoBehaviour
{
    private static InteriorSwitch _instance;
    CamFixTo camFixTo;
    /// <summary>
    /// Found lazily with FindObjectOfType and cached; it stays null while no instance exists in the
    /// scene.
    /// </summary>
    public static InteriorSwitch instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<InteriorSwitch>();
            }
            return _instance;
        }
    }
    void Start()
    {
        camFixTo = GetComponent<CamFixTo>();
    }
    public void CallRetarget()
    {
        var enabled = camFixTo.enabled;
        var interior = camFixTo.Pos.GetComponentInParent<CarInterior>();
        
        if (enabled && interior != null)
        {
            interior.ReTarget();
        }
    }
    void Next()
    {
        if (camFixTo== null)
            return;
        var enabled = camFixTo.enabled;
        var interior = camFixTo.Pos.GetComponentInParent<CarInterior>();
       
        if (enabled)
        {
           
            if (interior != null)
            {
                interior.ReTarget();
            }
        }
        else
        {
            if (ChangeTarget.instance != null)
            {
                ChangeTarget.instance.SwitchToNormal();
            }
        }
        // With no interior, the camera mode has been handled above but nothing is shown or hidden.
        if (interior == null)
        {
            return;
        }
        interior.ShowInterior(enabled);
    }
    public void EnableHighRes()
    {
        var interior = camFixTo.Pos.GetComponentInParent<CarInterior>();
        if (interior == null)
        {
            return;
        }
        interior.ShowInterior(true);
    }

    public void DisableHighRes()
    {
        Next();
    }
}
