/*
 * Watches for a connected joystick once a second and, while one is connected, turns its buttons
 * and axes into RelayGUIInput calls and public pressed flags each frame. Awake gets the
 * RelayGUIInput from the same GameObject and removes any Moga_Input component. Start launches the
 * polling coroutine, which sets connected and mogaFound on a change and then calls
 * rInput.UpdateControlSettings. Update reads input only while both flags are true, through
 * GetInputForAndroid. GetInputForPC maps the same actions from PC axes and key bindings looked up
 * through XInput.
 */
using UnityEngine;
using System.Collections;

public class RelayMoga : MonoBehaviour
{
    private KeyCode aButtonKeyCode;
    private KeyCode bButtonKeyCode;
    private KeyCode xButtonKeyCode;
    private KeyCode yButtonKeyCode;
    private KeyCode L1ButtonKeyCode;
    private KeyCode L2ButtonKeyCode;
    private KeyCode R1ButtonKeyCode;
    private KeyCode R2ButtonKeyCode;
    private KeyCode DPadUpButtonKeyCode;
    private KeyCode DPadDownButtonKeyCode;
    private KeyCode DPadLeftButtonKeyCode;
    private KeyCode DPadRightButtonKeyCode;
    private KeyCode SelectButtonKeyCode;
    private KeyCode StartButtonKeyCode;
    private string HorizontalAxis;
    private string VerticalAxis;
    private string LookHorizontalAxis;
    private string LookVerticalAxis;
    private string L2Axis;
    private string R2Axis;
    private GameObject mogaManagerObject;
    private Moga_ControllerManager mogaManagerScript;
    private Moga_Input mogaInputScript;
    /// <summary>
    /// Written by CheckForController; Update reads no input while this is false.
    /// </summary>
    public bool connected = false;
    /// <summary>
    /// The most recent joystick name list from the poll.
    /// </summary>
    public string[] controllers;
    public bool mogaFound;
    private RelayGUIInput rInput;

    /// <summary>
    /// Each pressed flag holds the state seen last frame. An action fires only on the frame the
    /// state changes from false to true, so holding a control triggers it once.
    /// </summary>
    public bool pressedDrift = false;
    public bool pressedA = false;
    public bool pressedB = false;
    public bool pressedX = false;
    public bool pressedY = false;
    public bool pressedUpArrow = false;
    public bool pressedDownArrow = false;
    public bool pressedRightArrow = false;
    public bool pressedLeftArrow = false;
    public bool pressedUp = false;
    public bool pressedDown = false;
    public bool pressedLeft = false;
    public bool pressedRight = false;
    public bool pressedL1 = false;
    public bool pressedR1 = false;
    public bool pressedL2 = false;
    public bool pressedR2 = false;
    public bool pressedPause = false;
    /// <summary>
    /// Raw axis values copied every frame; rightStickX takes the negated Stick2 Y axis.
    /// </summary>
    public float leftStickX = 0.0f;
    public float rightStickX = 0.0f;
    /// <summary>
    /// When true, the R1 button never sends the camera Next message.
    /// </summary>
    public bool isPro = false;
    private static RelayMoga _instance;
    private WheelCtrl wheelCtrl;
    public float testL2 = 0.0f;
    public float testR2 = 0.0f;

