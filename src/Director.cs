/*
 * Runs a free-camera "director" mode over the player's car. Open takes over the camera rig, adds a
 * Rigidbody and sphere collider to it, pauses the game and restores the saved follow, look-at and
 * link flags. On-screen buttons, keyboard keys and finger drags fill moveVector and rotateVector.
 * Each FixedUpdate, and each Update while Time.timeScale is 0, moves an invisible
 * SelfieStickObject with wall- and ground-aware steps, then pulls the real camera toward it. Open
 * must run before movement, because targetCam, rig and SelfieStickObject are set there. Close
 * removes the physics parts and hands the camera back.
 */
using System.Collections.Generic;
using UnityEngine;

public class Director : MonoBehaviour {

 
    public float movementSpeed = 10f;               
    /// <summary>
    /// Degrees per second of yaw and pitch applied to the stick in updateMovement when look-at is
    /// off, scaled by the rotate input.
    /// </summary>
    public float rotationSpeed = 10f;

    /// <summary>
    /// Set true by Open and false by Close; static, so other scripts can read it without a Director
    /// reference.
    /// </summary>
    public static bool IsVisible;

    /// <summary>
    /// Cache behind the instance property; filled on first access.
    /// </summary>
    static Director _instance;

	/// <summary>
	/// Scene references to the on-screen controls; most are switched together by HideAllControls
	/// and ShowAllControls, and children named "icon" and "icon_d" show the off and on states.
	/// </summary>
	public GameObject          lookatButton;
	public GameObject          followButton;
	public GameObject          linkButton;
	public GameObject          stepButton;
	public GameObject          playpauseButton;
	public GameObject          pauseButton;

    public GameObject          effectsPanel;
    public GameObject[]        defaultEffects;
    public GameObject          DOFsliderObject;

	public GameObject 		   moveLeftButton;
	public GameObject		   moveRightButton;
	public GameObject		   moveUpButton;
	public GameObject		   moveDownButton;
	
	public GameObject		   rotateLeftButton;
	public GameObject		   rotateRightButton;
	public GameObject		   rotateUpButton;
	public GameObject		   rotateDownButton;	
	
	public GameObject          zoomInButton;
	public GameObject          zoomOutButton;

    /// <summary>
    /// Looks up the scene's Director lazily and caches it; while none exists it returns null and
    /// searches again on the next access.
    /// </summary>
    public static Director instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<Director>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// The camera rig, the grandparent of the main camera, taken over by Open; OnDestroy uses a
    /// non-null value to decide whether Close must run.
    /// </summary>
    public Transform targetCam = null;
    /// <summary>
    /// Point the camera looks at; when null, getLookAtPos falls back to the car position.
    /// </summary>
    public Transform targetHelmet = null;
    public bool controlPosition = false;
    public bool controlRotation = false;
    /// <summary>
    /// Physics material given to the sphere collider that Open adds.
    /// </summary>
    public PhysicMaterial mater;
    /// <summary>
    /// Created in Open and destroyed in Close; FixedUpdate skips all movement while rig is null.
    /// </summary>
    Rigidbody rig;
    SphereCollider sp;


    bool snapShotMode = false;

    /// <summary>
    /// Leaving snapshot mode refreshes the look-at icon, because shouldLookAt skips icon updates
    /// while snapshot mode is on; entering it changes nothing else.
    /// </summary>
    public bool SnapShotMode
    {
        get
        {
            return snapShotMode;
        }

        set
        {
            snapShotMode = value;
            if (snapShotMode == false)
            {
                if (_shouldLookAt)
                {
                    utiles.enableChildrenByName(lookatButton.transform, true, "icon_d");
                    utiles.enableChildrenByName(lookatButton.transform, false, "icon");
                }
                else
                {
                    utiles.enableChildrenByName(lookatButton.transform, false, "icon_d");
                    utiles.enableChildrenByName(lookatButton.transform, true, "icon");
                }
            }
            else
            {

            }
        }
    }

    bool autoRotateCamera = false;
    Vector3 autoRotateCameraPos;

    /// <summary>
    /// Turning this on sets a constant sideways rotate input of 0.1, forces look-at on, and records
    /// the camera position and its distance to the car; updateMovement then orbits at that fixed
    /// radius while time runs. Turning it off clears only rotateVector.x.
    /// </summary>
    public bool AutoRotateCamera
    {
        get
        {
            return autoRotateCamera;
        }

        set
        {
            autoRotateCamera = value;
            if (autoRotateCamera)
            {
                rotateVector.x = 0.1f;
                shouldLookAt = true;
                autoRotateCameraPos = targetCam.transform.position;
                autoRotateDistance = 
                    (RelayGUIInput.instance.CarObject.transform.position - targetCam.transform.position).magnitude;
            }
            else
            {
                rotateVector.x = 0;
            }
        }
    }

    bool _shouldFollow = false;
    bool _shouldLookAt = false;

    float autoRotateDistance = 1f;

    /// <summary>
    /// Invisible guide transform that all input moves; the physical camera is then drawn toward its
    /// pose. Found on or created by Open.
    /// </summary>
    Transform SelfieStickObject;

    float followHeight = 0;

