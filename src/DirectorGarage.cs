/*
 * Runs a garage camera session. Open turns on high-resolution interior, resets effects, remembers
 * the camera's local z and hides the garage car's Startupobjects children; Close stops recording
 * and undoes each of these. ZoomIn and ZoomOut step the camera's local z between maxZoomOut and
 * maxZoomIn, so Open must have set targetCam first. Focus and blur buttons toggle effect filters
 * and swap their icons. Destroying the component closes the session and reactivates the enableGui
 * objects.
 */
using UnityEngine;

public class DirectorGarage : MonoBehaviour
{
    private static DirectorGarage _instance;

    #region properties
    /// <summary>
    /// Found by a scene search on first use and cached. It stays null if no instance exists and is
    /// searched again on each access while null.
    /// </summary>
    public static DirectorGarage instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<DirectorGarage>();
            }
            return _instance;
        }
    }
    #endregion

    void OnDestroy()
    {
        Close();
        // enableGui objects are switched back on at teardown.
        foreach (GameObject g in enableGui)
        {
            g.SetActive(true);
        }
        snapShotMode = false;
    }

    public GameObject effectsPanel;
    public GameObject[] defaultEffects;
    void FocusClicked()
    {
        // The flag and both icons flip together: icon_d shows while the filter is on and icon
        // while it is off. defaultEffects[0] must be the focus button and defaultEffects[1] the
        // blur button.
        focusToggled = !focusToggled;
        EffectsManager.instance.ToggleFilter(3, focusToggled);
        utiles.findChildByName(defaultEffects[0], "icon_d", false).SetActive(focusToggled);
        utiles.findChildByName(defaultEffects[0], "icon", false).SetActive(!focusToggled);
    }
    void BlurClicked()
    {
        blurToggled = !blurToggled;
        EffectsManager.instance.ToggleFilter(8, blurToggled);
        utiles.findChildByName(defaultEffects[1], "icon_d", false).SetActive(blurToggled);
        utiles.findChildByName(defaultEffects[1], "icon", false).SetActive(!blurToggled);
    }

    #region Snap shot stuff

    private bool snapShotMode;
    private bool focusToggled;
    private bool blurToggled;

    public bool SnapShotMode
    {
        get
        {
            return snapShotMode;
        }
        set
        {
            snapShotMode = value;
        }
    }

    void HideAllControls()
    {
        effectsPanel.SetActive(false);
        foreach (GameObject g in defaultEffects)
        {
            g.SetActive(false);
        }
    }

    void ShowAllControls()
    {
        effectsPanel.SetActive(true);
        foreach (GameObject g in defaultEffects)
        {
            g.SetActive(true);
        }
    }
    #endregion

    #region ingame functionality

    private Transform targetCam;
    public GameObject[] enableGui;
    public void Open()
    {
        if (InteriorSwitch.instance != null)
        {
            InteriorSwitch.instance.EnableHighRes();
        }
        if (EffectsManager.instance != null)
        {
            EffectsManager.instance.ResetAll();
        }
        if (CameraRotate.instance != null)
        {
            targetCam = CameraRotate.instance.cameraObject.transform;
            // lastZ is what Close restores, so zoom changes made during the session are undone.
            lastZ = targetCam.localPosition.z;
        }
        if (CarInformations.garageCar != null)
        {
            utiles.enableChildrenByName(CarInformations.garageCar.transform, false, "Startupobjects");
        }
    }

    public void Close()
    {
        EveryplayManager.StopRecord();
        if (EffectsManager.instance != null)
        {
            EffectsManager.instance.ResetAll();
        }
        if (InteriorSwitch.instance != null)
        {
            InteriorSwitch.instance.DisableHighRes();
        }
        if (targetCam != null)
        {
            // Only z is restored; x and y stay where they are.
            targetCam.localPosition = new Vector3(targetCam.localPosition.x, targetCam.localPosition.y, lastZ);
        }
        targetCam = null;
        if (CarInformations.garageCar != null)
        {
            utiles.enableChildrenByName(CarInformations.garageCar.transform, true, "Startupobjects");
        }
    }

    float lastZ;

    public float maxZoomIn;
    public float maxZoomOut = -25;
    public int steps = 10;

    public void ZoomIn()
    {
        float localPos = targetCam.localPosition.z;
        // With the defaults maxZoomIn 0, maxZoomOut -25 and steps 10, step is 2.5. From z -3,
        // ZoomIn gives -0.5, and the next press clamps to 0. If steps is 0, step becomes infinite
        // and a single press jumps to the limit.
        float step = Mathf.Abs(maxZoomIn - maxZoomOut) / steps;

        if (localPos < maxZoomIn)
        {
            localPos += step;
            targetCam.localPosition = new Vector3(targetCam.localPosition.x, targetCam.localPosition.y, Mathf.Clamp(localPos, maxZoomOut, maxZoomIn));
        }
        else
        {
            // Already at or past the near limit, the camera snaps exactly onto it.
            targetCam.localPosition = new Vector3(targetCam.localPosition.x, targetCam.localPosition.y, maxZoomIn);
        }
    }

    public void ZoomOut()
    {
        float localPos = targetCam.localPosition.z;
        float step = Mathf.Abs(maxZoomIn - maxZoomOut) / steps;
        // This mirrors ZoomIn, stepping away toward maxZoomOut and snapping onto it once reached.
        if (localPos > maxZoomOut)
        {
            localPos -= step;
            targetCam.localPosition = new Vector3(targetCam.localPosition.x, targetCam.localPosition.y, Mathf.Clamp(localPos, maxZoomOut, maxZoomIn));
        }
        else
        {
            targetCam.localPosition = new Vector3(targetCam.localPosition.x, targetCam.localPosition.y, maxZoomOut);
        }
    }

    #endregion
}
