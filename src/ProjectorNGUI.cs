/*
 * Runs the garage's decal and paint editor: it shows and hides the tool and tab panels by playing
 * legacy animations forward or backward and scheduling the next step with Invoke after each clip's
 * length, and it enters and leaves edit mode by disabling other cameras and restoring them
 * afterwards. While doEdit is true, Update links the selected decal of the shared TextureProjector
 * to a screen gizmo according to moveGizmoType, steers the camera toward the decal or a preset
 * view, and eases the field of view toward targetFOV from scroll and pinch input. The
 * allCreatedDecals buttons are inserted and swapped at the same indices as projector.Decals.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ProjectorNGUI : MonoBehaviour
{
    /// <summary>
    /// Lower bound for setFOV; the upper bound is the camera's field of view recorded in Start.
    /// </summary>
    public float MinFOV = 20f;
    /// <summary>
    /// Cameras switched off by editDecalsDelay; stopEditDelay turns them and their UICamera back on
    /// and empties the list.
    /// </summary>
    private List<Camera> restore = new List<Camera>();
    /// <summary>
    /// Current preset view in the SwitchCamera cycle; Free means none, and a finger rotation of the
    /// camera sets it back to Free.
    /// </summary>
    internal CameraView camMode = CameraView.Free;
    /// <summary>
    /// Preset pose under camPoses that Update steers the camera toward for as long as this is
    /// non-null; gizmo drags, selecting a decal and finger rotation clear it.
    /// </summary>
    internal GameObject camModeTarget;

    /// <summary>
    /// SwitchCamera steps Free, Left, Front, Right, Back, Top and then wraps from Top to Left, so
    /// Free is only re-entered through FingerGestures_OnFingerMove.
    /// </summary>
    internal enum CameraView
    {
        Free,
        Left,
        Front,
        Right,
        Back,
        Top
    }

    /// <summary>
    /// Set in Awake, so it refers to whichever instance ran Awake last.
    /// </summary>
    public static ProjectorNGUI Instance;
    public Transform Gizmo;
    public Camera GizmoCamera;
    public UIToggle MirrorUI;
    public UIToggle CloneUI;
    public UIToggle FlipXUI;
    public UIToggle FlipYUI;
    public UIToggle PaintThroughUI;
    public UIButtonMessage DeleteDecalUI;
    public UIButtonMessage SaveDecalUI;
    public UIToggle EditDecalButton;
    public UIToggle EditBodyColorButton;
    public UIToggle EditRimButton;

    public CreatedDecalButtonNGUI CreatedDecalButtonTemplate;
    /// <summary>
    /// Gizmo's world position at Awake; AddDecal moves the gizmo back here before creating a new
    /// decal.
    /// </summary>
    Vector3 gizmoCenter;

    public GameObject BodyPaintPanel;
    public GameObject DecalPanel;
    public GameObject RimPanel;
    public GameObject CustomizePanel;
    public GameObject ButtonsPanel;
    public GameObject GizmoPanel;
    public GameObject CreadedDecalsPanel;
    public GameObject ToolsPanel;

    /// <summary>
    /// Tab toggle that was opened last; showTab and OnColorPressed branch on it, and closing a tab
    /// does not clear it.
    /// </summary>
    public UIToggle LastToggleClicked;

    public Camera ProjectorCamera;

    public GameObject DecalGroups;
    public GameObject DecalSubGroups;
    public GameObject SendDecalBackButton;
    public GameObject BringDecalFrontButton;
    public GameObject DecalPaintPanel;
    GameObject garageGuiCamera;
    Animation decalAnim;
    Animation bodyPaintAnim;
    Animator garageAnim;
    Animation toolsAnim;
    Animation rimAnim;
    public GameObject createdDecalCam;
    /// <summary>
    /// True from a successful editDecalsDelay until stopEditDelay; Update returns early while it is
    /// false.
    /// </summary>
    public bool doEdit = false;

    void Awake()
    {
        // All lookups here are by name, so the named objects and children must exist in the scene
        // when Awake runs.
        Instance = this;
        gizmoCenter = Gizmo.transform.position;
        // Bit mask for the "ghost" layer, used by the sphere casts in isOverlapped.
        ghostMask = 1 << LayerMask.NameToLayer("ghost");
        garageGuiCamera = GameObject.Find("GuiCamera");

        decalAnim = utiles.findChildByName<Animation>(gameObject, "DecalsPanel");
        bodyPaintAnim = utiles.findChildByName<Animation>(gameObject, "BodyPaintPanel");
        garageAnim = GameObject.Find("Garage_Scene").GetComponent<Animator>();
        toolsAnim = utiles.findChildByName<Animation>(gameObject, "Pane(Buttons)");
        rimAnim = utiles.findChildByName<Animation>(gameObject, "RimPanel");
    }

    // Use this for initialization
    void Start()
    {
        // Plays the tools-hide animation and schedules stopEditDelay, which resets panels,
        // toggles, cameras and sound so the UI starts outside edit mode.
        stopEditAfterMessage();
        BodyPaintPanel.SetActive(false);
        DecalPanel.SetActive(false);
        RimPanel.SetActive(false);
        DecalSubGroups.SetActive(false);
        mainCam = GameObject.Find("MainCamera");
        // Pivot position and field of view to fall back to: Update restores both whenever doEdit
        // is false, and setFOV uses orginalFOV as its upper bound.
        orginalCameraTargetPos = CameraRotate.instance.transform.position;
        orginalFOV = mainCam.camera.fieldOfView;
        Gizmo.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable so the handler does not fire while this
        // component is disabled.
        FingerGestures.OnFingerMove += FingerGestures_OnFingerMove;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerMove -= FingerGestures_OnFingerMove;
    }

    /// <summary>
    /// When the user rotates the camera with a finger, leaves any preset view, makes the decal
    /// follow the gizmo along the camera's forward, and stops the camera chasing the decal.
    /// </summary>
    void FingerGestures_OnFingerMove(int fingerIndex, Vector2 fingerPos)
    {
        if (!CameraRotate.instance.rotatingCamera) return;
        // DisableRotating is set to 3 by gizmo drags and to 0.2 by a pinch, so those gestures do
        // not trigger this reset.
        if (CameraRotate.instance.DisableRotating > 0) return; // dont rotate when scaling

        camMode = CameraView.Free;
        camModeTarget = null;
        moveGizmoType = MoveGizmoType.MoveDecalToGizmoUsingCameraForward;
        moveCameraType = MoveCameraType.None;
        if (projector != null && projector.Active != null)
            repaint();
    }

    /// <summary>
    /// Closing reverses the open tab and shows the tool buttons once the tab's animation ends;
    /// opening reverses the tool buttons and then shows this tab after that clip's length.
    /// </summary>
    public void ToggleBodyPaint()
    {
        prepareScreenShot.SetActive(true);
        if (EditBodyColorButton.State)
        {
            EditBodyColorButton.State = false;

            float timerEditBody = hideTab();
            Invoke("showTools", timerEditBody);
        }
        else
        {
            // Among the three tab toggles, only the body paint toggle refreshes the projector
            // reference here.
            projector = TextureProjector.Instance;

            bool wasActive = BodyPaintPanel.activeSelf;
            LastToggleClicked = EditBodyColorButton;
            // Only this toggle stays on, and LastToggleClicked tells showTab which panel to open.
            EditDecalButton.State = false;
            EditBodyColorButton.State = true;
            EditRimButton.State = false;

            float timer = hideTools();
            Invoke("showTab", timer);
        }
    }

    public void CustomizeClicked()
    {
        // Debounce: further taps within one second are ignored until ResetClick clears the flag.
        if (click) return;
        click = true;
        Invoke("ResetClick", 1f);

        // Shows the tool buttons right away and starts the camera transition into edit mode.
        showTools(); 
        EditDecals();
    }

    void ResetClick()
    {
        click = false;
    }

    /// <summary>
    /// Same open and close sequence as ToggleBodyPaint, for the decal tab.
    /// </summary>
    public void ToggleDecalPaint()
    {
        prepareScreenShot.SetActive(true);
        if (EditDecalButton.State)
        {
            EditDecalButton.State = false;

            float timerEditDecal = hideTab();
            Invoke("showTools", timerEditDecal);
        }
        else
        {
            bool wasActive = DecalPanel.activeSelf;
            LastToggleClicked = EditDecalButton;
            EditDecalButton.State = true;
            EditBodyColorButton.State = false;
            EditRimButton.State = false;

            float timer = hideTools();
            Invoke("showTab", timer);
        }
    }

    /// <summary>
    /// Same open and close sequence as ToggleBodyPaint, for the rim tab.
    /// </summary>
    public void ToggleRimPaint()
    {
        prepareScreenShot.SetActive(true);
        if (EditRimButton.State)
        {
            EditRimButton.State = false;

            float timer = hideTab();
            Invoke("showTools", timer);
        }
        else
        {
            bool wasActive = RimPanel.activeSelf;
            LastToggleClicked = EditRimButton;
            EditDecalButton.State = false;
            EditBodyColorButton.State = false;
            EditRimButton.State = true;

            float timer = hideTools();
            Invoke("showTab", timer);
        }
    }

    /// <summary>
    /// Reverses the current tab, then opens whichever panel LastToggleClicked names after the
    /// closing clip ends.
    /// </summary>
    void changeTab()
    {
        float timer = hideTab();
        Invoke("showTab", timer);
    }

    /// <summary>
    /// Returns the closing animation's length so callers can Invoke the next step when it ends;
    /// only the first active panel is checked, in the order decal, body paint, rim.
    /// </summary>
    public float hideTab()
    {
        // SaveDecal only deselects the decal and resets the camera target; it writes nothing to
        // storage.
        if (projector != null && projector.Active != null)
            SaveDecal();
        try
        {
            if (DecalPanel.activeSelf)
            {
                // Speed -1 with normalizedTime 1 plays the clip backward from its end, and Sample
                // applies that end pose at once so the panel does not flicker to its first frame.
                decalAnim["ProjectorDecal"].speed = -1f;
                decalAnim["ProjectorDecal"].normalizedTime = 1f;
                decalAnim.animation.Sample();
                decalAnim.Play();
                return decalAnim["ProjectorDecal"].length;
            }
            else if (BodyPaintPanel.activeSelf)
            {
                bodyPaintAnim["ProjectorBodyPaint"].speed = -1f;
                bodyPaintAnim["ProjectorBodyPaint"].normalizedTime = 1f;
                bodyPaintAnim.animation.Sample();
                bodyPaintAnim.Play();
                return bodyPaintAnim["ProjectorBodyPaint"].length;
            }
            else if (RimPanel.activeSelf)
            {
                rimAnim["ProjectorRim"].speed = -1f;
                rimAnim["ProjectorRim"].normalizedTime = 1f;
                rimAnim.animation.Sample();
                rimAnim.Play();
                // Closing the rim tab also removes the last message and calls SetWheel again with
                // the projector's current wheelType.
                GuiManager.DestroyLastMessage();
                projector.SetWheel(projector.wheelType, true, true);
                return rimAnim["ProjectorRim"].length;
            }
        }

        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
        // Delay used when no panel is active or an animation lookup throws.
        return 0.5f;
    }

    /// <summary>
    /// Same backward-play method as hideTab, for the tool buttons; this one has no try block.
    /// </summary>
    float hideTools()
    {
        toolsAnim["ProjectorButtons"].speed = -1f;
        toolsAnim["ProjectorButtons"].normalizedTime = 1f;
        toolsAnim.animation.Sample();
        toolsAnim.Play();
        return toolsAnim["ProjectorButtons"].length;
    }
    
    /// <summary>
    /// Both animations start together; only the tab clip's length is returned.
    /// </summary>
    public float HideGUI()
    {
        hideTools();
        return hideTab();
    }

    public void showTab()
    {
        // Hides the tool buttons at once and activates only the panel that matches
        // LastToggleClicked; if it matches none, all three stay off.
        ButtonsPanel.SetActive(false);
        BodyPaintPanel.SetActive(LastToggleClicked == EditBodyColorButton);
        DecalPanel.SetActive(LastToggleClicked == EditDecalButton);
        RimPanel.SetActive(LastToggleClicked == EditRimButton);
        if (LastToggleClicked == EditDecalButton)
            showDecalsPanel();
        else if (LastToggleClicked == EditBodyColorButton)
            showBodyColorPanel();
        else if (LastToggleClicked == EditRimButton)
            showRimPanel();
    }

    void showBodyColorPanel()
    {
        try
        {
            bodyPaintAnim["ProjectorBodyPaint"].speed = 1f;
            bodyPaintAnim["ProjectorBodyPaint"].normalizedTime = 0f;
            bodyPaintAnim.animation.Sample();
            bodyPaintAnim.Play();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Toggling the table's GameObject off and on and then setting repositionNow makes the NGUI
    /// table lay out the created decal buttons again.
    /// </summary>
    void showDecalsPanel()
    {
        try
        {
            UITable decalTable = createdDecalCam.GetComponent<UITable>();
            decalTable.gameObject.SetActive(false);
            decalTable.gameObject.SetActive(true);
            decalTable.repositionNow = true;
            decalAnim["ProjectorDecal"].speed = 1f;
            decalAnim["ProjectorDecal"].normalizedTime = 0f;
            decalAnim.animation.Sample();
            decalAnim.Play();
            UIDragCamera scrollableCamera = CreatedDecalButtonTemplate.GetComponent<UIDragCamera>();
            // Moves the list's drag camera back to its stored start position so the decal list
            // opens scrolled to the top.
            scrollableCamera.draggableCamera.transform.localPosition = orginalCreatedDecalsCamPos.localPosition;
            refreshCount();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    void showRimPanel()
    {
        try
        {
            rimAnim["ProjectorRim"].speed = 1f;
            rimAnim["ProjectorRim"].normalizedTime = 0f;
            rimAnim.animation.Sample();
            rimAnim.Play();
        }

        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Returns to the tool buttons: clears every tab toggle, hides all tab panels and plays the
    /// buttons forward from the start.
    /// </summary>
    float showTools()
    {
		try {
			EditDecalButton.State = false;
			EditBodyColorButton.State = false;
			EditRimButton.State = false;
    		ButtonsPanel.SetActive (true);
			BodyPaintPanel.SetActive (false);
			DecalPanel.SetActive (false);
			RimPanel.SetActive (false);
			toolsAnim ["ProjectorButtons"].speed = 1f;
			toolsAnim ["ProjectorButtons"].normalizedTime = 0f;
			toolsAnim.animation.Sample ();
			toolsAnim.Play ();
			// If the editing music is already playing, the sound queue is cleared; otherwise the
			// editing music is queued.
			if (SoundManager.Instance.IsAudioPlaying(SoundManager.Instance.EditingMode))
				SoundManager.Instance.RemoveQueue();
            else
				SoundManager.Instance.AddToQueue(SoundManager.Instance.EditingMode); 
		}
        catch (Exception ex) {
            Debug.LogException(ex);
        }
        // Outside the try block, so a missing clip throws here even when the block above logged
        // it.
        return toolsAnim["ProjectorButtons"].length;
    }

    public void ShowGUI()
    {
        showTools();
    }


    /// <summary>
    /// Plays the menu-exit clip forward and triggers the garage animator, and only after the clip's
    /// length does editDecalsDelay switch cameras and start editing.
    /// </summary>
    public void EditDecals()
    {
        garageGuiCamera.animation["MainMenuExit"].speed = 1f;
        garageGuiCamera.animation["MainMenuExit"].normalizedTime = 0f;
        garageGuiCamera.animation.Sample();
        garageGuiCamera.animation.Play();
        garageAnim.SetTrigger("Play");
        Invoke("editDecalsDelay", garageGuiCamera.animation["MainMenuExit"].length);
        prepareScreenShot.SetActive(true);

        // Centers camPoses on the car's "center" child so the preset views of SwitchCamera are
        // placed around this car; when the child is missing, it uses (0, 0.3, 0).
        GameObject camPoses = GameObject.Find("camPoses");
        GameObject center = utiles.findChildByName(CarInformations.garageCar, "center");

        if (center != null)
        {
            camPoses.transform.position = center.transform.position;
        }
        else
        {
            camPoses.transform.position = new Vector3(0f, 0.3f, 0f);
        }
    }

    /// <summary>
    /// Turns off every enabled camera except MainCamera, GuiCamera, TipsCamera and the cameras
    /// under this object's root, and records them in restore so stopEditDelay can turn them back
    /// on.
    /// </summary>
    void editDecalsDelay()
    {
        garageGuiCamera.camera.enabled = false;
        restore.Clear();
        foreach (Camera cam in FindObjectsOfType<Camera>())
        {
            if (!cam.enabled) continue;
            if (cam.name == "MainCamera") continue;
            if (cam.name == "GuiCamera") continue;
            if (cam.name == "TipsCamera") continue;
            if (cam.transform.root.gameObject == gameObject) continue;
            cam.enabled = false;
            UICamera uiCam = cam.GetComponent<UICamera>();
            if (uiCam != null) uiCam.enabled = false;
            restore.Add(cam);
        }

        projector = TextureProjector.Instance;

        // With no projector, it logs and returns before edit mode starts, so doEdit stays false
        // and Update does nothing.
        if (projector == null)
        {
            Debug.LogError("Ca not find Car with TextureProjectot Script");
            return;
        }
        projector.StartEditMode();
        doEdit = true;
        // Destroys the previous buttons, then rebuilds them by walking projector.Decals from last
        // to first and inserting each at index 0, which leaves the order the same: for [A,B,C] it
        // gives [C], then [B,C], then [A,B,C].
        for (int i = 0; i < allCreatedDecals.Count; i++)
        {
            Destroy(allCreatedDecals[i].gameObject);
        }
        allCreatedDecals.Clear();

        for (int i = projector.Decals.Count - 1; i >= 0;i--)
        {
            AddCreatedDecalUI(projector.Decals[i], 0);
        }
        // Turned back on in stopEditDelay.
        CameraRotate.instance.enableFingerUp = false;

        // Makes the cube toggles match the body type the projector already has.
        MetalCubeButton.State = projector.bodyType == TextureProjector.BodyType.Metal;
        MattCubeButton.State = projector.bodyType == TextureProjector.BodyType.Matt;
    }

    void enableGuiCamera()
    {
        garageGuiCamera.camera.enabled = true;
    }

    /// <summary>
    /// Goes back from the decal subgroup list to the group list.
    /// </summary>
    public void subBack()
    {
        DecalGroups.SetActive(true);
        DecalSubGroups.SetActive(false);
    }

    bool backClick = false;
    /// <summary>
    /// Debounced for one second like CustomizeClicked. When the current snapshot differs from
    /// lastSaved, a confirmation dialog is shown for this GameObject; OnMessageSave and
    /// OnMessageDiscard, which have no callers in this class, each end by calling
    /// stopEditAfterMessage.
    /// </summary>
    public void StopEdit()
    {
        if (backClick) return;
        backClick = true;
        Invoke("ResetBackClick", 1f);
        if (projector.lastSaved != projector.Snapshot)
        {
            GuiManager.ShowSaveConfirmation(gameObject);
        }
        else
        {
            stopEditAfterMessage();
        }
    }

    void ResetBackClick()
    {
        backClick = false;
    }
    
    void OnMessageSave()
    {
        Save();
        stopEditAfterMessage();
    }

    void OnMessageDiscard()
    {
        // Puts back the last saved snapshot and repaints, so the car shows the saved state again
        // before editing ends.
        projector.Snapshot = projector.lastSaved;
        repaint();
        stopEditAfterMessage();
    }

    /// <summary>
    /// Edit mode ends only after the tool buttons finish their closing animation.
    /// </summary>
    void stopEditAfterMessage()
    {
        float timer = hideTools();
        Invoke("stopEditDelay", timer);
    }

    void stopEditDelay()
    {
        // Unity's bool conversion on the component skips EndEditMode when the projector is null or
        // destroyed.
        if (projector)
        {
            projector.EndEditMode();
        }
        try
        {
            decalAnim.Sample();
            decalAnim.Stop();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
        doEdit = false;
        CameraRotate.instance.ClampCurrentHeight();
        ButtonsPanel.SetActive(false);
        // Switches back on the cameras that editDecalsDelay switched off, with their NGUI input.
        foreach (Camera cam in restore)
        {
            cam.enabled = true;
            UICamera uiCam = cam.GetComponent<UICamera>();
            if (uiCam != null) uiCam.enabled = true;
        }
        restore.Clear();
        CameraRotate.instance.enableFingerUp = true;
        BodyPaintPanel.SetActive(false);
        DecalPanel.SetActive(false);
        RimPanel.SetActive(false);
        EditDecalButton.State = false;
        EditBodyColorButton.State = false;
        EditRimButton.State = false;

        // Runs only when both the sound manager and the projector exist: if the editing music is
        // playing, the garage loop is queued; otherwise the queue is cleared.
        if (SoundManager.Instance != null && projector)
            if (SoundManager.Instance.IsAudioPlaying(SoundManager.Instance.EditingMode))
                SoundManager.Instance.AddToQueue(SoundManager.Instance.GarageLoop);
            else
                SoundManager.Instance.RemoveQueue();
        // Plays the menu-exit clip backward and rewinds the garage animator, which reverses what
        // EditDecals started; the GUI camera is switched on right away instead of waiting for the
        // clip.
        garageGuiCamera.animation["MainMenuExit"].speed = -1f;
        garageGuiCamera.animation["MainMenuExit"].normalizedTime = 1f;
        garageGuiCamera.animation.Sample();
        garageGuiCamera.animation.Play();
        garageAnim.SetTrigger("Rewind");
        enableGuiCamera();
        prepareScreenShot.SetActive(false);
    }

    /// <summary>
    /// Serializes the current snapshot and hands the string to projector.Save, then marks the
    /// snapshot as lastSaved so StopEdit will not ask for confirmation.
    /// </summary>
    public void Save()
    {
        TextureProjectorSnapshot snapshot = projector.Snapshot;
        string data = snapshot.GetString();
        projector.Save(data);
        projector.lastSaved = snapshot;
        GuiManager.ShowLabelMesasge("SaveDecal");
        GameData.SaveDecal();
        
        // The same data is also stored in ServerPrefs under the car model plus "_projector", for
        // example "coupe_projector", with the model read from the "car_body_model" pref or
        // CreateCarAction.defaultCar.
        string current_car = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
        ServerPrefs.Set(current_car + "_projector", data);
        
    }

    #region Editor
    public void GizmoMoveDrag(Vector2 delta)
    {
        // Blocks finger rotation while dragging, so FingerGestures_OnFingerMove does not reset the
        // move mode.
        if (CameraRotate.instance != null)
            CameraRotate.instance.DisableRotating = 3f;
        // Each unit of drag moves the gizmo 0.0005 in local space: a delta of (200, -100) moves it
        // by (0.1, -0.05).
        Gizmo.transform.localPosition += new Vector3(
              delta.x * 0.0005f,
             delta.y * 0.0005f, 0);

        repaint();
        projector.Update();

        camModeTarget = null;
        // In this mode Update places the decal under the gizmo's new screen point along the
        // decal's own forward.
        moveGizmoType = MoveGizmoType.MoveDecalToGizmoUsingProjectorForward;
        moveCameraType = MoveCameraType.None;
    }

    /// <summary>
    /// When a drag ends, the decal stays only if isOverlapped still finds the car along its
    /// forward; then the gizmo glides back onto the decal and the camera turns to face it.
    /// Otherwise the decal is deleted.
    /// </summary>
    public void GizmoMoveDragDone()
    {
        if (isOverlapped())
        {
            moveGizmoType = MoveGizmoType.MoveGizmoToDecal;
            moveCameraType = MoveCameraType.MoveCameraToDecal;
            repaint();
        }
        else
        {
            DeleteDecal();
        }
        // Lets finger rotation work again after the 3 set during the drag.
        CameraRotate.instance.DisableRotating = 0;
    }

    public void GizmoTransformClicked(Vector2 pos)
    {
        gizmo_transform_mouse_down = pos;
    }

    /// <summary>
    /// Casts a sphere 50 units along the decal's forward against the ghost layer. The radius is
    /// half the larger of the x and y scales; if that is above 1.4 and misses, a second cast with
    /// radius 1.4 is tried. For example, scale (4,2) gives radius 2, and if that misses, 1.4 is
    /// tried.
    /// </summary>
    bool isOverlapped()
    {
        if (projector == null || projector.Active == null)
            return false;
        tempRay.origin = projector.Active.position;
        tempRay.direction = projector.Active.forward;
        RaycastHit hit;
        Vector3 extends = projector.Active.scale * 0.5f;
        float radius = Mathf.Max(extends.x, extends.y);
        if (Physics.SphereCast(tempRay, radius, out hit, 50, ghostMask))
        {
            return true;
        }

        if (radius > 1.4 && Physics.SphereCast(tempRay, 1.4f, out hit, 50, ghostMask))
        {
            return true;
        }

        return false;
    }

    Vector2 gizmo_transform_mouse_down;
    /// <summary>
    /// A vertical drag rotates the decal about z by delta.y times 0.2 degrees. A horizontal drag
    /// scales it: delta.x is multiplied by 0.0005 and then by 5, so 100 pixels add 0.25 to each
    /// axis.
    /// </summary>
    public void GizmoTransformDraged(Vector2 delta)
    {
        if (CameraRotate.instance != null)
            CameraRotate.instance.DisableRotating = 3f;

        delta.x *= 0.0005f;
        Vector3 rotation = (projector.Active.localRotation).eulerAngles;
        rotation.z += delta.y * 0.2f;
        projector.Active.localRotation.eulerAngles = rotation;

        // The candidate scale is tested with z set to 0, so only the x and y sizes count toward
        // minScale and maxScale, and both limits are exclusive.
        Vector3 scale = projector.Active.localScale;
        scale += (delta.x) * Vector3.one * 5;
        scale.z = 0;
        if (scale.magnitude > projector.Active.minScale && scale.magnitude < projector.Active.maxScale)
        {
            projector.Active.localScale += (delta.x) * Vector3.one * 5;
            // Depth is kept at 17, the same z that AddDecal gives a new decal.
            projector.Active.localScale.z = 17;
        }
        else
        {
            // Out of range, the current scale is multiplied by clamped size over candidate size
            // instead: a candidate magnitude of 5 with maxScale 4 multiplies all three components
            // by 0.8.
            float magic = Mathf.Clamp(scale.magnitude, projector.Active.minScale, projector.Active.maxScale);
            projector.Active.localScale *= magic / scale.magnitude;
        }
        projector.Active.ForceFixAspect();

        repaint();
    }

    /// <summary>
    /// Applies the same drop-or-delete check as the end of a move drag.
    /// </summary>
    public void GizmoTransformDone()
    {
        GizmoMoveDragDone();
    }
    #endregion
    #region Created Decals

    void refreshCount()
    {
        // 50 is the decal limit that CloneDecal and both AddDecal overloads check.
        createdDecalsCountLabel.text = allCreatedDecals.Count + "/50";
    }
    /// <summary>
    /// Does nothing without a selected decal or at 50 decals; the clone is inserted into both lists
    /// at the index its Clone call set and becomes the selection.
    /// </summary>
    public void CloneDecal()
    {
        if (projector == null || projector.Active == null) return;
        if (projector.Decals.Count >= 50) return;
        TextureDecal decal = projector.Active.Clone();
        AddDecal(decal, decal.index);
        GuiManager.ShowLabelMesasge("CloneDecal");

        // repaint(true) also makes every decalable texture forget its last active renderer, since
        // the decal list changed.
        repaint(true);
    }

    /// <summary>
    /// Removes the selected decal's button from the list and destroys it, removes the decal from
    /// the projector, clears the selection and asks the table to lay out the remaining buttons
    /// again.
    /// </summary>
    public void DeleteDecal()
    {
        CreatedDecalButtonNGUI createdDecalButton = allCreatedDecals.Find(x => x.GetDecal() == projector.Active);
        if (createdDecalButton != null)
        {
            allCreatedDecals.Remove(createdDecalButton);
            Destroy(createdDecalButton.gameObject);
        }
        projector.Decals.Remove(projector.Active);
        disableSelection();
        UITable decalTable = createdDecalCam.GetComponent<UITable>();
        decalTable.repositionNow = true;
        refreshCount();
        repaint(true);
        GuiManager.ShowLabelMesasge("DeleteDecal");
    }

    /// <summary>
    /// Despite its name, this only deselects the decal and sends the camera pivot back to its
    /// original position; Save is what stores the design.
    /// </summary>
    public void SaveDecal()
    {
        disableSelection();
        cameraTargetPos = orginalCameraTargetPos;
        repaint();
    }

    #endregion
    #region Camera and select new created buttons

    /// <summary>
    /// Clears the projector's active decal and sets the last selected button's background tint back
    /// to white.
    /// </summary>
    void disableSelection()
    {
        projector.Active = null;
        if (CreatedDecalButtonNGUI.lastSelected != null)
        {
            CreatedDecalButtonNGUI.lastSelected.background.TextureColor = Color.white;
            CreatedDecalButtonNGUI.lastSelected = null;
        }
    }

    /// <summary>
    /// Makes the button's decal active and switches Update to gliding the gizmo onto the decal and
    /// turning the camera to face it; any preset view is dropped.
    /// </summary>
    public void SetActive(CreatedDecalButtonNGUI decalButton)
    {
        TextureDecal oldDecal = projector.Active;
        selectedDecalButton = decalButton;
        selectedDecalButton.Select();
        projector.Active = decalButton.GetDecal();

        if(mainCam == null)
            mainCam = GameObject.Find("MainCamera");

        moveGizmoType = MoveGizmoType.MoveGizmoToDecal;
        moveCameraType = MoveCameraType.MoveCameraToDecal;
        camModeTarget = null;

        if (oldDecal == null)
        {
            interpolatedCamPos = mainCam.transform.position;
            interpolatedCamRot = mainCam.transform.rotation;
        }
        else
        {
            interpolatedCamPos = oldDecal.position;
            interpolatedCamRot = oldDecal.rotation;
        }
        repaint();
    }

    /// <summary>
    /// Point that moveCameraToTarget moves the CameraRotate pivot toward every frame;
    /// cameraTargetRot is the heading the rotate helpers turn toward.
    /// </summary>
    Vector3 cameraTargetPos = Vector3.zero;
    Quaternion cameraTargetRot = Quaternion.identity;

    /// <summary>
    /// Each call moves to the next preset pose under camPoses and shows its label; Update steers
    /// toward camModeTarget only while editing.
    /// </summary>
    public void SwitchCamera()
    {
        interpolatedCamPos = mainCam.transform.position;
        interpolatedCamRot = mainCam.transform.rotation;

        GameObject camPoses = GameObject.Find("camPoses");
        if (camMode == CameraView.Free)
        {
            camMode = CameraView.Left;
            camModeTarget = utiles.findChildByName(camPoses, "left");
            GuiManager.ShowLabelMesasge("CameraLeft");
        }
        else if (camMode == CameraView.Left)
        {
            camMode = CameraView.Front;
            camModeTarget = utiles.findChildByName(camPoses, "front");
            GuiManager.ShowLabelMesasge("CameraFront");
        }
        else if (camMode == CameraView.Front)
        {
            camMode = CameraView.Right;
            camModeTarget = utiles.findChildByName(camPoses, "right");
            GuiManager.ShowLabelMesasge("CameraRight");
        }
        else if (camMode == CameraView.Right)
        {
            camMode = CameraView.Back;
            camModeTarget = utiles.findChildByName(camPoses, "back");
            GuiManager.ShowLabelMesasge("CameraBack");
        }
        else if (camMode == CameraView.Back)
        {
            camMode = CameraView.Top;
            camModeTarget = utiles.findChildByName(camPoses, "top");
            GuiManager.ShowLabelMesasge("CameraTop");
        }
        else if (camMode == CameraView.Top)
        {
            camMode = CameraView.Left;
            camModeTarget = utiles.findChildByName(camPoses, "left");
            GuiManager.ShowLabelMesasge("CameraLeft");
        }

    }

    /// <summary>
    /// Only opens the confirmation dialog; DoClear, which has no caller in this class, does the
    /// clearing.
    /// </summary>
    public void Clear()
    {
        GuiManager.ShowDeleteConfirmation(gameObject);
    }

    /// <summary>
    /// Empties the projector and the created-decal buttons and sets the counter label to 0/50.
    /// </summary>
    void DoClear()
    {
        projector.Clear();
        disableSelection();
        repaint(true);
        foreach (CreatedDecalButtonNGUI createdDecalButton in allCreatedDecals)
        {
            Destroy(createdDecalButton.gameObject);
        }
        allCreatedDecals.Clear();
        createdDecalsCountLabel.text = "0/50";
        GuiManager.ShowLabelMesasge("Clear");
    }

    #endregion
    #region Decal Buttons

    /// <summary>
    /// Inverts the flag on the selected decal, if there is one; the repaint and label still run
    /// when there is none. Update copies the flags back into their toggles every frame.
    /// </summary>
    public void FlipX()
    {
        if (projector.Active != null)
            projector.Active.flipX = !projector.Active.flipX;
        repaint();
        GuiManager.ShowLabelMesasge("FlipX");
    }

    public void FlipY()
    {
        if (projector.Active != null)
            projector.Active.flipY = !projector.Active.flipY;
        repaint();
        GuiManager.ShowLabelMesasge("FlipY");
    }
    public void Mirror()
    {
        if (projector.Active != null)
            projector.Active.mirror = !projector.Active.mirror;
        repaint();
        GuiManager.ShowLabelMesasge("Mirror");
    }

    public void PaintThrough()
    {
        if (projector.Active != null)
            projector.Active.paintThrough = !projector.Active.paintThrough;
        repaint();
        GuiManager.ShowLabelMesasge("PaintThrough");
    }

    /// <summary>
    /// The target depends on the last opened tab: the decal tab tints the selected decal and its
    /// button, the body tab sets projector.bodyColor, and any other tab only causes a repaint.
    /// </summary>
    public void OnColorPressed(Color color)
    {
		Debug.Log ("Color pressed ");
        if (LastToggleClicked == EditDecalButton)
        {
            if (projector.Active != null)
            {
                projector.Active.color = color;
                selectedDecalButton.image.TextureColor = color;
            }
            else
            {
                Debug.LogError("No active decal found");
            }
        }
        else if (LastToggleClicked == EditBodyColorButton)
        {
            projector.bodyColor = color;
			Debug.Log ("Color changed to " + color);
        }
        if (projector != null)
            repaint();
    }

    public void OnWheelPressed(int wheelType, bool isUnlocked)
    {
        // Passes the inverse of isUnlocked as the second SetWheel argument.
        projector.SetWheel(wheelType, !isUnlocked, true);
    }

    /// <summary>
    /// With a decal selected, this replaces that decal's image and settings in place and reloads
    /// its button, choosing the colored or 8-bit shader from colored. With none selected and fewer
    /// than 50 decals, it creates a new decal at the main camera's position and rotation with scale
    /// (1,1,17) and adds and selects a button at index 0.
    /// </summary>
    public void AddDecal(string image, bool isText, float minScale, float maxScale, bool colored, int groupId)
    {
        if (projector != null)
        {
            if (projector.Active != null)
            {
                projector.Active.imageFile = image;
                projector.Active.SetImageChanged(true);
                projector.Active.isText = isText;
                projector.Active.minScale = minScale;
                projector.Active.maxScale = maxScale;
                projector.Active.colored = colored;
                projector.Active.groupId = groupId;
                selectedDecalButton.image.shader = colored ? Shader.Find("Unlit/Transparent Colored") : Shader.Find("Unlit/Transparent Colored_8Bit");
                selectedDecalButton.ReloadImage();
                selectedDecalButton.image.ChangeHeightToAspectRatio();
                repaint();
            }
            else
            {
                if (projector.Decals.Count >= 50) return;
                Gizmo.transform.position = gizmoCenter;
                TextureDecal newDecal = projector.AddDecal(image, isText, minScale, maxScale, colored, groupId);
                if (mainCam == null) 
                    mainCam = GameObject.Find("MainCamera"); 
                newDecal.position = mainCam.transform.position;
                newDecal.rotation = mainCam.transform.rotation;
                newDecal.localScale = new Vector3(1, 1, 17);
                selectedDecalButton = AddCreatedDecalUI(newDecal, 0);
                selectedDecalButton.Select();

                repaint(true);
            }
        }
    }

    /// <summary>
    /// Inserts the decal at the same index in the projector list and in the button list and selects
    /// its button; it does nothing once 50 decals exist.
    /// </summary>
    public void AddDecal(TextureDecal decal, int index = 0)
    {
        if (projector.Decals.Count >= 50) return;
        projector.AddDecal(decal, index);
        selectedDecalButton = AddCreatedDecalUI(decal, index);
        selectedDecalButton.Select();
    }

    /// <summary>
    /// Swaps the selected decal with the one at the next lower index and gives the two buttons at
    /// those indices each other's decals instead of moving them; the selection follows. For [A,B,C]
    /// with C selected the result is [A,C,B], and button 1 now shows C.
    /// </summary>
    public void BringDecalFront()
    {
        int activeIndex = projector.Decals.IndexOf(projector.Active);
        if (activeIndex > 0)
        {
            TextureDecal top = projector.Decals[activeIndex - 1];
            projector.Decals[activeIndex - 1] = projector.Active;
            projector.Decals[activeIndex] = top;
            allCreatedDecals[activeIndex].SetDecal(top);
            allCreatedDecals[activeIndex - 1].SetDecal(projector.Active);

            selectedDecalButton = allCreatedDecals[activeIndex - 1];
            selectedDecalButton.Select();
        }
        repaint();
    }

    /// <summary>
    /// The mirror of BringDecalFront: swaps the decal with the next higher index. The last decal
    /// stays where it is.
    /// </summary>
    public void SendDecalBack()
    {
        int activeIndex = projector.Decals.IndexOf(projector.Active);
        if (activeIndex < projector.Decals.Count - 1)
        {
            TextureDecal down = projector.Decals[activeIndex + 1];

            projector.Decals[activeIndex + 1] = projector.Active;
            projector.Decals[activeIndex] = down;
            allCreatedDecals[activeIndex].SetDecal(down);
            allCreatedDecals[activeIndex + 1].SetDecal(projector.Active);

            selectedDecalButton = allCreatedDecals[activeIndex + 1];
            selectedDecalButton.Select();
        }
        repaint();

    }

    #endregion

    #region new code
    public UIToggle MetalCubeButton;
    public UIToggle MattCubeButton;

    float zoom;

    bool gestureEnable = true;
    /// <summary>
    /// Multiplier on the per-frame change of the pinch gap in updateFingersInput.
    /// </summary>
    public float pinchSpeed = 1.0f;

    /// <summary>
    /// Turned on when editing starts or a tab toggles, and off at the end of stopEditDelay.
    /// </summary>
    public GameObject prepareScreenShot;
    float orginalFOV;
    public Transform carCollider;
    public UILabel createdDecalsCountLabel;

    /// <summary>
    /// Start position for the created-decals drag camera, restored each time the decal panel opens.
    /// </summary>
    public Transform orginalCreatedDecalsCamPos;

    bool click = false;

    internal TextureProjector projector;

    Vector2 scrollerPos;

    /// <summary>
    /// The metal and matt toggles behave as a pair: selecting one clears the other and sets the
    /// projector's cube map.
    /// </summary>
    public void SwitchToMetalCube()
    {
        MetalCubeButton.State = true;
        MattCubeButton.State = false;
        projector.SetCubeMap(TextureProjector.BodyType.Metal);
    }

    public void SwitchToMattCube()
    {
        MetalCubeButton.State = false;
        MattCubeButton.State = true;
        projector.SetCubeMap(TextureProjector.BodyType.Matt);
    }



    /// <summary>
    /// Shows the customize button only when camera input is enabled, no editing is in progress and
    /// the current car is unlocked.
    /// </summary>
    void Update()
    {
        if (CameraRotate.instance != null)
            if (CameraRotate.instance.inputEnabled && !doEdit && ToggleUnlockButton.Instance != null && ToggleUnlockButton.Instance.currentCar != null && !ToggleUnlockButton.Instance.currentCar.isLocked)
            {
                if (!CustomizePanel.activeSelf)
                    CustomizePanel.SetActive(true);
            }
            else if (CustomizePanel.activeSelf)
                CustomizePanel.SetActive(false);
        // Runs every frame even outside edit mode, so the pivot also glides back to
        // orginalCameraTargetPos after editing.
        moveCameraToTarget();

        // Each frame closes 3 times deltaTime of the remaining field-of-view gap and stops within
        // 0.1: going from 60 toward 40 with a deltaTime of 0.02 gives 58.8.
        if (Mathf.Abs(targetFOV - mainCam.camera.fieldOfView) > 0.1f)
        {
            mainCam.camera.fieldOfView += (targetFOV - mainCam.camera.fieldOfView) * Time.deltaTime * 3;
        }


        // Outside edit mode, the camera target and field of view are reset and nothing else below
        // runs.
        if (!doEdit)
        {
            cameraTargetPos = orginalCameraTargetPos;
            setFOV(orginalFOV);
            return;
        }
        updatePCInput();
        updateFingersInput();


        // Shows the layer and paint controls only while a decal is selected and copies its flags
        // into the toggles; with nothing selected, the camera heads back to its original pivot.
        if (projector.Active != null)
        {
            if (!SendDecalBackButton.activeSelf)
            {
                SendDecalBackButton.SetActive(true);
                BringDecalFrontButton.SetActive(true);
            }
            if (!DecalPaintPanel.activeSelf)
                DecalPaintPanel.SetActive(true);
            MirrorUI.State = projector.Active.mirror;
            FlipXUI.State = projector.Active.flipX;
            FlipYUI.State = projector.Active.flipY;
            PaintThroughUI.State = projector.Active.paintThrough;
        }
        else
        {
            if (SendDecalBackButton.activeSelf)
            {
                SendDecalBackButton.SetActive(false);
                BringDecalFrontButton.SetActive(false);
            }
            if (DecalPaintPanel.activeSelf)
                DecalPaintPanel.SetActive(false);
            cameraTargetPos = orginalCameraTargetPos;
        }
        // disable auto rotate in projector edit mode
        if (CameraRotate.instance != null)
            CameraRotate.instance.DisableAutoRotate = 1f;

        //--------------------------------------------------------
        if (mainCam == null) mainCam = GameObject.Find("MainCamera");
        //-------------------------------------------------------- camera interpolation
        if (camModeTarget != null)
        {
            // While a preset view is active, the decal follows the gizmo along the camera's
            // forward, and a repaint happens on any frame when either rotation step is still
            // moving.
            moveCameraType = MoveCameraType.None;
            moveGizmoType = MoveGizmoType.MoveDecalToGizmoUsingCameraForward;
            setTarget(camModeTarget.transform.position,
                camModeTarget.transform.forward,
                camModeTarget.transform.up);
            bool b1 = rotateCameraUpDownToMatchDir(camModeTarget.transform.forward);
            bool b2 = rotateCameraRightLeftToTarget();
            if (!(b1 && b2))
            {
                if (projector !=null && projector.Active != null)
                    repaint();
            }
        }
        
        #region decal movement
        if (projector && projector.Active != null)
        {
            if (moveGizmoType == MoveGizmoType.MoveDecalToGizmoUsingCameraForward)
            {
                // The gizmo's screen point, seen through the main camera, gives a ray that hits a
                // plane through the world origin facing the camera; the decal is placed 5 units
                // back along the camera's forward from that hit, facing the camera's forward.
                Vector3 gizmo_screen = GizmoCamera.WorldToScreenPoint(Gizmo.position);
                Ray r = mainCam.camera.ScreenPointToRay(gizmo_screen);

                tempPlane.distance = 0;
                tempPlane.normal = -mainCam.transform.forward;

                float enter;
                if (tempPlane.Raycast(r, out enter))
                {
                    projector.Active.position = r.origin + r.direction * enter - mainCam.transform.forward * 5;
                    projector.Active.rotation = Quaternion.LookRotation(mainCam.transform.forward, projector.Active.up);
                }
                else
                {
                    // Plane.Raycast fails when the ray is parallel to the plane or the plane is
                    // behind the ray; then the decal is placed 5 units along the ray from the
                    // origin.
                    projector.Active.position = Vector3.zero + r.direction * 5;
                }
            }
            else if (moveGizmoType == MoveGizmoType.MoveDecalToGizmoUsingProjectorForward)
            {
                // Same placement as above, except the plane and the 5-unit offset use the decal's
                // own forward, so a drag slides the decal without turning it.
                Vector3 gizmo_screen = GizmoCamera.WorldToScreenPoint(Gizmo.position);
                Ray r = mainCam.camera.ScreenPointToRay(gizmo_screen);

                tempPlane.distance = 0;
                tempPlane.normal = -projector.Active.forward;

                float enter;
                if (tempPlane.Raycast(r, out enter))
                {
                    projector.Active.position = r.origin + r.direction * enter - projector.Active.forward * 5;
                    projector.Active.rotation = Quaternion.LookRotation(projector.Active.forward, projector.Active.up);
                }
                else
                {
                    projector.Active.position = Vector3.zero + r.direction * 5;
                }
            }
            else if (moveGizmoType == MoveGizmoType.MoveGizmoToDecal) //move calculate gizmo target and lerp to it
            {
                // The inverse of the 5-unit offset: the point 5 units ahead of the decal is mapped
                // to the screen and then into gizmo space, and the gizmo moves min(1, 10 times
                // deltaTime) of the way there, which is 20% per frame at a deltaTime of 0.02.
                Vector3 decalPos = projector.Active.position + projector.Active.rotation * Vector3.forward * 5;
                Vector2 p = mainCam.camera.WorldToScreenPoint(decalPos);
                Vector3 p2 = GizmoCamera.ScreenToWorldPoint(p);
                float C = Mathf.Min(1, Time.deltaTime * 10);
                Gizmo.transform.position += (p2 - Gizmo.transform.position) * C;
            }

            if (moveCameraType == MoveCameraType.MoveCameraToDecal)
            {
                // The camera keeps chasing the decal until both the height step and the heading
                // step report that they are done.
                setTarget(projector.Active.position, projector.Active.forward, mainCam.transform.up);
                bool b1 = rotateCameraUpDownToMatchDir(projector.Active.forward);
                bool b2 = rotateCameraRightLeftToTarget();
                if (b1 && b2)
                {
                    moveCameraType = MoveCameraType.None;
                }

            }
        }   
        #endregion
        // && binds tighter than ||, so this runs only when the gizmo's visibility does not match
        // whether a decal is selected, and it then sets the gizmo and every decal action button to
        // match.
        if (projector != null)
            if (Gizmo.gameObject.activeInHierarchy && projector.Active == null || !Gizmo.gameObject.activeInHierarchy && projector.Active != null)
            {
                Gizmo.gameObject.SetActive(projector.Active != null);
                MirrorUI.gameObject.SetActive(projector.Active != null);
                CloneUI.gameObject.SetActive(projector.Active != null);
                FlipXUI.gameObject.SetActive(projector.Active != null);
                FlipYUI.gameObject.SetActive(projector.Active != null);
                PaintThroughUI.gameObject.SetActive(projector.Active != null);
                DeleteDecalUI.gameObject.SetActive(projector.Active != null);
                SaveDecalUI.gameObject.SetActive(projector.Active != null);
            }
    }

    void setFOV(float fov)
    {
        // For example, with MinFOV 20 and a recorded 60, setFOV(10) gives 20 and setFOV(75) gives
        // 60.
        fov = Mathf.Clamp(fov, MinFOV, orginalFOV);
        targetFOV = fov;
    }

    public float minTargetPosY = 0.1f;
    /// <summary>
    /// A plane through the world origin with normal -f meets the ray at the point on the line
    /// closest to the origin: p (0,1,-5) with f (0,0,1) gives enter 5 and target (0,1,0). If the
    /// plane lies behind p, the original pivot is used.
    /// </summary>
    void setTarget(Vector3 p, Vector3 f, Vector3 up)
    {
        tempRay.origin = p;
        tempRay.direction = f;
        tempPlane.distance = 0;
        tempPlane.normal = -f;
        float enter;
        if (tempPlane.Raycast(tempRay, out enter))
        {
            cameraTargetPos = tempRay.origin + tempRay.direction * enter;
            // The heading looks back along f flattened to the ground; for a nearly vertical f
            // (flattened length 0.1 or less), the flattened -up is used instead.
            Vector3 dir = -f;
            dir.y = 0;
            up.y = 0;
            if (dir.magnitude > 0.1f)
                cameraTargetRot = Quaternion.LookRotation(dir);
            else
                cameraTargetRot = Quaternion.LookRotation(-up);
        }
        else
        {
            cameraTargetPos = orginalCameraTargetPos;
        }
        // Clamps the target into an axis-aligned box centered on carCollider with its lossyScale
        // as size, ignoring its rotation, and then keeps y at least minTargetPosY.
        Vector3 extents = carCollider.lossyScale * 0.5f;
        cameraTargetPos.x = Mathf.Clamp(cameraTargetPos.x, carCollider.position.x - extents.x, carCollider.position.x + extents.x);
        cameraTargetPos.y = Mathf.Clamp(cameraTargetPos.y, carCollider.position.y - extents.y, carCollider.position.y + extents.y);
        cameraTargetPos.z = Mathf.Clamp(cameraTargetPos.z, carCollider.position.z - extents.z, carCollider.position.z + extents.z);
        cameraTargetPos.y = Mathf.Max(cameraTargetPos.y, minTargetPosY);
    }

    /// <summary>
    /// Moves the pivot 5 times deltaTime of the remaining distance each frame and reports arrival
    /// within 0.001.
    /// </summary>
    bool moveCameraToTarget()
    {
        float leng = (cameraTargetPos - CameraRotate.instance.transform.position).magnitude;
        if (leng < 0.001f)
            return true;
        CameraRotate.instance.transform.position += (cameraTargetPos - CameraRotate.instance.transform.position) * Time.deltaTime * 5;
        return false;
    }

    /// <summary>
    /// Turns the pivot toward cameraTargetRot by min(1, deltaTime) each frame and moves the camera
    /// height min(0.5, 40 times deltaTime) of the gap, so at 60 fps it covers half the gap per
    /// frame; it returns true only when the height is within 0.00001.
    /// </summary>
    bool rotateCameraUpDownToHeight(float height)
    {
        float c = Mathf.Abs(height - mainCam.transform.position.y);
        if (c < 0.00001f)
            return true;

        Quaternion startrot = CameraRotate.instance.transform.rotation;
        float Cr = Mathf.Min(1, Time.deltaTime);
        CameraRotate.instance.transform.rotation = Quaternion.Lerp(startrot, cameraTargetRot, Cr);

        Vector3 camPos = mainCam.transform.position;
        Vector3 targetPos = camPos;
        targetPos.y = height;
        Cr = Mathf.Min(0.5f, Time.deltaTime * 40);
        float newHeight = mainCam.transform.position.y + (height - mainCam.transform.position.y) * Cr;
        CameraRotate.instance.MoveHeightTo(newHeight);
        return false;
    }

    /// <summary>
    /// Target height is where the camera would be if it sat behind the pivot along -forward at its
    /// current distance: with distance 4, forward (0,-0.6,0.8) and pivot y 0.5, that is 2.9.
    /// </summary>
    bool rotateCameraUpDownToMatchDir(Vector3 forward)
    {
        float dist = (mainCam.transform.position - CameraRotate.instance.transform.position).magnitude;
        Vector3 targetPos = CameraRotate.instance.transform.position - forward * dist;
        return rotateCameraUpDownToHeight(targetPos.y);
    }

    /// <summary>
    /// Compares the camera's flattened forward, or its flattened up when it looks nearly straight
    /// down or up, with the target heading; under 2 degrees counts as done. Otherwise it turns the
    /// camera's grandparent 5 times deltaTime of the way, so the camera must have two parents.
    /// </summary>
    bool rotateCameraRightLeftToTarget()
    {
        Vector3 camForward = mainCam.transform.forward;
        camForward.y = 0;
        Vector3 camUp = mainCam.transform.up;
        camUp.y = 0;
        if (camForward.magnitude < 0.1f)
            camForward = camUp;

        Vector3 targetForwardDir = cameraTargetRot * Vector3.forward;
        targetForwardDir.y = 0;
        float angle = Vector3.Angle(camForward, targetForwardDir);
        if (angle < 2)
            return true;
        Transform tr = mainCam.transform.parent.parent;
        tr.rotation = Quaternion.Lerp(tr.rotation, cameraTargetRot, Time.deltaTime*5);
        return false;
    }


    #region new_code 2014

    public void LinkToCamera()
    {
    }

    /// <summary>
    /// Buttons for the decals, kept at the same indices as projector.Decals by the insert and swap
    /// code; selectedDecalButton is the one that color and image changes update.
    /// </summary>
    List<CreatedDecalButtonNGUI> allCreatedDecals = new List<CreatedDecalButtonNGUI>();
    CreatedDecalButtonNGUI selectedDecalButton;

    /// <summary>
    /// Clones the template under the same parent with its local position and scale, sets the
    /// sibling index to match the list index, binds and tints it with the decal, and asks the
    /// parent table to lay out again. It returns null if the template is missing.
    /// </summary>
    public CreatedDecalButtonNGUI AddCreatedDecalUI(TextureDecal decal, int index)
    {
        if (CreatedDecalButtonTemplate == null ) {
            Debug.LogError("CreatedDecalButtonTemplate");
            return null; 
        }
        GameObject decalButton = ((GameObject)Instantiate(CreatedDecalButtonTemplate.gameObject));
        decalButton.transform.parent = CreatedDecalButtonTemplate.transform.parent;
        decalButton.transform.localPosition = CreatedDecalButtonTemplate.transform.localPosition;
        decalButton.transform.localScale = CreatedDecalButtonTemplate.transform.localScale;
        decalButton.SetActive(true);

        decalButton.transform.SetSiblingIndex(index);
        CreatedDecalButtonNGUI createdDecalButton = decalButton.GetComponent<CreatedDecalButtonNGUI>();
        createdDecalButton.SetDecal(decal);

        createdDecalButton.image.TextureColor = decal.color;
        allCreatedDecals.Insert(index, createdDecalButton);
        refreshCount();

        UITable decalTable = CreatedDecalButtonTemplate.GetComponentInParent<UITable>();
        if (decalTable)
            decalTable.repositionNow = true;
        return createdDecalButton;
    }

    /// <summary>
    /// In the Scene view, draws the camera target point with a ray along its target heading.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawRay(cameraTargetPos, cameraTargetRot * Vector3.forward);
    }

    void updatePCInput()
    {
        // The scroll axis times 50 is subtracted from the field of view: a scroll of 0.1 lowers
        // the target by 5 (zooming in), subject to setFOV's clamp.
        float Scroll = Input.GetAxis("Mouse ScrollWheel") * 50;
        if (Scroll != 0)
        {
            setFOV(mainCam.camera.fieldOfView - Scroll);
        }
    }
    //-----------------------------------------------------
    void updateFingersInput()
    {
        if (FingerGestures.Instance == null) return;
        if (!gestureEnable) return;
        FingerGestures.Finger finger0 = null;
        FingerGestures.Finger finger1 = null;
        if (FingerGestures.Touches.Count > 0)
        {
            finger0 = FingerGestures.Touches[0];
        }
        if (FingerGestures.Touches.Count > 1)
        {
            finger1 = FingerGestures.Touches[1];
        }
        //------------------------------------------------------

        zoom = 0;
        // Only an exact two-finger touch counts as a pinch; with one or three fingers, zoom stays
        // 0.
        if (FingerGestures.Touches.Count == 2)
        {
            // Zoom is how much the gap between the two fingers changed this frame, times
            // pinchSpeed: negative when the gap shrank against their previous positions.
            float gap = (finger1.Position - finger0.Position).magnitude;
            float previousGap = (finger1.PreviousPosition - finger0.PreviousPosition).magnitude;
            zoom = (gap - previousGap) * pinchSpeed;
            // Short block so the pinch is not also handled as a camera rotation in
            // FingerGestures_OnFingerMove.
            CameraRotate.instance.DisableRotating = 0.2f;
        }
        
        if (zoom != 0)
        {
            // Spreading the fingers lowers the field of view: a gap going from 290 to 300 with
            // pinchSpeed 1 subtracts 10.
            setFOV(mainCam.camera.fieldOfView - zoom);
        }
    }

    #endregion

    #endregion



    /// <summary>
    /// Enables the OnGUI debug view.
    /// </summary>
    public bool showGUI = false;
    #region temp vars
    GameObject mainCam;
    Vector3 orginalCameraTargetPos;

    Vector3 interpolatedCamPos;
    Quaternion interpolatedCamRot;
    /// <summary>
    /// Scratch plane and ray reused by isOverlapped, setTarget and Update.
    /// </summary>
    Plane tempPlane = new Plane();
    Ray tempRay = new Ray();

    /// <summary>
    /// Field of view that Update eases the main camera toward; it is only written through setFOV.
    /// </summary>
    float targetFOV;
    #endregion

    #region move modes
    /// <summary>
    /// How Update links the gizmo and the selected decal each frame; None matches no branch, so
    /// neither moves.
    /// </summary>
    public enum MoveGizmoType
    {
        None,
        MoveDecalToGizmoUsingCameraForward,
        MoveDecalToGizmoUsingProjectorForward,
        MoveGizmoToDecal,
    }

    public enum MoveCameraType
    {
        None,
        MoveCameraToDecal,
    }

    MoveGizmoType moveGizmoType = MoveGizmoType.MoveDecalToGizmoUsingCameraForward;
    MoveCameraType moveCameraType = MoveCameraType.None;

    #endregion

    /// <summary>
    /// Stays -1 (all layers) until Awake sets the ghost layer mask.
    /// </summary>
    int ghostMask = -1;

    /// <summary>
    /// Marks the selected decal's depth for recalculation before the projector repaints;
    /// resetActive also sets lastActiveRenderer to -1 on every decalable texture, and is used after
    /// decals are added, removed or cleared.
    /// </summary>
    void repaint(bool resetActive = false)
    {
        if (projector != null)
        {
            if (projector.Active != null)
                projector.Active.isDepthCalculated = false;
            if (resetActive)
            {
                foreach (TextureProjector.DecalableTexture desc in projector.decalableTextures)
                    desc.lastActiveRenderer = -1;
            }
            projector.Repaint();
        }
    }

    #region debug
    /// <summary>
    /// Shows the first decalable texture's intermediate stages at one eighth of their size (a
    /// 1024-pixel texture gives a 128-pixel box) and a button that recalculates the textures.
    /// </summary>
    void OnGUI()
    {
        if (!showGUI) return;

        if (projector != null)
        {
            if (projector.decalableTextures.Count > 0)
            {
                TextureProjector.DecalableTexture desc = projector.decalableTextures[0];

                GUILayout.BeginHorizontal();
                GUILayout.Space(150);
                float scale = 1f / 8f;
                GUILayout.Box(new GUIContent(desc.old), GUILayout.Width(desc.old.width * scale), GUILayout.Height(desc.old.height * scale));
                GUILayout.Box(new GUIContent(desc.rt_before), GUILayout.Width(desc.rt.width * scale), GUILayout.Height(desc.rt.height * scale));
                GUILayout.Box(new GUIContent(desc.rt), GUILayout.Width(desc.rt.width * scale), GUILayout.Height(desc.rt.height * scale));
                GUILayout.Box(new GUIContent(desc.rt_after), GUILayout.Width(desc.rt.width * scale), GUILayout.Height(desc.rt.height * scale));
                GUILayout.Box(new GUIContent(desc.final), GUILayout.Width(desc.rt.width * scale), GUILayout.Height(desc.rt.height * scale));
                GUILayout.EndHorizontal();
            }

            if (GUILayout.Button("calculateTextures"))
            {
                projector.calculateTextures();
            }
        }
    }
    #endregion
}