    /// <summary>
    /// Turning follow on reparents the stick under the car while keeping its world position, so it
    /// rides along with the car; turning it off detaches it to the scene root. Needs
    /// SelfieStickObject, which Open sets.
    /// </summary>
    public bool shouldFollow
    {
        get
        {
            return _shouldFollow;
        }
        set
        {
            _shouldFollow = value;
            if (_shouldFollow == true)
            {
                Vector3 oldPos = SelfieStickObject.position;
                SelfieStickObject.parent = RelayGUIInput.instance.CarObject.transform;
                SelfieStickObject.position = oldPos;
                followHeight = SelfieStickObject.position.y - RelayGUIInput.instance.CarObject.transform.position.y;
                utiles.enableChildrenByName(followButton.transform, true, "icon_d");
                utiles.enableChildrenByName(followButton.transform, false, "icon");
            }
            else
            {
                SelfieStickObject.parent = null;
                utiles.enableChildrenByName(followButton.transform, false, "icon_d");
                utiles.enableChildrenByName(followButton.transform, true, "icon");
            }
        }
    }

    /// <summary>
    /// The look-at icon is only updated outside snapshot mode; the SnapShotMode setter catches up
    /// on exit.
    /// </summary>
    public bool shouldLookAt
    {
        get
        {
            return _shouldLookAt;
        }
        set
        {
            _shouldLookAt = value;
            if (_shouldLookAt == true)
            {
                if (!snapShotMode)
                {
                    utiles.enableChildrenByName(lookatButton.transform, true, "icon_d");
                    utiles.enableChildrenByName(lookatButton.transform, false, "icon");
                }
            }
            else
            {
                if (!snapShotMode)
                {
                    utiles.enableChildrenByName(lookatButton.transform, false, "icon_d");
                    utiles.enableChildrenByName(lookatButton.transform, true, "icon");
                }
            }
        }
    }

    bool _shouldPlay = true;

    /// <summary>
    /// The play state drives the play/pause icon, and the camera controls are shown only while
    /// paused. Pausing also stops the game session's warning.
    /// </summary>
    public bool shouldPlay
    {
        get
        {
            return _shouldPlay;
        }
        set
        {
            _shouldPlay = value;
            if (_shouldPlay)
            {
                utiles.findChildByName<UISlicedSprite>(playpauseButton, "icon", true).spriteName = "pause_icon";
                HideAllControls();
            }
            else
            {
                utiles.findChildByName<UISlicedSprite>(playpauseButton, "icon", true).spriteName = "play_icon";
                ShowAllControls();
            }
            if (!_shouldPlay)
            {
                GameSession.Instance.StopWarning();
            }
            else
            {
            }
        }
    }

    /// <summary>
    /// Close runs only if Open ran. The director time scale is reset to 1, and the finger handlers
    /// registered in Awake are removed so the static events stop calling this destroyed object.
    /// </summary>
    void OnDestroy()
    {
        if (targetCam != null)
        {
            Close();
        }
        Settings.DirectorTimeScale = 1;
        snapShotMode = false;
        UnregisterInput();
    }

    /// <summary>
    /// Real, unscaled seconds between FixedUpdate calls, so the camera keeps moving while
    /// Time.timeScale is 0.
    /// </summary>
    float deltaTime = 0f;
    float lastRealtime;

    /// <summary>
    /// Real seconds left to let the game run after PlayStep; a value of zero or below means no step
    /// is pending.
    /// </summary>
    float pauseFor = -1f;

    /// <summary>
    /// Measures real time from realtimeSinceStartup. Awake and Open reset lastRealtime so that the
    /// first call after opening does not get the whole idle gap: opening at 100.00 s and calling at
    /// 100.02 s gives 0.02.
    /// </summary>
    float getRealDeltaTime()
    {
        float deltaTime = Time.realtimeSinceStartup - lastRealtime;
        lastRealtime = Time.realtimeSinceStartup;
        return (deltaTime);
    }

	/// <summary>
	/// Objects hidden by Open; Close shows them again and clears the list.
	/// </summary>
	private List<GameObject> toEnableOnClose = new List<GameObject>();

    /// <summary>
    /// Wall and ground layers; every raycast here uses it, so the camera collides only with those
    /// layers.
    /// </summary>
    int mask;

    /// <summary>
    /// Finds the object named MainCamera and its depth-of-field component, builds the layer mask,
    /// and subscribes to finger events; UnregisterInput in OnDestroy pairs with this.
    /// </summary>
    private void Awake()
    {
        GameObject mainCamera = GameObject.Find("MainCamera");
        dof = mainCamera.GetComponent<DepthOfFieldScatter>();

        mask |= 1 << LayerMask.NameToLayer("wall");
        mask |= 1 << LayerMask.NameToLayer("ground");

        lastRealtime = Time.realtimeSinceStartup;
        RegisterInput();

        useKeyboard = false;
    }

    /// <summary>
    /// Frame stepping: sets time to full speed and arms pauseFor with 0.01 real seconds.
    /// FixedUpdate counts it down and sets the time scale back to 0 when it runs out, but only when
    /// offline. The icon is refreshed from the unchanged shouldPlay.
    /// </summary>
    void PlayStep()
    {
        Debug.Log("PlayStep Clicked");
        Time.timeScale = 1;
        Settings.DirectorTimeScale = 1;
        pauseFor = 0.01f;

        if (shouldPlay)
        {
            utiles.findChildByName<UISlicedSprite>(playpauseButton, "icon", true).spriteName = "pause_icon";
        }
        else
        {
            utiles.findChildByName<UISlicedSprite>(playpauseButton, "icon", true).spriteName = "play_icon";
        }

    }