    /// <summary>
    /// Lazily looks up the first RelayMoga in the scene and caches it; FindObjectOfType gives null
    /// when there is none.
    /// </summary>
    public static RelayMoga instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<RelayMoga>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (rInput == null)
        {
            rInput = GetComponent<RelayGUIInput>();
        }
		// Runs in Awake so the Moga_Input component is removed before this object's Start and
		// Update.
		RemoveMogaAndroid();
    }

    void Start()
    {
        StartCoroutine(CheckForController());

        if (wheelCtrl == null)
        {
            wheelCtrl = WheelCtrl.instance();
        }
    }

    /// <summary>
    /// Checks once per second, without end. Any non-empty joystick name counts as a connection.
    /// Settings are updated only when the state changes, not on every poll.
    /// </summary>
    IEnumerator CheckForController()
    {
        while (true)
        {
            controllers = Input.GetJoystickNames();
            bool anyController = HasNamedController(controllers);
            // Reacts only to a change: with names {"", ""} while connected is true, the else
            // branch clears both flags; a second poll with the same list does nothing.
            if (anyController && !connected)
            {
                Debug.Log("Moga Connected");
                // Called on every disconnected-to-connected change, not just the first one.
                GameData.MogaInitialized();
                connected = true;
                mogaFound = true;
                // The flags are set first, so UpdateControlSettings sees the new connection state.
                rInput.UpdateControlSettings();
            }
            else if (!anyController && connected)
            {
                Debug.Log("Moga Disconnected");
                connected = false;
                mogaFound = false;
                rInput.UpdateControlSettings();
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// An empty array gives false, the same as a list of blank names.
    /// </summary>
    private static bool HasNamedController(string[] names)
    {
        foreach (string name in names)
        {
            if (!string.IsNullOrEmpty(name)) return true;
        }
        return false;
    }

    void RemoveMogaAndroid()
    {
        mogaInputScript = GetComponent<Moga_Input>();
        if (mogaInputScript != null)
        {
            // Only this GameObject is searched; without a Moga_Input nothing happens.
            DestroyObject(mogaInputScript);
        }
    }

    void Update()
    {
        // Looked up again each frame until one is found, because Awake may not have found it.
        if (rInput == null)
        {
            rInput = GetComponent<RelayGUIInput>();
        }

        if (!connected || !mogaFound) return;
        GetInputForAndroid();
    }

    /// <summary>
    /// Example for A held three frames: frame one sees false versus true and calls ToggleSlowMo,
    /// frames two and three match and do nothing, and the release frame sets the flag back without
    /// calling.
    /// </summary>
    void GetInputForAndroid()
    {
        if (pressedA != Input.GetKey(KeyCode.JoystickButton0))
        {
            // rInput is tested with Unity's object truth check, which is false for a missing or
            // destroyed component.
            if (rInput && !pressedA) rInput.ToggleSlowMo();
            pressedA = Input.GetKey(KeyCode.JoystickButton0);
        }

        if (pressedB != Input.GetKey(KeyCode.JoystickButton1))
        {
            if (rInput && !pressedB) rInput.NosOn();
            pressedB = Input.GetKey(KeyCode.JoystickButton1);
        }

        if (pressedX != Input.GetKey(KeyCode.JoystickButton2))
        {
            if (rInput && !pressedX) rInput.EffectOn();
            pressedX = Input.GetKey(KeyCode.JoystickButton2);
        }

        if (pressedY != Input.GetKey(KeyCode.JoystickButton3))
        {
            if (rInput && !pressedY) rInput.SmokeOn();
            pressedY = Input.GetKey(KeyCode.JoystickButton3);
        }

        // The D-pad is read as an axis with a 0.5 threshold: a value of -0.7 counts as left and
        // calls ToggleLights once, while right is tracked without any action.
        if (pressedLeft != Input.GetAxis("Android_Plus_X") < -0.5f)
        {
            if (rInput != null && !pressedLeft) rInput.ToggleLights();
            pressedLeft = Input.GetAxis("Android_Plus_X") < -0.5f;
        }
        if (pressedRight != Input.GetAxis("Android_Plus_X") > 0.5f)
        {
            pressedRight = Input.GetAxis("Android_Plus_X") > 0.5f;
        }
        // Negative Y counts as up and calls ToggleFlag; down is only tracked.
        if (pressedUp != Input.GetAxis("Android_Plus_Y") < -0.5f)
        {
            if (rInput != null && !pressedUp) rInput.ToggleFlag();
            pressedUp = Input.GetAxis("Android_Plus_Y") < -0.5f;
        }
        if (pressedDown != Input.GetAxis("Android_Plus_Y") > 0.5f)
        {
            pressedDown = Input.GetAxis("Android_Plus_Y") > 0.5f;
        }
        // L1, L2, R2 and pause are plain level states read every frame with no action attached.
        pressedL1 = Input.GetKey(KeyCode.LeftShift);
        if (pressedR1 != Input.GetKey(KeyCode.RightShift))
        {
            // Sends "Next" to the main camera's grandparent, the rig holding CameraControl. Nothing
            // is sent when isPro is set. DontRequireReceiver keeps a missing handler from raising
            // an error.
            if (rInput != null && rInput.mainCamera != null && !isPro && !pressedR1)
                rInput.mainCamera.transform.parent.parent.gameObject.SendMessage("Next", SendMessageOptions.DontRequireReceiver);
            pressedR1 = Input.GetKey(KeyCode.RightShift);
        }
        pressedR2 = Input.GetAxis("Android_R2") > 0.5f;

        pressedL2 = Input.GetAxis("Android_L2") > 0.5f;

        pressedPause = Input.GetKey(KeyCode.Return);

        leftStickX = Input.GetAxis("Horizontal");
        // Negated Stick2 Y axis, the same as in GetInputForPC.
        rightStickX = -Input.GetAxis("Android_Stick2_Y");
    }

    /// <summary>
    /// Uses the same compare-and-fire pattern, but each control also checks the key bound by
    /// XInput.instance.GetKeyFor. The else-if chains mean a joystick change is handled first and
    /// the key check waits for a later frame.
    /// </summary>
    void GetInputForPC()
    {
        // GetKeyDown is true for one frame only, so the flag goes true on the press frame, firing
        // DriftOn, and back to false on the next frame without firing.
        if (pressedDrift != Input.GetKeyDown(XInput.instance.GetKeyFor("Drift")))
        {
            if (rInput && !pressedDrift) rInput.DriftOn();
            pressedDrift = Input.GetKeyDown(XInput.instance.GetKeyFor("Drift"));
        }
        else if (pressedDrift != Input.GetKeyUp(XInput.instance.GetKeyFor("Drift")))
        {
            // On the release frame GetKeyUp differs from the cleared flag, so DriftOff fires once
            // and the flag is true until the first branch clears it on the next frame.
            if (rInput && !pressedDrift) rInput.DriftOff();
            pressedDrift = Input.GetKeyUp(XInput.instance.GetKeyFor("Drift"));
        }

        if (pressedA != Input.GetKey(KeyCode.JoystickButton0))
        {
            if (rInput && !pressedA) rInput.ToggleSlowMo();
            pressedA = Input.GetKey(KeyCode.JoystickButton0);
        }
        else if (pressedA != Input.GetKeyUp(XInput.instance.GetKeyFor("SlowMo")))
        {
            // The SlowMo key toggles on release, not on press, since GetKeyUp is true only on the
            // frame the key goes up.
            if (rInput && !pressedA) rInput.ToggleSlowMo();
            pressedA = Input.GetKeyUp(XInput.instance.GetKeyFor("SlowMo"));
        }

        if (pressedB != Input.GetKey(KeyCode.JoystickButton1))
        {
            if (rInput && !pressedB) rInput.NosOn();
            pressedB = Input.GetKey(KeyCode.JoystickButton1);
        }
        else if (pressedB != Input.GetKeyDown(XInput.instance.GetKeyFor("Nos")))
        {
            // Each key press calls NosOn once, and the matching release calls NosRelease through
            // the next branch, each one frame long.
            if (rInput && !pressedB) rInput.NosOn();
            pressedB = Input.GetKeyDown(XInput.instance.GetKeyFor("Nos"));
        }
        else if (pressedB != Input.GetKeyUp(XInput.instance.GetKeyFor("Nos")))
        {
            if (rInput && !pressedB) rInput.NosRelease();
            pressedB = Input.GetKeyUp(XInput.instance.GetKeyFor("Nos"));
        }

        if (pressedX != Input.GetKey(KeyCode.JoystickButton2))
        {
            // Button X and the Effects key both call _Jump with the vectors (0,1,0) and (1,0,0).
            if (rInput && !pressedX) rInput._Jump(new Vector3(0, 1, 0), new Vector3(1, 0, 0));
            pressedX = Input.GetKey(KeyCode.JoystickButton2);
        }
        else if (pressedX != Input.GetKeyUp(XInput.instance.GetKeyFor("Effects")))
        {
            if (rInput && !pressedX)
                rInput._Jump(new Vector3(0, 1, 0), new Vector3(1, 0, 0));
            pressedX = Input.GetKeyUp(XInput.instance.GetKeyFor("Effects"));
        }

        if (pressedY != Input.GetKey(KeyCode.JoystickButton3))
        {
            if (rInput && !pressedY) rInput.SmokeOn();
            pressedY = Input.GetKey(KeyCode.JoystickButton3);
        }
        else if (pressedY != Input.GetKeyUp(XInput.instance.GetKeyFor("Smoke")))
        {
            if (rInput && !pressedY) rInput.SmokeOn();
            pressedY = Input.GetKeyUp(XInput.instance.GetKeyFor("Smoke"));
        }

        if (pressedLeft != Input.GetAxis("PC_Plus_X") < -0.5f)
        {
            if (rInput != null && !pressedLeft) rInput.ToggleLights();
            pressedLeft = Input.GetAxis("PC_Plus_X") < -0.5f;
        }
        if (pressedRight != Input.GetAxis("PC_Plus_X") > 0.5f)
        {
            pressedRight = Input.GetAxis("PC_Plus_X") > 0.5f;
        }
        if (pressedUp != Input.GetAxis("PC_Plus_Y") < -0.5f)
        {
            if (rInput != null && !pressedUp) rInput.ToggleFlag();
            pressedUp = Input.GetAxis("PC_Plus_Y") < -0.5f;
        }
        if (pressedDown != Input.GetAxis("PC_Plus_Y") > 0.5f)
        {
            pressedDown = Input.GetAxis("PC_Plus_Y") > 0.5f;
        }
        if (pressedL1 != Input.GetButton("PC_L1"))
        {
            pressedL1 = Input.GetButton("PC_L1");
        }
        if (pressedR1 != Input.GetButton("PC_R1"))
        {
            if (rInput != null && rInput.mainCamera != null && !isPro && !pressedR1)
                rInput.mainCamera.transform.parent.parent.gameObject.SendMessage("Next", SendMessageOptions.DontRequireReceiver);
            pressedR1 = Input.GetButton("PC_R1");
        }
        // Each arrow key calls _Jump once on release, with its own pair of vectors.
        if (pressedUpArrow != Input.GetKeyUp(KeyCode.UpArrow))
        {
            if (rInput && !pressedUpArrow)
                rInput._Jump(new Vector3(0, 1, 0), new Vector3(1, 0, 0));
            pressedUpArrow = Input.GetKeyUp(KeyCode.UpArrow);
        }
        if (pressedDownArrow != Input.GetKeyUp(KeyCode.DownArrow))
        {
            if (rInput && !pressedDownArrow)
                rInput._Jump(new Vector3(0, -1, 0), new Vector3(1, 0, 0));
            pressedDownArrow = Input.GetKeyUp(KeyCode.DownArrow);
        }
        if (pressedLeftArrow != Input.GetKeyUp(KeyCode.LeftArrow))
        {
            if (rInput && !pressedLeftArrow)
                rInput._Jump(new Vector3(-1, 0, 0), new Vector3(1, -1, 0));
            pressedLeftArrow = Input.GetKeyUp(KeyCode.LeftArrow);
        }
        if (pressedRightArrow != Input.GetKeyUp(KeyCode.RightArrow))
        {
            if (rInput && !pressedRightArrow)
                rInput._Jump(new Vector3(1, 0, 0), new Vector3(1, 1, 0));
            pressedRightArrow = Input.GetKeyUp(KeyCode.RightArrow);
        }
        // Pause follows JoystickButton6 here, where the Android path uses the Return key.
        if (pressedPause != Input.GetKey(KeyCode.JoystickButton6))
        {
            pressedPause = Input.GetKey(KeyCode.JoystickButton6);
        }
        rightStickX = -Input.GetAxis("PC_Stick2_Y");
    }
}
