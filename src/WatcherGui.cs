/*
 * Turns the main camera's parent rig into a spectator camera that follows a target, driven by
 * on-screen buttons or, optionally, the keyboard. Open takes over the rig: it tells the rig to
 * disable its camera, adds a gravity-free Rigidbody and SphereCollider, and places a
 * SelfieStickObject guide at the camera pose. Close removes these and advances to the next target.
 * Each physics step moves the guide by input with wall- and ground-aware collision, then pulls the
 * rig toward the guide with forces; the rig is moved directly while time is paused and copied from
 * the guide each frame when linked. TogglePlayPause cycles the target through the next cone and
 * every NetworkRigidbody in the scene.
 */
using UnityEngine;
using System.Collections.Generic;
using GoogleMobileAds.Api;

public class WatcherGui : MonoBehaviour
{
    private static WatcherGui _instance;

    #region properties
    /// <summary>
    /// Found by a scene search on first use and cached, and searched again while null.
    /// </summary>
    public static WatcherGui instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<WatcherGui>();
            }
            return _instance;
        }
    }
    #endregion
    public GameObject lookatButton;
    public GameObject followButton;
    public GameObject linkButton;

    public GameObject stepButton;
    public GameObject playpauseButton;
    public GameObject pauseButton;

    public GameObject effectsPanel;
    public GameObject[] defaultEffects;

    public GameObject moveLeftButton, moveRightButton, moveUpButton, moveDownButton;
    public GameObject rotateLeftButton, rotateRightButton, rotateUpButton, rotateDownButton;
    public GameObject zoomInButton, zoomOutButton;
    public Transform targetCam;
    public Transform targetHelmet;
    public bool controlPosition = false;
    public bool controlRotation = false;
    public float movementSpeed = 10f;
    public float rotationSpeed = 10f;

    public PhysicMaterial mater;
    private Rigidbody rig;
    private SphereCollider sp;
    public GameObject Target;
    public NetworkRigidbody TargetCar;
    public GameObject LikeButton;

    public UILabel TargetLabel;

    void OnDestroy()
    {
        Close();
    }

    #region Snap shot stuff

    private bool snapShotMode;

    private bool autoRotateCamera;
    /// <summary>
    /// The orbit point and radius are captured when AutoRotateCamera is switched on. FixedUpdate
    /// keeps the orbit point at this distance from Target.
    /// </summary>
    private Vector3 autoRotateCameraPos;
    private float autoRotateDistance = 1;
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

    public bool AutoRotateCamera
    {
        get
        {
            return autoRotateCamera;
        }
        set
        {
            autoRotateCamera = value;
            // Turning auto-rotate on sets a slow constant x input of 0.1, which FixedUpdate turns
            // into orbit motion. Turning it off zeroes x and also cancels a held rotate button.
            // Target and targetCam must already be set before enabling it.
            rotateVector.x = autoRotateCamera ? 0.1f : 0;
            if (autoRotateCamera)
            {
                autoRotateCameraPos = targetCam.transform.position;
                autoRotateDistance = (Target.transform.position - targetCam.transform.position).magnitude;
            }
        }
    }
    #endregion
    /// <summary>
    /// Held-input axes: x is right/left, y is up/down and z is along the camera's forward. Buttons
    /// set each axis to -1, 0 or 1; the keyboard sets it to a key-count difference.
    /// </summary>
    Vector3 moveVector = Vector2.zero;
    /// <summary>
    /// x and y move the guide along its right and up axes, which sweeps it around the look-at
    /// point.
    /// </summary>
    Vector2 rotateVector = Vector2.zero;
    float followHeight = 0;

    Transform SelfieStickObject;
    float deltaTime = 0f;
    float lastRealtime;
    /// <summary>
    /// This uses unscaled real time, so the camera still moves when Time.timeScale is 0. Each call
    /// consumes the interval since the previous call, and FixedUpdate is its only caller. Open and
    /// Awake reset lastRealtime so the first step doesn't see a long gap.
    /// </summary>
    float getRealDeltaTime()
    {
        float tmp = Time.realtimeSinceStartup - lastRealtime;
        lastRealtime = Time.realtimeSinceStartup;
        return tmp;
    }

    int mask;

    void Awake()
    {
        // This raycast mask for the wall and ground layers is used by Open and moveWithCollision.
        mask = (1 << LayerMask.NameToLayer("wall")) | (1 << LayerMask.NameToLayer("ground"));
        lastRealtime = Time.realtimeSinceStartup;
    }

    void Start()
    {
        Open();
        AdManager.ShowBannerAd(GoogleMobileAds.Api.AdPosition.Bottom);
        // The like button stays hidden until TogglePlayPause picks a car whose likes count is 0.
        LikeButton.gameObject.SetActive(false);
    }

    void FocusClicked()
    {
        focusToggled = !focusToggled;
        EffectsManager.instance.ToggleFilter(3, focusToggled);
        utiles.findChildByName(defaultEffects[0], "icon_d", false).SetActive(focusToggled);
        utiles.findChildByName(defaultEffects[0], "icon", false).SetActive(!focusToggled);
    }

    void LikeClicked()
    {
        // The button is hidden after a like and reappears only when TogglePlayPause selects a car
        // with zero likes.
        if (InitializeMultiplayerTimeTrialMode.instance != null && TargetCar != null)
        {
            InitializeMultiplayerTimeTrialMode.instance.Like(TargetCar);
            LikeButton.SetActive(false);
        }
    }

    void BlurClicked()
    {
        blurToggled = !blurToggled;
        EffectsManager.instance.ToggleFilter(8, blurToggled);
        utiles.findChildByName(defaultEffects[1], "icon_d", false).SetActive(blurToggled);
        utiles.findChildByName(defaultEffects[1], "icon", false).SetActive(!blurToggled);
    }
    public void TogglePlayPause()
    {
        if (InitializeMultiplayerTimeTrialMode.instance == null)
        {
            return;
        }
        // The list is rebuilt on every call: the next cone first, then each NetworkRigidbody in
        // FindObjectsOfType order. Players who join or leave are therefore picked up on the next
        // toggle.
        List<GameObject> buddys = new List<GameObject>();
        buddys.Add(InitializeMultiplayerTimeTrialMode.instance.nextCone);
        NetworkRigidbody[] players = FindObjectsOfType(typeof(NetworkRigidbody)) as NetworkRigidbody[];
        for (int i = 0; i < players.Length; ++i)
        {
            buddys.Add(players[i].gameObject);
        }

        // The last entry wraps back to the cone, so with cone, A and B the order is cone→A→B→cone.
        // A Target not found in the list only logs an error, and Target is left unchanged.
        if (Target == buddys[buddys.Count - 1])
        {
            //back to zero
            Target = buddys[0];
            TargetCar = Target.GetComponent<NetworkRigidbody>();
        }
        else
        {
            int index = buddys.FindIndex(x => x == Target);
            if (index != -1)
            {
                //next car in index
                Target = buddys[index + 1];
                TargetCar = Target.GetComponent<NetworkRigidbody>();
            }
            else
            {
                Debug.LogError("Can not find target in list");
            }

        }
        // HelmetLookat, when present, becomes the look-at point instead of the target's origin.
        targetHelmet = Target != null ? utiles.findChildByName<Transform>(Target.transform, "HelmetLookat", false) : null;

        if (TargetCar != null)
        {
            TargetLabel.text = TargetCar.playerId;
        }
        else
        {
            TargetLabel.text = string.Empty;
        }
        LikeButton.gameObject.SetActive(TargetCar != null && TargetCar.likes == 0);
    }
    bool focusToggled = false;
    bool blurToggled = false;

    public GameObject timeXGui;

    void ToggleLookAt()
    {
       
    }

    /// <summary>
    /// When true, Update copies the guide's pose onto the camera each frame, and FixedUpdate
    /// applies no pulling force. The guide then re-aims at the look-at point only after rotate
    /// input.
    /// </summary>
    private bool _link = false;
    public bool link
    {
        get
        {
            return _link;
        }
        set
        {
            _link = value;
        }
    }
    void ToggleLink()
    {
        link = !link;
    }

    /// <summary>
    /// Hides every camera and effect control. ShowAllControls brings back move, rotate and zoom,
    /// plus step and time controls only when offline; look-at, follow and effect controls stay
    /// hidden.
    /// </summary>
    void HideAllControls()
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
        foreach (GameObject g in defaultEffects)
        {
            g.SetActive(false);
        }
    }

    void ShowAllControls()
    {
        // Step and time-scale controls are available only while not connected to Photon.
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
    }

    public void Open()
    {
        // With no Target set, Open reads InitializeMultiplayerTimeTrialMode.instance, so that
        // instance must exist.
        if (Target == null)
        {
            Target = InitializeMultiplayerTimeTrialMode.instance.nextCone;
            TargetLabel.text = string.Empty;
        }
        lastRealtime = Time.realtimeSinceStartup;
        if (targetHelmet == null)
        {
            targetHelmet = utiles.findChildByName<Transform>(Target.transform, "HelmetLookat", false);
        }
        targetCam = RelayGUIInput.instance.mainCamera.transform.parent;
        // This asks the rig to stop its own camera control; Close sends EnableLastCamera to hand
        // control back.
        targetCam.gameObject.SendMessage("DisableCamera", SendMessageOptions.DontRequireReceiver);

        // A SelfieStickObject already under Target, left parented there by an earlier Close, is
        // reused; otherwise a new one is created at the camera pose.
        SelfieStickObject = utiles.findChildByName<Transform>(Target, "SelfieStickObject", false);
        if (SelfieStickObject == null)
        {
            SelfieStickObject = new GameObject("SelfieStickObject").transform;
            SelfieStickObject.position = targetCam.position;
            SelfieStickObject.rotation = targetCam.rotation;
        }

        // If the rig already has a Rigidbody, Open stops here with rig and sp unset. FixedUpdate
        // then returns early, and the guide placement and wall check below never run.
        if (targetCam.rigidbody != null)
        {
            Debug.LogError("targetCam already has rigidbody");
            return;
        }
        rig = targetCam.gameObject.AddComponent<Rigidbody>();
        rig.collisionDetectionMode = CollisionDetectionMode.Continuous;
        rig.useGravity = false;
        rig.mass = 1f;
        // High linear and angular drag with no gravity make the body stop soon after forces end,
        // so the camera settles on the guide rather than drifting.
        rig.drag = 10f;
        rig.angularDrag = 10f;
        rig.interpolation = RigidbodyInterpolation.Interpolate;

        sp = targetCam.gameObject.AddComponent<SphereCollider>();
        sp.radius = 1f;
        sp.material = mater;

        // The guide starts exactly on the camera, so the first step applies no positional pull.
        SelfieStickObject.position = targetCam.position;
        SelfieStickObject.rotation = targetCam.rotation;

        if (PhotonNetwork.connected)
        {
            stepButton.SetActive(false);
            timeXGui.SetActive(false);
        }

        RaycastHit hit;
        Vector3 carPos = Target.transform.position;
        Vector3 toCam = targetCam.position - carPos;
        // If a wall or the ground lies between target and camera, the camera moves to the hit
        // point, backed off by colliderRadius toward the target. For example, a camera 10 units
        // out with a hit at 6 ends up 5 units from the target.
        if (Physics.Raycast(carPos, toCam, out hit, toCam.magnitude, mask))
        {
            targetCam.position = hit.point - toCam.normalized * colliderRadius;
        }

        // The icons mirror link: icon_d shows when linked and icon when not. The link button
        // itself starts hidden.
        utiles.enableChildrenByName(linkButton.transform, link, "icon_d");
        utiles.enableChildrenByName(linkButton.transform, !link, "icon");
        linkButton.SetActive(false);
    }

    /// <summary>
    /// Destroys the added Rigidbody and collider, and sends EnableLastCamera to return camera
    /// control to the rig. It then advances the target with TogglePlayPause and parents the guide
    /// to Target, so a later Open on that target reuses it.
    /// </summary>
    public void Close()
    {
        EveryplayManager.StopRecord();
        if (EffectsManager.instance != null)
        {
            EffectsManager.instance.ResetAll();
        }
        DestroyObject(rig);
        DestroyObject(sp);
        if (targetCam)
        {
            targetCam.gameObject.SendMessage("EnableLastCamera", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            Debug.LogError("targetCam");
        }
        Debug.LogError("Fix this");
        TogglePlayPause();
        if (Target != null)
        {
            SelfieStickObject.parent = Target.transform;
        }
    }

    void Update()
    {
        // A destroyed target, which Unity treats as null, falls back to the next cone and clears
        // the car and label.
        if (Target == null)
        {
            Target = InitializeMultiplayerTimeTrialMode.instance.nextCone;
            TargetCar = null;
            TargetLabel.text = string.Empty;
        }
        // Unity doesn't run FixedUpdate while time is stopped, so Update drives it each frame.
        // getRealDeltaTime keeps the step measured in real seconds.
        if (Time.timeScale == 0)
        {
            FixedUpdate();
        }
        if (link)
        {
            targetCam.position = SelfieStickObject.position;
            targetCam.rotation = SelfieStickObject.rotation;
        }
        // Keyboard input is off by default. Each axis is a count of keys held minus keys released,
        // so holding both Right and Left gives x 0. camRight and camUp are refreshed here every
        // frame.
        if (useKeyboard)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                _moveLeft++;
            }
            if (Input.GetKeyUp(KeyCode.LeftArrow))
            {
                _moveLeft--;
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                _moveRight++;
            }
            if (Input.GetKeyUp(KeyCode.RightArrow))
            {
                _moveRight--;
            }
            camRight = targetCam.right;
            moveVector.x = _moveRight - _moveLeft;

            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                _moveUp++;
            }
            if (Input.GetKeyUp(KeyCode.UpArrow))
            {
                _moveUp--;
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                _moveDown++;
            }
            if (Input.GetKeyUp(KeyCode.DownArrow))
            {
                _moveDown--;
            }
            camUp = targetCam.up;
            moveVector.y = _moveUp - _moveDown;

            if (Input.GetKeyDown(KeyCode.W))
            {
                _rotateUp++;
            }
            if (Input.GetKeyUp(KeyCode.W))
            {
                _rotateUp--;
            }
            if (Input.GetKeyDown(KeyCode.S))
            {
                _rotateDown++;
            }
            if (Input.GetKeyUp(KeyCode.S))
            {
                _rotateDown--;
            }
            rotateVector.y = _rotateUp - _rotateDown;

            if (Input.GetKeyDown(KeyCode.D))
            {
                _rotateRight++;
            }
            if (Input.GetKeyUp(KeyCode.D))
            {
                _rotateRight--;
            }
            if (Input.GetKeyDown(KeyCode.A))
            {
                _rotateLeft++;
            }
            if (Input.GetKeyUp(KeyCode.A))
            {
                _rotateLeft--;
            }
            rotateVector.x = _rotateRight - _rotateLeft;

            if (Input.GetKeyDown(KeyCode.Z))
            {
                _zoomIn++;
            }
            if (Input.GetKeyUp(KeyCode.Z))
            {
                _zoomIn--;
            }
            if (Input.GetKeyDown(KeyCode.X))
            {
                _zoomOut++;
            }
            if (Input.GetKeyUp(KeyCode.X))
            {
                _zoomOut--;
            }
            moveVector.z = _zoomIn - _zoomOut;
        }
    }


    Vector3 camRight;
    Vector3 camUp;
    private bool useKeyboard = false;
    int _moveLeft, _moveRight, _moveUp, _moveDown, _rotateUp, _rotateDown, _zoomIn, _zoomOut, _rotateRight, _rotateLeft;

    /// <summary>
    /// Each button handler sets its axis to ±1 on press and 0 on release, whatever else is held on
    /// that axis. For example, holding left then tapping right leaves x at 0.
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
    }

    /// <summary>
    /// The camera's right axis is sampled only at press and release, so sideways motion keeps the
    /// direction the camera faced when pressed.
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
    }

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
    }
    /// <summary>
    /// Clearance kept from walls by Open and moveWithCollision. The added SphereCollider sets its
    /// own radius of 1 separately.
    /// </summary>
    float colliderRadius = 1f;
    Vector3 currentLookAt;
    float lookAtDistance = 1f;

    Vector3 oldPos;
    Quaternion olrRot;
    void FixedUpdate()
    {
        // Time is measured before the early return, so time spent without a rig isn't counted
        // later as one large step.
        deltaTime = getRealDeltaTime();

        if (targetCam == null || rig == null)
        {
            return;
        }

        updateMovement();
        Vector3 lookAt = getLookAtPos();
        Vector3 movedir = targetCam.position - lookAt;
        // Beyond 3.4 units from the look-at point, a showing link button is hidden, link is
        // switched off and the icons are reset to match.
        float dist = movedir.magnitude;
        if (dist < 3.2f)
        {
        }
        else if (dist > 3.4f && linkButton.activeSelf)
        {
            linkButton.SetActive(false);
            link = false;
            utiles.enableChildrenByName(linkButton.transform, link, "icon_d");
            utiles.enableChildrenByName(linkButton.transform, !link, "icon");
        }
    }

    Vector3 getLookAtPos()
    {
        if (targetHelmet != null)
        {
            return targetHelmet.position;
        }
        else if (Target == null)
        {
            return Vector3.zero;
        }
        else
        {
            return Target.transform.position;
        }
    }

    void updateMovement()
    {
        // Translation is 5 units per real second along camUp, camRight and the camera's forward.
        // For example, x=1 over 0.02 s moves the guide 0.1 along camRight.
        Vector3 m_move = 5 * deltaTime * (camUp * moveVector.y + camRight * moveVector.x + targetCam.forward * moveVector.z);

        // m_v opposes 10% of the current velocity and is added to each velocity change applied
        // below.
        Vector3 m_v = -0.1f * rig.velocity;
        Vector3 m_av = -1f * rig.angularVelocity;

        Vector3 m_force = 2 * m_move;

        if (m_move != Vector3.zero)
        {
            moveWithCollision(SelfieStickObject, m_move);
        }
        // Rotate input moves the guide along its own up and right axes. Because the guide then
        // turns to face the look-at point, it sweeps around the target rather than spinning in
        // place.
        m_move = 5 * deltaTime * (SelfieStickObject.up * rotateVector.y + SelfieStickObject.right * rotateVector.x);
        if (m_move != Vector3.zero)
        {
            moveWithCollision(SelfieStickObject, m_move);
            if (link)
            {
                SelfieStickObject.LookAt(getLookAtPos());
            }
        }

        // When unlinked, the guide faces the look-at point on every step.
        if (!link)
        {
            SelfieStickObject.LookAt(getLookAtPos());
        }
        // While paused, physics doesn't step, so the camera moves directly 5×dt of the way toward
        // the guide and slerps toward its rotation. With dt 0.02, each call closes 10% of the
        // position gap.
        if (Time.timeScale == 0)
        {
            moveWithCollision(targetCam, 5f * deltaTime * ((SelfieStickObject.position - targetCam.position)));
            targetCam.rotation = Quaternion.Slerp(targetCam.rotation, SelfieStickObject.rotation, 3f * deltaTime);
        }
        else
        {
            if (!link)
            {
                Vector3 m_torque = Vector2.zero;
                Vector3 lookAt = getLookAtPos();

                // The cross products of the forward and right axes give turn axes scaled by the
                // sine of the misalignment, so angular velocity fades to zero as the camera lines
                // up with the guide.
                Vector3 n = 10f * Vector3.Cross(targetCam.forward, SelfieStickObject.forward);
                Vector3 b = 10f * Vector3.Cross(targetCam.right, SelfieStickObject.right);

                rig.angularVelocity = n + b;
                // The velocity change is 3× the gap plus damping, so a 2-unit gap adds 6 units/s
                // toward the guide before m_v.
                m_force = 3f * (SelfieStickObject.position - targetCam.position);

                rig.AddForce(m_force + m_v, ForceMode.VelocityChange);
            }
        }

        // While time runs, the orbit point moves by rotate input along the camera's axes. It is
        // projected back to autoRotateDistance from Target, and the body is pushed toward it at
        // twice the gap plus damping. Target must be non-null here.
        if (autoRotateCamera && Time.timeScale > 0)
        {
            Vector3 car = Target.transform.position;
            Vector3 move = (targetCam.up * rotateVector.y + targetCam.right * rotateVector.x) * deltaTime * 5;
            autoRotateCameraPos = autoRotateCameraPos + move;

            autoRotateCameraPos = car + (autoRotateCameraPos - car).normalized * autoRotateDistance;
            m_force = 2f * (autoRotateCameraPos - targetCam.position);
            rig.AddForce(m_force + m_v, ForceMode.VelocityChange);
        }
    }

    /// <summary>
    /// Casts along the move with colliderRadius of extra reach. On a hit, the part of the move into
    /// the surface is removed and the cast is retried once, so motion slides along walls; if the
    /// slide is also blocked, the object stays put. For example, moving (1,0,-1) into a wall with
    /// normal (0,0,1) slides by (1,0,0).
    /// </summary>
    void moveWithCollision(Transform obj, Vector3 move)
    {
        RaycastHit m_hit;
        if (!Physics.Raycast(obj.position, move, out m_hit, move.magnitude + colliderRadius, mask))
        {
            obj.position = obj.position + move;
        }
        else
        {
            Vector3 n = Vector3.Dot(m_hit.normal, move) * m_hit.normal;
            move = move - n;
            if (!Physics.Raycast(obj.position, move, out m_hit, move.magnitude + colliderRadius, mask))
            {
                obj.position = obj.position + move;
            }
        }
    }

    /// <summary>
    /// Wraps a into [min, max] by steps of 360. If a still lies outside, it returns max when a is
    /// less than 180 past the range's midpoint, and min otherwise. For the range -30..30, 100 gives
    /// 30 and 200 gives -30.
    /// </summary>
    private float ClampAngle(float a, float min, float max)
    {
        // Unwraps a range crossing 0/360, so min 350 and max 10 become 350..370.
        while (max < min)
        {
            max += 360f;
        }
        while (a > max)
        {
            a -= 360f;
        }
        while (a < min)
        {
            a += 360f;
        }
        if (a > max)
        {
            if (a - (max + min) * 0.5f < 180)
            {
                return max;
            }
            else
            {
                return min;
            }
        }
        return a;
    }
}