    public DepthOfFieldScatter dof;

    bool focusToggled = false;
    bool blurToggled  = false;
    bool DOFToggled   = false;

    /// <summary>
    /// Each of the three effect toggles flips its own flag, passes it to EffectsManager under a
    /// fixed filter index and swaps the icons of the matching defaultEffects entry, so
    /// defaultEffects needs at least three entries.
    /// </summary>
    void FocusClicked()
    {
        focusToggled = !focusToggled;
        EffectsManager.instance.ToggleFilter(3, focusToggled);
        utiles.findChildByName(defaultEffects[0], "icon_d", false).SetActive(focusToggled);
        utiles.findChildByName(defaultEffects[0], "icon"  , false).SetActive(!focusToggled);
    }

    void BlurClicked()
    {
        blurToggled = !blurToggled;
        EffectsManager.instance.ToggleFilter(8, blurToggled);
        utiles.findChildByName(defaultEffects[1], "icon_d", false).SetActive(blurToggled);
        utiles.findChildByName(defaultEffects[1], "icon"  , false).SetActive(!blurToggled);
    }

    /// <summary>
    /// Also shows or hides the focal-length slider to match the toggle.
    /// </summary>
    void DOFClicked()
    {
        DOFToggled = !DOFToggled;
        EffectsManager.instance.ToggleFilter(9, DOFToggled);
        utiles.findChildByName(defaultEffects[2], "icon_d", false).SetActive(DOFToggled);
        utiles.findChildByName(defaultEffects[2], "icon"  , false).SetActive(!DOFToggled);
        DOFsliderObject.gameObject.SetActive(DOFToggled);
    }

    float Dofvalue;
    public UISlider DOFslider;
    public UILabel dofValueLabel;

    /// <summary>
    /// Scales the slider value by 30 to get the focal length, so 0.5 gives 15. The "00" format pads
    /// to two digits, so 0.2 gives 6 and the label "06". The field is then set on the
    /// depth-of-field component by name.
    /// </summary>
    void DOFChange(float val) {

        Dofvalue = val * 30;

        dofValueLabel.text = Dofvalue.ToString("00");

        utiles.SetComponentFValue(dof, "focalLength", Dofvalue);
    }

    /// <summary>
    /// While the slider is held, finger drags do not rotate the camera; releasing it turns them
    /// back on.
    /// </summary>
    void OnDOFSliderPressed()
    {
        mouseMovement = false;
    }

    void OnDOFSliderReleased()
    {
        mouseMovement = true;
    }

    public GameObject timeXGui;
    /// <summary>
    /// Chosen playback speed, kept separately so that it survives while Settings.DirectorTimeScale
    /// is 0 during a pause.
    /// </summary>
    float timeXScale = Settings.DirectorTimeScale;
    /// <summary>
    /// Cycles 1 → 0.5 → 0.25 → 0.125 → 1 and updates the label. Settings.DirectorTimeScale is only
    /// changed while it is above 0, so during a pause only timeXScale changes and TogglePlayPause
    /// applies it on resume. These values are exact in float, so == works; any other starting value
    /// leaves everything unchanged.
    /// </summary>
    public void ToggleTimeX()
    {
        if (timeXScale == 1)
        {
            if (Settings.DirectorTimeScale > 0)
            {
                Settings.DirectorTimeScale = 0.5f;
            }
            timeXScale = 0.5f;
            utiles.findChildByName<UILabelDynamic>(timeXGui,
                "label", false).TextKey = "0.5x";
        } 
        else if (timeXScale == 0.5f)
        {
            if (Settings.DirectorTimeScale > 0)
            {
                Settings.DirectorTimeScale = 0.25f;
            }
            timeXScale = 0.25f;
            utiles.findChildByName<UILabelDynamic>(timeXGui,
                "label", false).TextKey = "0.25x";
        }
        else if (timeXScale == 0.25f)
        {
            if (Settings.DirectorTimeScale > 0)
            {
                Settings.DirectorTimeScale = 0.125f;
            }
            timeXScale = 0.125f;
            utiles.findChildByName<UILabelDynamic>(timeXGui,
                "label", false).TextKey = "0.125x";
        }
        else if (timeXScale == 0.125f)
        {
            if (Settings.DirectorTimeScale > 0)
            {
                Settings.DirectorTimeScale = 1;
            }
            timeXScale = 1;

            utiles.findChildByName<UILabelDynamic>(timeXGui,
                "label", false).TextKey = "1x";
        }
    }


    /// <summary>
    /// False while the DOF slider is held, so drags do not also rotate the camera.
    /// </summary>
    bool mouseMovement = true;

    /// <summary>
    /// Always ends with shouldPlay true. When paused, it resumes: hides the play button, applies
    /// the chosen speed to Time.timeScale, shows the restore objects again, unpauses the game's own
    /// pause by messaging the "Pause Button" object, hides the link button and turns NOS off. When
    /// already playing it only reassigns shouldPlay.
    /// </summary>
    public void TogglePlayPause()
    {
        if (shouldPlay == false)
        {
            playpauseButton.SetActive(false);
            Settings.DirectorTimeScale = timeXScale;
            Time.timeScale = Settings.DirectorTimeScale;
            GUIManager.instance.restoreObjects[0].SetActive (true);

			GUIManager.instance.restoreObjects[1].SetActive (true);

            CarMain carMain = SetGameMode.instance.GetComponent<CarMain>();
            if(carMain.gamePaused)
            {
                GameObject PauseBtn = GameObject.Find("Pause Button");
                PauseBtn.SendMessage("OnClick");
                PauseBtn.SendMessage("OnPress", true);
            }
            

            linkButton.SetActive(false);

            if (RelayGUIInput.instance != null)
            {
                RelayGUIInput.instance.NosOff();
            }

        }
        shouldPlay = true;
    }

    /// <summary>
    /// Offline, time is frozen; while connected to Photon the time scale is left as it is and only
    /// the controls change. Setting shouldPlay to false shows the camera controls.
    /// </summary>
    public void PauseClicked()
    {
        
        playpauseButton.SetActive(true);

        if (!PhotonNetwork.connected)
        {
            Settings.DirectorTimeScale = 0;
            Time.timeScale = 0;
        }

        GUIManager.instance.restoreObjects[0].SetActive (false);

		GUIManager.instance.restoreObjects[1].SetActive (false);
        shouldPlay = false;

    }

    /// <summary>
    /// Saved to prefs so that the next Open restores it.
    /// </summary>
    void ToggleFollow()
    {
        shouldFollow = !shouldFollow;
        PlayerPrefsWrapper.SetInt("DirectorShouldFollow", shouldFollow ? 1 : 0);
    }

    void ToggleLookAt()
    {
        shouldLookAt = !shouldLookAt;
        PlayerPrefsWrapper.SetInt("DirectorShouldLookAt", shouldLookAt ? 1 : 0);
    }

    bool _link = false;

    /// <summary>
    /// Each set is saved to prefs and updates the icon; linking also forces follow on. While
    /// linked, Update snaps the camera to the stick every frame.
    /// </summary>
    public bool link
    {
        get
        {
            return _link;
        }
        set
        {
            _link = value;
            PlayerPrefsWrapper.SetInt("DirectorLink", link ? 1 : 0);
            utiles.enableChildrenByName(linkButton.transform, link, "icon_d");
            utiles.enableChildrenByName(linkButton.transform, !link, "icon");
            if (link)
            {
                if (!shouldFollow)
                {
                    ToggleFollow();
                }
            }
        }
    }

    void ToggleLink()
    {
        link = !link;
    }

    /// <summary>
    /// Hides every camera control while playing; DOFslider is optional.
    /// </summary>
    private void HideAllControls()
    {
        moveUpButton.SetActive(false);
        moveDownButton.SetActive(false);
        moveLeftButton.SetActive(false);
        moveRightButton.SetActive(false);
        rotateUpButton.SetActive(false);
        rotateDownButton.SetActive(false);
        rotateLeftButton.SetActive(false);
        rotateRightButton.SetActive(false);
        zoomInButton.SetActive(false);
        zoomOutButton.SetActive(false);

        timeXGui.SetActive(false);
        stepButton.SetActive(false);
        lookatButton.SetActive(false);
        followButton.SetActive(false);

        effectsPanel.SetActive(false);
        if (DOFslider)
        {
            DOFslider.gameObject.SetActive(false);
        }

        foreach (GameObject go in defaultEffects)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Step and speed buttons appear only offline; the DOF slider appears only when DOF is toggled
    /// on.
    /// </summary>
    private void ShowAllControls()
    {
        if (!PhotonNetwork.connected)
        {
            stepButton.SetActive(true);
            timeXGui.SetActive(true);
        }
        else
        {
            stepButton.SetActive(false);
            timeXGui.SetActive(false);
        }
        lookatButton.SetActive(true);
        followButton.SetActive(true);

        effectsPanel.SetActive(true);
        foreach (GameObject go in defaultEffects)
        {
            go.SetActive(true);
        }

        moveUpButton.SetActive(true);
        moveDownButton.SetActive(true);
        moveLeftButton.SetActive(true);
        moveRightButton.SetActive(true);
        rotateUpButton.SetActive(true);
        rotateDownButton.SetActive(true);
        rotateLeftButton.SetActive(true);
        rotateRightButton.SetActive(true);
        zoomInButton.SetActive(true);
        zoomOutButton.SetActive(true);
        if (DOFslider != null)
        {
            DOFslider.gameObject.SetActive(DOFToggled);
        }
    }

	
	
	
	
	
	public void Open() 
	{

        // IsVisible and the real-time baseline are set first, so the first FixedUpdate gets a
        // small delta.
        IsVisible = true;
        lastRealtime = Time.realtimeSinceStartup;

        if (targetHelmet == null) {
            // The helmet look-at point is looked up on the car only once and then reused.
            targetHelmet = utiles.findChildByName<Transform>(RelayGUIInput.instance.CarObject.transform, "HelmetLookat", false);

        }
        targetCam = RelayGUIInput.instance.mainCamera.transform.parent.parent;
        // Turns off the game's own camera control before the rig is driven here.
        targetCam.gameObject.SendMessage("DisableCamera", SendMessageOptions.DontRequireReceiver);


        SelfieStickObject = utiles.findChildByName<Transform>(RelayGUIInput.instance.CarObject,
            "SelfieStickObject", false);
        // No stick on the car yet, so one is created at the camera's pose.
        if (SelfieStickObject == null)
        {
            SelfieStickObject = (new GameObject("SelfieStickObject")).transform;
            SelfieStickObject.position = targetCam.position;
            SelfieStickObject.rotation = targetCam.rotation;
        }

        // If a Rigidbody is already present, Open logs and returns before any physics setup, prefs
        // restore or pause.
        if (targetCam.GetComponent<Rigidbody>() != null)
        {
            Debug.LogError("targetCam already has rigidbody");
            return;
        }

        // No gravity, heavy drag and continuous collision keep the camera from drifting or passing
        // through walls; the collider radius of 1 matches colliderRadius.
        rig = targetCam.gameObject.AddComponent<Rigidbody>();

        rig.collisionDetectionMode = CollisionDetectionMode.Continuous;
        rig.useGravity = false;
        rig.mass = 1;
        rig.drag = 10;
        rig.angularDrag = 10;
		rig.interpolation = RigidbodyInterpolation.Interpolate;

        sp = targetCam.gameObject.AddComponent<SphereCollider>();
        sp.radius = 1;

        sp.material = mater;

        // Follow is read before link because the link setter turns follow on itself when needed.
        shouldLookAt = PlayerPrefsWrapper.GetInt("DirectorShouldLookAt", 0) == 1;
        shouldFollow = PlayerPrefsWrapper.GetInt("DirectorShouldFollow", 0) == 1;
        link = PlayerPrefsWrapper.GetInt("DirectorLink", 0) == 1;

        // A stick that is not following is snapped to the camera so the camera does not jump to an
        // old stick pose.
        if (!shouldFollow)
        {
            SelfieStickObject.position = targetCam.position;
            SelfieStickObject.rotation = targetCam.rotation;
        }

        if (PhotonNetwork.connected)
        {
            stepButton.SetActive(false);
            timeXGui.SetActive(false);
        }

        if (InteriorSwitch.instance != null)
        {
            InteriorSwitch.instance.EnableHighRes();
        }


        if (EffectsManager.instance != null) EffectsManager.instance.ResetAll();

        // Pausing here also shows the controls through shouldPlay.
        PauseClicked();


        RaycastHit hit;

        // Casts from the car toward the camera; if wall or ground lies between them, the camera is
        // put colliderRadius short of the hit. Camera 5 m behind, wall at 3 m: camera ends at 2 m.
        Vector3 oldPos = RelayGUIInput.instance.CarObject.transform.position;
        Vector3 direction = targetCam.position - oldPos;

        if (Physics.Raycast(oldPos, direction, out hit, direction.magnitude, mask))
        {
            targetCam.position = hit.point - direction.normalized * colliderRadius;
        }

		// The link button starts hidden; FixedUpdate shows it when the camera is close to the
		// look-at point.
		utiles.enableChildrenByName(linkButton.transform, link, "icon_d");
		utiles.enableChildrenByName(linkButton.transform, !link, "icon");
		linkButton.SetActive(false);

        // The change-target button is hidden for the session and recorded so that Close restores
        // it.
        if (GUIManager.instance != null && GUIManager.instance.ChangeTargetButton != null && 
            GUIManager.instance.ChangeTargetButton.gameObject.activeInHierarchy)
        {
            GUIManager.instance.ChangeTargetButton.gameObject.SetActive(false);
			toEnableOnClose.Add(GUIManager.instance.ChangeTargetButton.gameObject);
        }
	}






    /// <summary>
    /// Close this instance.
    /// </summary>
    public void Close()
    {
        // Order: stop recording, reset effects, drop the physics parts, hand the camera back by
        // message, drop high-res, and resume if paused.
        IsVisible = false;
		EveryplayManager.StopRecord();

        if (EffectsManager.instance != null) EffectsManager.instance.ResetAll();

        DestroyObject(rig);
        DestroyObject(sp);

        // Get Main camera back
        targetCam.gameObject.SendMessage("EnableLastCamera", SendMessageOptions.DontRequireReceiver);

        if (InteriorSwitch.instance != null)
        {
            InteriorSwitch.instance.DisableHighRes();
        }

        if (!shouldPlay) {
            TogglePlayPause();
        }

        // Without a stick or relay the method returns early, skipping the reparenting and the
        // restoring of hidden objects.
        if (SelfieStickObject == null) return;
        if (RelayGUIInput.instance == null) return;
        // The stick goes back under the car, where Open's lookup by name searches next time.
        SelfieStickObject.parent = RelayGUIInput.instance.CarObject.transform;

        for (int i = 0; i < toEnableOnClose.Count; i++)
        {
            toEnableOnClose[i].SetActive(true);
        }
        toEnableOnClose.Clear();
    }

    /// <summary>
    /// Button callbacks get true on press and false on release. Each sets its axis directly, so
    /// releasing either button zeroes the axis even if the opposite one is still held; the counters
    /// go up by one on press and down by one on release.
    /// </summary>
    void rotateLeft(bool flag)
    {
        if (flag)
        {
            rotateVector.x = -1;
        }
        else
        {
            rotateVector.x = 0;
        }
        _rotateLeft += flag ? 1 : -1;
    }

    void rotateRight(bool flag)
    {
        if (flag)
        {
            rotateVector.x = 1;
        }
        else
        {
            rotateVector.x = 0;
        }
        _rotateRight += flag ? 1 : -1;
    }

    void rotateUp(bool flag)
    {
        if (flag)
        {
            rotateVector.y = 1;
        }
        else
        {
            rotateVector.y = 0;
        }
        _rotateUp += flag ? 1 : -1;
    }

    void rotateDown(bool flag)
    {
        if (flag)
        {
            rotateVector.y = -1;
        }
        else
        {
            rotateVector.y = 0;
        }
        _rotateDown += flag ? 1 : -1;
    }

    /// <summary>
    /// Also captures the camera's right axis at press time; movement uses that axis until the next
    /// press or keyboard update.
    /// </summary>
    void moveLeft(bool flag)
    {
        if (flag)
        {
            moveVector.x = -1;
        }
        else
        {
            moveVector.x = 0;
        }
        camRight = targetCam.right;
        _moveLeft += flag ? 1 : -1;
    }

    void moveRight(bool flag)
    {
        if (flag)
        {
            moveVector.x = 1;
        }
        else
        {
            moveVector.x = 0;
        }
        camRight = targetCam.right;
        _moveRight += flag ? 1 : -1;
    }

    void moveUp(bool flag)
    {
        if (flag)
        {
            moveVector.y = 1;
        }
        else
        {
            moveVector.y = 0;
        }
        camUp = targetCam.up;
        _moveUp += flag ? 1 : -1;
    }

    void moveDown(bool flag)
    {
        if (flag)
        {
            moveVector.y = -1;
        }
        else
        {
            moveVector.y = 0;
        }
        camUp = targetCam.up;
        _moveDown += flag ? 1 : -1;        
    }

    /// <summary>
    /// Zoom uses the z axis, which updateMovement applies along the camera's forward direction.
    /// </summary>
    void zoomIn(bool flag)
    {
        if (flag)
        {
            moveVector.z = 1;
        }
        else
        {
            moveVector.z = 0;
        }
        _zoomIn += flag ? 1 : -1;
    }

    void zoomOut(bool flag)
    {
        if (flag)
        {
            moveVector.z = -1;
        }
        else
        {
            moveVector.z = 0;
        }
        _zoomOut += flag ? 1 : -1;
    }

    /// <summary>
    /// Press counters; the keyboard path overwrites them with 0 or 1, and the scroll wheel with
    /// scrollSpeed, then takes opposite pairs' difference as the axis.
    /// </summary>
    int _moveLeft = 0;
    int _moveRight = 0;
    int _moveUp = 0;
    int _moveDown = 0;
    int _rotateUp = 0;
    int _rotateDown = 0;
    int _zoomIn = 0;
    int _zoomOut = 0;
    int _rotateRight = 0;
    int _rotateLeft = 0;
    /// <summary>
    /// Set false in Awake; the keyboard block in Update runs only when this is true.
    /// </summary>
    bool useKeyboard = false;

    #region Controls

    public int scrollSpeed = 1;
    /// <summary>
    /// Drag sensitivity; divided by 100 before scaling the finger offset.
    /// </summary>
    public float panSpeed = 1;
    /// <summary>
    /// Scroll zoom lasts this many real seconds before FixedUpdate clears both zoom counters; arrow
    /// keys set zoomTime to 0, so they zoom until the key is released.
    /// </summary>
    float zoomFadeTime = 0.2f;
    float zoomTime = 0f;

    Vector3 currentLookAt;
    
    Vector3 oldPos;
    Quaternion olrRot;

    Vector3 camRight;
    Vector3 camUp;

    /// <summary>
    /// x is right, y is up and z is forward, each normally -1 to 1 from buttons and keys.
    /// </summary>
    Vector3 moveVector = Vector2.zero;
    /// <summary>
    /// x is yaw and y is pitch; finger drags can give larger values.
    /// </summary>
    Vector2 rotateVector = Vector2.zero;

    float lookAtDistance = 1;
    /// <summary>
    /// Clearance kept from wall and ground hits; it matches the radius of the sphere collider added
    /// in Open.
    /// </summary>
    float colliderRadius = 1;

    void Update()
    {
        // Unity runs no physics steps while the time scale is 0, so the step is called by hand
        // here; real delta time keeps the camera moving while paused.
        if (Time.timeScale == 0)
        {
            FixedUpdate();
        }

		if (link) {
			targetCam.position = SelfieStickObject.position;
			targetCam.rotation = SelfieStickObject.rotation;
		}

        // The keyboard drives movement only while paused and not auto-rotating.
        if (useKeyboard && !shouldPlay)
        {
            if (!autoRotateCamera)
            {
                if (Input.GetKeyDown(KeyCode.A)) {
                    _moveLeft = 1;
                }
                if (Input.GetKeyUp(KeyCode.A)) {
                    _moveLeft = 0;
                }
                if (Input.GetKeyDown(KeyCode.D))
                {
                    _moveRight = 1;
                }
                if (Input.GetKeyUp(KeyCode.D))
                {
                    _moveRight = 0;
                }
                camRight = targetCam.right;
                moveVector.x = _moveRight - _moveLeft;

                if (Input.GetKeyDown(KeyCode.W))
                {
                    _moveUp = 1;
                }
                if (Input.GetKeyUp(KeyCode.W))
                {
                    _moveUp = 0;
                }
                if (Input.GetKeyDown(KeyCode.S))
                {
                    _moveDown = 1;
                }
                if (Input.GetKeyUp(KeyCode.S))
                {
                    _moveDown = 0;
                }
                camUp = targetCam.up;
                moveVector.y = _moveUp - _moveDown;

                if (Input.GetAxis("Mouse ScrollWheel") > 0)
                {
                    _zoomIn = scrollSpeed;
                    zoomTime = zoomFadeTime;
                }
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    _zoomIn = 1;
                    zoomTime = 0;
                }
                if (Input.GetKeyUp(KeyCode.UpArrow))
                {
                    _zoomIn = 0;
                }
                if (Input.GetAxis("Mouse ScrollWheel") < 0)
                {
                    _zoomOut = scrollSpeed;
                    zoomTime = zoomFadeTime;
                }
                if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    _zoomOut = 1;
                    zoomTime = 0;
                }
                if (Input.GetKeyUp(KeyCode.DownArrow))
                {
                    _zoomOut = 0;
                }
                moveVector.z = _zoomIn - _zoomOut;
            }

        }

        // Return clears the UI selection, so a focused widget stops taking keys.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            UICamera.selectedObject = null;
        }
    }

    private void FixedUpdate()
    {
        deltaTime = getRealDeltaTime();
        // PlayStep's countdown; when it runs out, the game is frozen again offline.
        if (pauseFor > 0)
        {
            pauseFor -= deltaTime;
            if (pauseFor < 0)
            {
                if (!PhotonNetwork.connected) {
                    Time.timeScale = Settings.DirectorTimeScale = 0;
                }
            }
        }

        // Scroll zoom fades out after zoomFadeTime; arrow-key zoom has zoomTime 0 and is skipped
        // here.
        if (_zoomOut > 0 || _zoomIn > 0)
        {
            if (zoomTime > 0)
            {
                zoomTime -= deltaTime;
                if (zoomTime <= 0)
                {
                    zoomTime = _zoomOut = _zoomIn = 0;
                }
            }
        }

        if (targetCam == null || rig == null) return;
        
        updateMovement();


        // Two thresholds: the link button appears within 3.2 units of the look-at point, only
        // while paused, and hides beyond 3.4. The gap stops flicker at the boundary, and hiding
        // also unlinks.
        if ((targetCam.position - getLookAtPos()).magnitude < 3.2f)
        {
            if (linkButton.activeSelf == false)
            {
                if (shouldPlay == false)
                {
                    linkButton.SetActive(true);
                }
            }
        }
        else if ((targetCam.position - getLookAtPos()).magnitude > 3.4f)
        {
            if (linkButton.activeSelf == true)
            {
                linkButton.SetActive(false);
                link = false;
                utiles.enableChildrenByName(linkButton.transform, link, "icon_d");
                utiles.enableChildrenByName(linkButton.transform, !link, "icon");
            }
        }
    }

    /// <summary>
    /// Helmet point if found, otherwise the car's origin.
    /// </summary>
    private Vector3 getLookAtPos()
    {
        if (targetHelmet != null)
        {
            return targetHelmet.position;
        }
        else
        {
            return RelayGUIInput.instance.CarObject.transform.position;            
        }
    }
    
	void updateMovement()
	{
        
        // Full input moves 5 units per real second; at a delta of 0.02 that is 0.1 units per call.
        Vector3 move = (camUp * moveVector.y + camRight * moveVector.x + targetCam.forward * moveVector.z) * deltaTime * 5.0f;
        // Damping terms; only the linear one is used below.
        Vector3 targetDampVelo = -0.1f * rig.velocity;
        Vector3 targetAngularDampVelo = -1 * rig.angularVelocity;

        Vector3 move2 = 2 * move;
        if (move != Vector3.zero)
        {
            moveWithCollision(SelfieStickObject, move);    
        }

        // With look-at on, rotate input slides the stick across its own up and right plane and
        // LookAt turns it back, so it orbits the target; otherwise the stick turns about world up
        // and its own right axis.
        move = (SelfieStickObject.up * rotateVector.y + SelfieStickObject.right * rotateVector.x) * deltaTime * 5.0f;
        if (move != Vector3.zero)
        {
            if (shouldLookAt)
            {
                moveWithCollision(SelfieStickObject, move);    
                if (link)
                {
                    SelfieStickObject.LookAt(getLookAtPos());
                }
            }
            else
			{
				SelfieStickObject.RotateAround(Vector3.up , rotateVector.x * rotationSpeed * deltaTime);
				SelfieStickObject.RotateAround(SelfieStickObject.right , -rotateVector.y * rotationSpeed * deltaTime);
            }
        }

        // Unlinked look-at re-aims the stick every step, including after plain moves.
        if (shouldLookAt && !link)
        {
            SelfieStickObject.LookAt(getLookAtPos());
        }

        if (Time.timeScale == 0)
        {
            // Disabled this when game is paused, otherwise the velocity of the camera
            // will go to the target camera, and if I unpause the game, the camera will shoot away from its location.
            moveWithCollision(targetCam, (SelfieStickObject.position - targetCam.position) * deltaTime * 5f);
            // Each step closes 5×delta of the gap and slerps rotation at 3×delta; at 0.02 that is
            // 10% and 6%.
            targetCam.rotation = Quaternion.Slerp(targetCam.rotation, SelfieStickObject.rotation, deltaTime * 3f);
        }
        else if(!link)
        {
            Vector3 centerForce = Vector3.zero;
            
            Vector3 lookatPos = getLookAtPos();

            // Cross products of the camera and stick axes give an angular velocity that turns the
            // camera toward the stick's orientation.
            Vector3 rotateTargetCamForward = 10 * Vector3.Cross(targetCam.forward, SelfieStickObject.forward);
            Vector3 rotateTargetCamRight = 10 * Vector3.Cross(targetCam.right, SelfieStickObject.right);

            rig.angularVelocity = rotateTargetCamForward + rotateTargetCamRight;
            // A velocity change of three times the gap, plus damping, pulls the running camera
            // toward the stick.
            move2 = 3 * (SelfieStickObject.position - targetCam.position);
            rig.AddForce(move2 + targetDampVelo, ForceMode.VelocityChange);
        }

        // The orbit point moves with the rotate input, then is projected back onto a sphere of
        // autoRotateDistance around the car: at radius 5, a point drifting to 5.1 is pulled back
        // to 5.
        if (autoRotateCamera && Time.timeScale > 0)
        {
            Vector3 originPos = RelayGUIInput.instance.CarObject.transform.position;
            Vector3 autoMove = 
                (targetCam.up * rotateVector.y + targetCam.right * rotateVector.x) * deltaTime * 5.0f;

            autoRotateCameraPos += autoMove;
            autoRotateCameraPos = originPos + (autoRotateCameraPos - originPos).normalized * autoRotateDistance;
            move2 = 2 * (autoRotateCameraPos - targetCam.position);
            rig.AddForce(move2 + targetDampVelo, ForceMode.VelocityChange);
        }
    }

	/// <summary>
	/// Casts along the move, extended by colliderRadius. On a hit, the part of the move along the
	/// surface normal is removed so the object slides, and the rest is tried once more; if that
	/// also hits, the object stays put. Normal (-1,0,0) and move (0.1,0,0.1) give the slide
	/// (0,0,0.1).
	/// </summary>
	void moveWithCollision(Transform obj, Vector3 move)
	{
        RaycastHit hit;

        if (!Physics.Raycast(obj.position, move, out hit, move.magnitude + colliderRadius, mask))
        {
            obj.position += move;
        }
        else
        {
            Vector3 normal = hit.normal;
            Vector3 move2 = Vector3.Dot(normal, move) * normal;
            move = move - move2;
            if (!Physics.Raycast(obj.position, move, out hit, move.magnitude + colliderRadius, mask))
            {
                obj.position += move;
            }
        }
	}
    #endregion

    #region utilities

    /// <summary>
    /// Wraps a into range near [min, max]; if it lands in the gap, it returns the nearer bound. For
    /// min -30, max 30: 100 gives 30, and 300 gives -30.
    /// </summary>
    float ClampAngle(float a, float min, float max)
    {
        while (max < min) max += 360;
        while (a > max) a -= 360;
        while (a < min) a += 360;

        if (a > max)
        {
            if (a - (max + min) * 0.5f < 180)
            {
                return max;
            }
            return min;
        }

        return a;
    }

    #endregion

    #region Input Registering
    /// <summary>
    /// Subscribed from Awake, so drags are tracked whenever this object exists.
    /// </summary>
    void RegisterInput()
    {
        FingerGestures.OnFingerMoveBegin += FingerGestures_OnFingerMoveBegin;
        FingerGestures.OnFingerMove += FingerGestures_OnFingerMove;
        FingerGestures.OnFingerMoveEnd += FingerGestures_OnFingerMoveEnd;

    }

    void UnregisterInput()
    {
        FingerGestures.OnFingerMoveBegin -= FingerGestures_OnFingerMoveBegin;
        FingerGestures.OnFingerMove -= FingerGestures_OnFingerMove;
        FingerGestures.OnFingerMoveEnd -= FingerGestures_OnFingerMoveEnd;

    }
    /// <summary>
    /// Screen position where the current drag began.
    /// </summary>
    Vector2 start = new Vector2();

    void FingerGestures_OnFingerMoveBegin(int fingerIndex, Vector2 fingerPos)
    {
        start = fingerPos;
    }

    /// <summary>
    /// Rotation follows the offset from the drag start, not the per-frame delta, so holding the
    /// finger away keeps turning. With panSpeed 1, a drag 50 px right gives x = -0.5 with look-at
    /// on and 0.5 with it off.
    /// </summary>
    void FingerGestures_OnFingerMove(int fingerIndex, Vector2 fingerPos)
    {
        if (mouseMovement)
        {
            int factor = 1;
            if (!shouldLookAt)
                factor = -1;
            rotateVector = factor * (start - fingerPos) * (panSpeed / 100);        
        }
    }

    void FingerGestures_OnFingerMoveEnd(int fingerIndex, Vector2 fingerPos)
    {
        // Also clears the 0.1 sideways input that AutoRotateCamera sets.
        rotateVector = Vector3.zero;        
    }
    #endregion
}
