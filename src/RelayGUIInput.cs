/*
 * Turns player input from the keyboard, on-screen buttons and sliders, touch sticks, device tilt,
 * a Moga pad or a Thrustmaster wheel into inputs for the selected car's CarControl. It also runs
 * the meters for nitrous, smoke, effects, the drone camera and slow motion. Start restores stored
 * charge counts and the drone battery. Setting CarObject runs callStart, which records widget
 * positions and loads control settings; that ends in SetControlType and switchControl, which show
 * only the widgets of the chosen scheme. Each Update ticks the meters, reads the active scheme
 * into the shared steer, forward, reverse, handbrake and brake fields, and updateCarControl maps
 * them onto the car by gear; the button handlers write the same fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reached through the static instance property. Start also publishes it as
/// GameData.Current.rInput, and OnDestroy sets that back to null.
/// </summary>
public class RelayGUIInput : MonoBehaviour
{
    public bool onDunes;
    public bool onRace;
	public ControlType currentControl;
	public enum ControlType	//used to identify the type of input
	{
		Keyboard,
		Joystick,
		Accelerometer,
		Joypad,
		Steering,
        MotionsStick,
        Moga,
        /// <summary>
        /// No stored control name maps to Thrustmaster; only InitWheel selects it, when a connected
        /// wheel is found.
        /// </summary>
        Thrustmaster,
	}

	public enum BaseOrientation	//used to identify the device's default orientation
	{
		Portrait,
		LandscapeLeft,
		LandscapeRight,
	}

	private static float GEARSPEEDMIN = 0.2f;

	private bool _enableControls = false;
	/// <summary>
	/// When controls go from off to on, the throttle is first released through doAccelerate(false).
	/// A forward value left over from before the lock therefore does not move the car the moment
	/// input resumes.
	/// </summary>
	public bool enableControls
	{
		get { return _enableControls; }
		set 
		{
			if(!_enableControls && value)
			{
				doAccelerate(false);
			}
			
			_enableControls = value;
		}
	}
	
	/// <summary>
	/// Last filtered reading from the accelerometer or the on-screen stick. getJoystickInput
	/// compares its y with accToRevFactor, and rotateCamera reads its y.
	/// </summary>
	public Vector3 filteredVector;
	/// <summary>
	/// accToRevFactor is the stick y that separates forward from reverse. accToTurnFactor and
	/// revToTurnFactor scale the stick x into steering while going forward or backward.
	/// </summary>
	public float accToRevFactor;
	public float accToTurnFactor;
	public float revToTurnFactor;
	
	public UIImageButton accelerateButton;
	public UIImageButton reverseButton;	
	public UIImageButton leftButton;
	public UIImageButton rightButton;
    public ProgressButton driftButtonLeft;
    public ProgressButton driftButtonRight;    
	public UIImageButton handbrakeButton;
    public UIImageButton tilthandbrakeButton;    
	public UIImageButton boostButton;
	public UISlider accelerateSlider;
	public UIJoystick nguiStick;
	public UISteering nguiSteering;
	public UISlider steeringSlider;

    // fix to restore original positions after dynamic anchors created for multiple resolutions
    private Vector3 CACHEaccelerateButton;
    private Vector3 CACHEreverseButton;
    private Vector3 CACHEleftButton;
    private Vector3 CACHErightButton;
    private Vector3 CACHEhandbrakeButton;
    /// <summary>
    /// callStart fills these from each widget's local position, plus the handbrake button's local
    /// scale, every time a car is assigned.
    /// </summary>
    private Vector3 CACHEhandbrakeButtonScale;
    private Vector3 CACHEboostButton;
    private Vector3 CACHEaccelerateSlider;
    private Vector3 CACHEnguiStick;
    private Vector3 CACHEnguiSteering;
    private Vector3 CACHEsteeringSlider;

	private float cacheAccelerometerSensitivity;
	private float cacheSteeringSensitivity;
	private float accelerometerSensitivity;
	private float steeringSensitivity;
	private float keyboardHorizontalSensitivity;
	private float keyboardVerticalSensitivity;
	private float joypadSensitivity;
	private bool controlFlip;
	/// <summary>
	/// autoAccelerate holds the stored setting. m_autoAccelerate is the live copy that Update
	/// passes to doAccelerate. Brake, reverse or handbrake input clears it, and releasing them
	/// restores it from autoAccelerate.
	/// </summary>
	private bool autoAccelerate;
    private bool m_autoAccelerate;

	//input values
	private float steerValue;
	private float forwardValue;
	private float reverseValue;
	private float handbrakeValue;
    private float brakeValue;
	private bool flagOutValue;
	private float nosValue;
	
	/// <summary>
	/// Set while an on-screen or motion-stick control holds that input. The keyboard and
	/// accelerometer readers skip steering, throttle or handbrake while the matching flag is set,
	/// so a held button wins over polled input.
	/// </summary>
	private bool someLeftBool;
	private bool someRightBool;
	private bool someForwardBool;
	private bool someReverseBool;
	private bool someHandbrakeBool;
	/// <summary>
	/// processNos drains the tank only while this is set. NosOn and doBoost set it, and NosOff
	/// clears it.
	/// </summary>
	internal bool someBoostBool;

	private float lastOnGroundTime;
	private bool shouldStartGrounfTimer;

	private CarMain carMain;
	private CarControl currentCarControl;
	public CarSettings currentCarSettings;
	private GameObject currentCarObject;
    public GameObject mainCamera;
	private GameSession session;
    /// <summary>
    /// Reused every frame; getThrustmasterInput fills it by reference from wheelCtrl.
    /// </summary>
    public WheelCtrl.InputValue _input = new WheelCtrl.InputValue();

    public float gyroSmoothness = 1f;
    /// <summary>
    /// Scales the gyro's unbiased rotation rate into degrees per second of car rotation, per axis,
    /// while the car is airborne. Rates within ±0.25 on an axis are ignored.
    /// </summary>
    public float acceleroSpeedX = 100f;
    public float acceleroSpeedY = 100f;
    public float acceleroSpeedZ = 100f;

    /// <summary>
    /// Keyboard throttle ramp from 0 to 1. It grows by deltaTime × throttleSpeed while Forward or
    /// Reverse is held, so at throttleSpeed 1 full throttle comes after one second. It drops to 0
    /// when both keys are up.
    /// </summary>
    public float throttleTime;
    public float throttleSpeed = 1f;
    public float steeringSpeedFactor = 10f;
    
	/// <summary>
	/// Assigning a car looks up its CarControl and CarSettings and then runs callStart. callStart
	/// replaces both with the car that CarMain reports as selected.
	/// </summary>
	public GameObject CarObject
	{
		get 
		{ 
			return currentCarObject;
		}
		
		set
		{
			currentCarObject = value; 
			currentCarControl = currentCarObject.GetComponent<CarControl>();
			currentCarSettings = currentCarObject.GetComponent<CarSettings>();
            callStart();
		}
	}
	
	motionsStick[] mStick;
    private static RelayGUIInput _instance = null;
    
    /// <summary>
    /// Found once with FindObjectOfType the first time it is read. Start then overwrites it with
    /// this component.
    /// </summary>
    public static RelayGUIInput instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (RelayGUIInput)GameObject.FindObjectOfType(typeof(RelayGUIInput));
            }
            
            return _instance;
        }
    }

    /// <summary>
    /// Slow-motion charge in seconds, starting at 5. processSlowMo drains it in real time during
    /// slow motion and refills it up to carMain.regenerationTime.
    /// </summary>
    private float readyTime = 5f;
    /// <summary>
    /// Drone battery as a value out of droneMax (100). Start loads it from DroneBatteryLeft and
    /// clamps it to 0..100.
    /// </summary>
    private float readyTimeDrone = 100f;
    private float droneMax = 100f;
    public float droneFillSpeed = 1f;
    public float droneDepleteSpeed = 1f;

    public GameObject pauseMenu;

    /// <summary>
    /// Does nothing until the session reports the car ready. Switches nitrous off, then either
    /// destroys an open Director immediately or asks GuiManager to build one and opens it if an
    /// instance appeared.
    /// </summary>
    public void ToggleDirectorMode()
    {
        if (!session.carIsReady)
        {
            return;
        }
        NosOff();

        if (pauseMenu == null)
        {
            pauseMenu = GameObject.Find("Anchor - Pause Menu");
        }
        
		if (Director.instance != null)
		{
            UnityEngine.Object.DestroyImmediate(Director.instance.gameObject);
		}
		else
		{
            GuiManager.SetGui("Director", string.Empty);
			if (Director.instance != null)
			{
				Director.instance.Open();
			}
		}
    }
    
    /// <summary>
    /// Flipped only by ToggleDroneMode; processDrone drains the battery while it is true and
    /// recharges it otherwise.
    /// </summary>
    private bool isDroneEnabled = false;
    private HoverCem hoverCem;
    public GameObject droneButton;
    
    public WheelCtrl wheelCtrl;
    
    public progressBarGUI ppGuiDrone;
    public RelayMoga rMoga;
	
	/// <summary>
	/// Time the battery last gained a point; processDrone adds one point once at least 3 seconds
	/// have passed. It is stored under DroneLastHealTime as an OLE Automation date string. Until
	/// the drone is first switched off it keeps its default value, so the first recharge check
	/// passes at once.
	/// </summary>
	private System.DateTime lastDroneHealTime;
   
    public ProgressButton slowmoButton;
    
    public progressBarGUI ppGui;
    
    /// <summary>
    /// Finds the HoverCem once and does nothing if there is none. Turning on hides the main camera,
    /// starts the drone from the camera's parent aimed at the car, and retargets every
    /// LookAtTheTargetVisible to the drone. Turning off restores the camera and those targets. It
    /// also saves the battery level and the time, and Start reads the battery level back.
    /// </summary>
    public void ToggleDroneMode()
    {
        if (hoverCem == null)
        {
            hoverCem = (HoverCem)GameObject.FindObjectOfType(typeof(HoverCem));
        }

        if (hoverCem)
        {
            // start
            isDroneEnabled = !isDroneEnabled;

            if (isDroneEnabled)
            {
                // Shows the remaining battery as a whole number on the button's label, when the
                // label exists.
                UILabelDynamic l = utiles.findChildByName<UILabelDynamic>(droneButton, "Label", false);

                if (l)
                {
                    l.TextKey = mathUtiles.ToInt(readyTimeDrone).ToString();
                }

                if (mainCamera)
                {
                    mainCamera.SetActive(false);
                }

                hoverCem.targetCar = CarObject.transform;
                hoverCem.startPosition = mainCamera.transform.parent;
                hoverCem.EnableDrone();
                LookAtTheTargetVisible[] objs = (LookAtTheTargetVisible[])FindObjectsOfType(typeof(LookAtTheTargetVisible));

                foreach (LookAtTheTargetVisible o in objs)
                {
                    o.target = hoverCem.transform;
                }

				// Children named icon stay hidden while the drone flies; switching it off shows
				// them again.
				utiles.enableChildrenByName(droneButton.transform, false, "icon");
            }
            else // stop
            {
                hoverCem.DisableDrone();

                if (mainCamera)
                {
                    mainCamera.SetActive(true);
                }

                LookAtTheTargetVisible[] objs = (LookAtTheTargetVisible[])FindObjectsOfType(typeof(LookAtTheTargetVisible));

                foreach (LookAtTheTargetVisible o in objs)
                {
                    o.target = mainCamera.transform;
                }
				// Restarting the recharge clock here means processDrone waits a full 3 seconds
				// before the first point comes back.
				lastDroneHealTime = System.DateTime.UtcNow;
                PlayerPrefsWrapper.SetFloat("DroneBatteryLeft", readyTimeDrone);
                PlayerPrefsWrapper.SetString("DroneLastHealTime", lastDroneHealTime.ToOADate().ToString());
				utiles.enableChildrenByName(droneButton.transform, true, "icon");
            }
        }
    }

    /// <summary>
    /// Rebinds to the car that CarMain, on this same GameObject, reports as selected. It collects
    /// every motionsStick component here and records each widget's local position before anything
    /// moves them. Then it reloads the control settings. Every widget field must be assigned,
    /// because each transform is read directly.
    /// </summary>
    public void callStart(){
		lastOnGroundTime = Time.time;
		carMain = (CarMain)GetComponent("CarMain");
		currentCarControl = carMain.getSelectedCar();
		currentCarObject = currentCarControl.gameObject;
		currentCarSettings = currentCarObject.GetComponent<CarSettings>();
		
		mStick = this.gameObject.GetComponents<motionsStick>();

        CACHEaccelerateButton = accelerateButton.transform.localPosition;
        CACHEreverseButton = reverseButton.transform.localPosition;
        CACHEleftButton = leftButton.transform.localPosition;
        CACHErightButton = rightButton.transform.localPosition;
        CACHEhandbrakeButton = handbrakeButton.transform.localPosition;
        CACHEhandbrakeButtonScale = handbrakeButton.transform.localScale;
        CACHEboostButton = boostButton.transform.localPosition;
        CACHEaccelerateSlider = accelerateSlider.transform.localPosition;
        CACHEnguiStick = nguiStick.transform.localPosition;
        CACHEnguiSteering = nguiSteering.transform.localPosition;
        CACHEsteeringSlider = steeringSlider.transform.localPosition;
        
        if (rMoga == null)
        {
            rMoga = GetComponent<RelayMoga>();
        }

        UpdateControlSettings();
	}
	
	/// <summary>
	/// ControlFlip and AutoAccelerate are stored as strings, and only the exact text true counts as
	/// on. Sensitivities default to 1 for the accelerometer and 0.5 for steering and joypad. At the
	/// end, SetControlType applies the stored scheme; InitWheel may then change currentControl to
	/// Thrustmaster without calling switchControl again.
	/// </summary>
	public void UpdateControlSettings()
	{
		// Control Type
		Debug.Log("update controls....");
		
		// Control Flip
		String cfString = PlayerPrefsWrapper.GetString("ControlFlip", "false");
		if (cfString == "true")
		{
			controlFlip = true;
		} else {
			controlFlip = false;
		}
		
		// Auto Accelerate
		String aaString = PlayerPrefsWrapper.GetString("AutoAccelerate", "false");
		if (aaString == "true")
		{
			autoAccelerate = true;
		} else {
			autoAccelerate = false;
		}
        // Resetting the live flag means a brake or reverse held before the reload no longer
        // suppresses auto-acceleration.
        m_autoAccelerate = autoAccelerate;
		
		// Sensitivity
		accelerometerSensitivity = PlayerPrefsWrapper.GetFloat("AccelerometerSensitivity", 1f);
		steeringSensitivity = PlayerPrefsWrapper.GetFloat("SteeringSensitivity", 0.5f);
		joypadSensitivity = PlayerPrefsWrapper.GetFloat("JoypadSensitivity", 0.5f);
		// Keyboard smoothing in both axes follows the steering sensitivity.
		keyboardVerticalSensitivity = keyboardHorizontalSensitivity = steeringSensitivity;

        string ct = GetControllerType();
        SetControlType(ct);
        InitWheel();
	}

    /// <summary>
    /// Returns the stored ControlType name. With nothing stored it falls back to Joypad on iPhone
    /// and Android players and Keyboard everywhere else; it does not store that fallback itself.
    /// </summary>
    public static string GetControllerType()
    {
        string ret = PlayerPrefsWrapper.GetString("ControlType", string.Empty);

        if (ret == string.Empty)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
                ret = "Joypad";
            }
            else
            {
                ret = "Keyboard";
            }
        }
        return ret;
    }

	public void flipControls(bool flag){
        Debug.Log("Fix flipControls");
	}

    public UILabel supplyLabel;
    public UILabel portalLabel;
    public progressBarGUI supplyProgress;
    public progressBarGUI portalProgress;
    /// <summary>
    /// 8 × 3600 = 28800 seconds, which is eight hours.
    /// </summary>
    public static int supplyRefillTime = 8 * 3600;
    public static int portalRefillTime = 8 * 3600;

    /// <summary>
    /// ToggleSupply sets this from NetworkLobby.ServerTime and stores it as text under
    /// supply_last_use.
    /// </summary>
    public long lastSupplyUseTime;
    public long lastPortalUseTime;

    public GameObject supplyButton;
    public GameObject portalButton;

	public GameObject axleButton;
    public GameObject sirenButton;

    public ProgressButton nosButton; 
	public progressBarGUI ppGuiNos;
    private float lastTimeNos = 0f;
    internal float elapsedTimeNos = 0f;
    	
    public GameObject add10NosEffect;

	/// <summary>
	/// Enables the gyro only when the Vibration setting is exactly true. Registers the
	/// finger-gesture handlers, which OnDestroy removes, and caches the session, this instance and
	/// the MainCamera object. Then it works out the remaining nitrous, smoke and effect charges as
	/// bought minus stored consumed, and sets each button to match. Finally it prepares the smoke
	/// colour bar and restores the drone battery.
	/// </summary>
	private void Start()
	{
		// Stop gyro if vibration is disabled
        string vibrate = PlayerPrefsWrapper.GetString("Vibration", "true");
        Input.gyro.enabled = vibrate == "true" ? true : false;

        RegisterInput();

        session = GameSession.Instance;
		_instance = this;
        mainCamera = GameObject.Find("MainCamera");
        if (mainCamera == null)
        {
            Debug.Log("MainCamera not found.");
        }

		int consumedNosSaved = PlayerPrefsWrapper.GetInt("ConsumedNos");
		// Example: NOS 10 and ConsumedNos 3 give availableNos 7. Because consumedNos starts at 0,
		// the label shows 7.
		availableNos = PlayerPrefsWrapper.GetInt("NOS") - consumedNosSaved;
		if(availableNos <= 0)
		{
			// zero nos left... disable button
			readyTimeNos = 0f;
			nosButton.MakeDisabled();
			nosButton.SetLabel(0);
		}
		else
		{
			nosButton.MakeEnabled();
			nosButton.SetLabel(availableNos);
		}
		
		int consumedSmokeSaved = PlayerPrefsWrapper.GetInt("ConsumedSmoke");
		availableSmoke = PlayerPrefsWrapper.GetInt("SMOKE") - consumedSmokeSaved;
		if(availableSmoke <= 0)
		{
			// zero smoke left... disable button
			smokeButton.MakeDisabled();
			smokeButton.SetLabel(0);
		}
		else
		{
			smokeButton.MakeEnabled();
			smokeButton.SetLabel(availableSmoke);
		}

		int consumedEffectSaved = PlayerPrefsWrapper.GetInt("ConsumedEffect");
		availableEffect = PlayerPrefsWrapper.GetInt("EFFECT") - consumedEffectSaved;
		if(availableEffect <= 0)
		{
			// zero effects left... disable button
			effectsButton.MakeDisabled();
			effectsButton.SetLabel(0);
			effectChildEnabled = false;
		}
		else
		{
			effectsButton.MakeEnabled();
			effectsButton.SetLabel(availableEffect);
		}

		// In a football match the smoke and effect buttons are hidden, though their meters still
		// tick in Update.
		if (FootballGameController.Instance != null)
		{
			smokeButton.gameObject.SetActive(false);
			effectsButton.gameObject.SetActive(false);
		}
		
		// The bar's first existing colour supplies the alpha; with no colours it stays fully
		// opaque at 1.
		float a = 1f;
		if(ppGuiSmoke.colors!=null  && ppGuiSmoke.colors.Length > 0)
		{
			a = ppGuiSmoke.colors[0].a;
		}

		ppGuiSmoke.colors = CarSmoke.LoadColors();

		// Walks inward from both ends, giving each pair that alpha and swapping them, which
		// reverses the order. With 5 colours, indexes 0↔4 and 1↔3 swap, and the middle one keeps
		// its loaded alpha.
		for(int i=0;i<ppGuiSmoke.colors.Length/2;i++) 
		{
			ppGuiSmoke.colors[i].a = a;

			int idx = ppGuiSmoke.colors.Length - i - 1;
			ppGuiSmoke.colors[idx].a = a;
			Color c = ppGuiSmoke.colors[i];
			ppGuiSmoke.colors[i] = ppGuiSmoke.colors[idx];
			ppGuiSmoke.colors[idx] = c;
		}

		//Drone Init
        UILabelDynamic droneLabelDynamic = utiles.findChildByName<UILabelDynamic>(droneButton, "Label", false);
        // The battery defaults to full (droneMax) when nothing is stored.
        float droneBatteryLeft = PlayerPrefsWrapper.GetFloat("DroneBatteryLeft", droneMax);
		string lastHealDroneTime = PlayerPrefsWrapper.GetString("DroneLastHealTime");
		readyTimeDrone = droneBatteryLeft;
		
		// Clamped to 0..100: a stored 130 becomes 100, and -5 becomes 0, which hides the icon and
		// shows 0.
		if(readyTimeDrone > 100f)
			readyTimeDrone = 100f;
		
		if(readyTimeDrone < 0f)
			readyTimeDrone = 0f;
		
		if(readyTimeDrone <= 0f)
		{
			// zero drone left... disable button
			utiles.enableChildrenByName(droneButton.transform, false, "icon");
            if (droneLabelDynamic)
            {
                droneLabelDynamic.TextKey = "0";
            }
		}
		else
		{
            if (droneLabelDynamic)
            {
                droneLabelDynamic.TextKey = mathUtiles.ToInt(readyTimeDrone).ToString();
            }
        }

        GameData.Current.rInput = this;
    }
	
	/// <summary>
	/// Switches the scheme to Thrustmaster when WheelCtrl.instance() returns a connected wheel;
	/// otherwise the scheme chosen by SetControlType stays.
	/// </summary>
	private void InitWheel() {
        this.wheelCtrl = WheelCtrl.instance();
        if (this.wheelCtrl != null && this.wheelCtrl.IsConnected())
        {
            this.currentControl = ControlType.Thrustmaster;
        }
	}
    
    private float lastZAngle;
    /// <summary>
    /// Rolls the main camera by filteredVector.y. The Euler angles of a z-only rotation are
    /// multiplied by 45, so a y of 1 degree becomes 45 degrees of roll.
    /// </summary>
    private void rotateCamera()
    {
        Vector3 camV = new Vector3(0, 0, filteredVector.y);
        mainCamera.transform.localEulerAngles = Quaternion.Euler(camV).eulerAngles * 45;
    }

    /// <summary>
    /// Clears any roll left by rotateCamera or DoGetDeviceRoll; switchControl calls this first.
    /// </summary>
    private void resetCamera()
    {
        mainCamera.transform.localEulerAngles = Vector3.zero;
    }

	/// <summary>
	/// The requested name is stored before anything else, so the stored choice is kept even when a
	/// connected Moga takes over the active scheme. Unknown names fall back to Keyboard.
	/// </summary>
	public void SetControlType(string ctString)
	{
		PlayerPrefsWrapper.SetString ("ControlType", ctString);
        if (rMoga != null && rMoga.connected && rMoga.mogaFound)
        {
            ctString = "Moga";
        }

		if(ctString == "Keyboard")
		{
            currentControl = ControlType.Keyboard;
		}
		else if(ctString == "Accelerometer") 
		{
            currentControl = ControlType.Accelerometer;
		}
		else if(ctString == "Joypad")
		{
            currentControl = ControlType.Joypad;
		}
		else if(ctString == "Joystick")
		{
            currentControl = ControlType.Joystick;
		}
        else if (ctString == "MotionsStick")
        {
            currentControl = ControlType.MotionsStick;
        }
        else if (ctString == "Steering")
        {
            currentControl = ControlType.Steering;
        }
        else if (ctString == "Moga")
        {
            currentControl = ControlType.Moga;
        }
        else
        {
            currentControl = ControlType.Keyboard;
        }
        switchControl(currentControl);
	}


    /// <summary>
    /// Setting it true switches nitrous off. While it is true Update skips all meters, but input is
    /// still read if controls are enabled.
    /// </summary>
    private bool _isGameOver = false;
    public bool isGameOver
    {
        get
        {
            return _isGameOver;
        }
        set
        {
            _isGameOver = value;
            if (_isGameOver)
            {
                NosOff();
            }
        }
    }

    /// <summary>
    /// Real-time clock for processSlowMo; ToggleSlowMo zeroes elapsedTime. lastTime starts at 0, so
    /// the first tick adds all the real time since startup.
    /// </summary>
    private float lastTime = 0;
    private float elapsedTime = 0;
    
    /// <summary>
    /// Uses Time.realtimeSinceStartup rather than deltaTime, so Time.timeScale does not affect it.
    /// In slow motion readyTime drains by real seconds, and slow motion is toggled off once it hits
    /// 0. Otherwise it refills to carMain.regenerationTime and enables the button when full.
    /// Example: regenerationTime 10 and readyTime 2.5 show progress 25.
    /// </summary>
    private void processSlowMo()
    {
        if (carMain.isSlowMo)
        {
            // in slomo count down
            float cTime = Time.realtimeSinceStartup;
            elapsedTime += cTime - lastTime;
            if (elapsedTime > 0)
            {
                if (readyTime > 0)
                {
                    // One tick can overshoot below 0; the next tick clamps it to 0 and ends slow
                    // motion.
                    readyTime -= elapsedTime;
                    slowmoButton.InUse();
                }
                else
                {
                    readyTime = 0;
                    ToggleSlowMo();
                }
                elapsedTime = 0;
            }
            lastTime = cTime;
        }
        else
        {
            // count up until ready
            float cTime = Time.realtimeSinceStartup;
            elapsedTime += cTime - lastTime;
            if (elapsedTime > 0)
            {
                if (readyTime < carMain.regenerationTime)
                {
                    readyTime += elapsedTime;
                    slowmoButton.NotInUse();
                }
                else
                {
                    readyTime = carMain.regenerationTime;
                    slowmoButton.MakeEnabled();
                }
                elapsedTime = 0;
            }
            lastTime = cTime;
        }
        float progress = (readyTime / carMain.regenerationTime) * 100;
        ppGui.progress = Mathf.RoundToInt(progress);
    }

    /// <summary>
    /// While the drone flies, the battery drains by deltaTime × droneDepleteSpeed each frame, so at
    /// speed 1 a full 100 lasts about 100 seconds before the drone is switched off. Otherwise it
    /// regains one point per 3 seconds of wall-clock time and saves after each point, so refilling
    /// from 0 takes about 300 seconds.
    /// </summary>
    private void processDrone()
    {
        if (isDroneEnabled)
        {
            if (readyTimeDrone > 0)
            {
                readyTimeDrone -= Time.deltaTime * droneDepleteSpeed;
            }
            else
            {
                readyTimeDrone = 0;
                ToggleDroneMode();
            }
        }
        else // drone not in use
        {
            if (readyTimeDrone < droneMax)
            {
				TimeSpan timeSpan = System.DateTime.UtcNow.Subtract( lastDroneHealTime );
				if ( timeSpan.TotalSeconds >= 3 )
				{
					readyTimeDrone += 1f;
					lastDroneHealTime = System.DateTime.UtcNow;
					PlayerPrefsWrapper.SetFloat("DroneBatteryLeft", readyTimeDrone);
					PlayerPrefsWrapper.SetString("DroneLastHealTime", lastDroneHealTime.ToOADate().ToString());
				}
            }
            else
            {
                readyTimeDrone = droneMax;
            }
        }

        float progress = (readyTimeDrone / droneMax) * 100;
        ppGuiDrone.progress = Mathf.RoundToInt(progress);
    }

    /// <summary>
    /// Negative tuning values are clamped to 0 first. While boosting, the tank drains. When it
    /// empties, one charge is counted as used; if charges remain the tank jumps back to 5,
    /// otherwise nitrous switches off. When not boosting, the tank is not refilled here; only the
    /// button state and label follow the remaining charges.
    /// </summary>
    private void processNos()
    {
        if (nosTankMax < 0)
        {
            nosTankMax = 0;
        }
        if (nosDepleteSpeed < 0)
        {
            nosDepleteSpeed = 0;
        }
        if (nosFillSpeed < 0)
        {
            nosFillSpeed = 0;
        }

        if (someBoostBool)
        {
            if (readyTimeNos > 0)
            {
                readyTimeNos -= Time.deltaTime * nosDepleteSpeed;
                nosButton.InUse();
            }
            else
            {
                consumedNos += 1;
				GameData.NosUsed();
                // Example: availableNos 7 with consumedNos now 3 leaves 4, so a fresh 5-unit tank
                // is loaded. At 7 of 7 used, the tank stays empty and NosOff runs.
                int us = availableNos - consumedNos;
                
                if (us > 0)
                {
                    readyTimeNos = 5f;                    
                }
                else
                {
                    readyTimeNos = 0;
                    NosOff();
                }
                if(us <= 0)
					us = 0;
				
				nosButton.SetLabel(us);
            }
        }
        else
        {
            int us = availableNos - consumedNos;

            if (us > 0 || readyTimeNos != 0)
            {
				nosButton.MakeEnabled();
            }
            else
            {
                nosButton.MakeDisabled();
            }
			if(us <= 0)
				us = 0;
			
			nosButton.SetLabel(us);
        }
        // Example: readyTimeNos 2 over nosTankMax 5 shows 40.
        float progress = (readyTimeNos / nosTankMax) * 100;
        ppGuiNos.progress = Mathf.RoundToInt(progress);
    }
    
    public ProgressButton smokeButton;
    public progressBarGUI ppGuiSmoke;
    private float lastTimeSmoke = 0f;
    private float elapsedTimeSmoke = 0f;
    public Animator mainCamAnim;
	[HideInInspector]
	public int availableSmoke = 0;
	public int consumedSmoke = 0;
	
	/// <summary>
	/// Starts at 5 so smoke can be used at once; SmokeOn requires the tank to be full.
	/// </summary>
	private float readyTimeSmoke = 5f;
    public float smokeTankMax = 5f;
    public float smokeDepleteSpeed = 1f;
    public float smokeFillSpeed = 1f;    

    /// <summary>
    /// Set only by disableSmokeButton. While it is set, processSmoke shows 0 progress and never
    /// re-enables the button.
    /// </summary>
    private bool smokeButtonDisabled;
    private bool someBoostBoolSmoke;

    private void disableSmokeButton()
    {
        smokeButtonDisabled = true;
        smokeButton.MakeDisabled();
    }

    /// <summary>
    /// Same tank model as nitrous, except SmokeOn spends a charge up front. While smoke is on, the
    /// tank drains, and smoke stops when it is empty. Otherwise, with charges left, it refills at
    /// smokeFillSpeed and the button is enabled once full. With no charges the button stays
    /// disabled, even with a full tank.
    /// </summary>
    private void processSmoke()
    {
        if (smokeTankMax < 0)
        {
            smokeTankMax = 0;
        }
        if (smokeDepleteSpeed < 0)
        {
            smokeDepleteSpeed = 0;
        }
        if (smokeFillSpeed < 0)
        {
            smokeFillSpeed = 0;
        }
        
        if (someBoostBoolSmoke)
        {
            if (readyTimeSmoke > 0)
            {
                readyTimeSmoke -= Time.deltaTime * smokeDepleteSpeed;
                smokeButton.InUse();
            }
            else
            {
                readyTimeSmoke = 0f;
                SmokeOff();
            }
        }
        else
        {
            int us = availableSmoke - consumedSmoke;
            if (us > 0)
            {
                if (readyTimeSmoke < nosTankMax)
                {
                    smokeButton.NotInUse();
                    readyTimeSmoke += Time.deltaTime * smokeFillSpeed;
                }
                else
                {
                    readyTimeSmoke = smokeTankMax;
                    if (!smokeButtonDisabled)
                    {
                        smokeButton.MakeEnabled();
                    }
                }
            }
            else
            {
                smokeButton.MakeDisabled();
            }
        }
        if (!smokeButtonDisabled)
        {
            float progress = (readyTimeSmoke / smokeTankMax) * 100;
            ppGuiSmoke.progress = Mathf.RoundToInt(progress);
        }
        else
        {
            ppGuiSmoke.progress = 0;
        }
    }

	/// <summary>
	/// Set in Start as bought minus stored consumed charges and raised by AddNos. consumedNos
	/// counts charges used since then, so availableNos − consumedNos is what remains.
	/// </summary>
	[HideInInspector]
	public int availableNos = 0;
	public int consumedNos = 0;

	/// <summary>
	/// Boost left in the current charge; at nosDepleteSpeed 1 it lasts that many seconds.
	/// </summary>
	internal float readyTimeNos = 5f;
	public float nosTankMax = 5f;
	public float nosDepleteSpeed = 1f;
	public float nosFillSpeed = 1f;

    /// <summary>
    /// Like processSmoke, except an empty tank during an active effect only stays at 0;
    /// someBoostBoolEffect is cleared only by EffectOff. effectChildEnabled makes the enable call
    /// happen once per refill, and EffectOn clears it again.
    /// </summary>
    private void processEffect()
    {
        if(effectTankMax < 0)
		{
			effectTankMax = 0;
		}
		if(effectDepleteSpeed < 0)
		{
			effectDepleteSpeed = 0;
		}
		if(effectFillSpeed < 0)
		{
			effectFillSpeed = 0;
		}
		
		if(someBoostBoolEffect)
		{
			if(readyTimeEffect > 0)
			{
				readyTimeEffect -= Time.deltaTime*effectDepleteSpeed;
				effectsButton.InUse();
			}
			else
			{
				readyTimeEffect = 0f;
			}
		}
		else
		{
			int us = availableEffect - consumedEffect;
			if(us > 0)
			{					
				if(readyTimeEffect < effectTankMax)
				{
					effectsButton.NotInUse();
					readyTimeEffect += Time.deltaTime*effectFillSpeed;
				}
				else
				{
					readyTimeEffect = effectTankMax;
					if(!effectButtonDisabled && !effectChildEnabled)
					{
						effectsButton.MakeEnabled();
						effectChildEnabled = true;
					}
				}
			}
			else
			{							
				effectsButton.MakeDisabled();
			}
		}
		if (!effectButtonDisabled)
        {
			float progress = (readyTimeEffect / effectTankMax)*100;
			ppGuiEffect.progress = Mathf.RoundToInt(progress);
		}
        else
        {
            ppGuiEffect.progress = 0;
        }
    }
    
    /// <summary>
    /// The meters tick first, so they run even with controls locked. Next the active scheme is
    /// read, then auto-accelerate is applied. updateCarControl then pushes the values to the car,
    /// and the air-control torque uses those same values.
    /// </summary>
    private void Update()
    {
        if (!isGameOver)
        {
            processNos();
            processSmoke();
            processDrone();
            processEffect();

            if (carMain != null && carMain.slowTime > 0)
            {
                processSlowMo();
            }
        }
        
        // IF INPUT DISABLED, skip input processing
	    if(!enableControls){
		    return;
	    }
        
		// While the Director is visible, input is read only when it reports shouldPlay.
		if(!Director.IsVisible || Director.instance.shouldPlay)
		{
		    switch(currentControl){
			    case ControlType.Keyboard:
				    getKeyboardInput();
				    break;
			    case ControlType.Joystick:
				    getJoystickInput();
				    break;
			    case ControlType.Joypad:
				    getJoypadInput();
				    break;
			    case ControlType.Accelerometer:
				    getAccelerometerInput();
				    break;
			    case ControlType.MotionsStick:
				    getMotionsStickInput();
				    break;
			    case ControlType.Steering:
				    getSteeringInput();
				    break;
                case ControlType.Moga:
                    getMogaInput();
                    break;
                case ControlType.Thrustmaster:
                    getThrustmasterInput();
                    break;
			    default:
				    Debug.Log("RelayInput::Update() -> Unidentified control type.");
				    break;
		    }
		}        
        
		// Auto-accelerate sets the throttle from m_autoAccelerate, which brake, reverse or
		// handbrake input clears. someForwardBool is restored afterwards, so a held accelerate
		// button still blocks the keyboard throttle.
		if(autoAccelerate)
		{
            bool heldForward = someForwardBool;
            doAccelerate(m_autoAccelerate);
            someForwardBool = heldForward;
		}
		
		updateCarControl();
		
		float revValue = reverseValue;
		float fwValue = forwardValue;
		float stValue = steerValue;
		
		// The car counts as airborne only when none of the four wheels touches the ground; with no
		// CarControl it is treated as airborne.
		bool isOnGround = false;
		if (currentCarControl != null)
			isOnGround = currentCarControl.wheelFlOnGround || 
									currentCarControl.wheelFrOnGround ||
									currentCarControl.wheelRlOnGround ||
									currentCarControl.wheelRrOnGround;
		
		// Gyro air control: each axis whose rotation rate is beyond ±0.25 turns the car in world
		// space about a negated axis. The gyro's y rate turns the car about world forward, and its
		// z rate about world up.
		if(Input.gyro.enabled && !isOnGround)
		{
			Vector3 rVec = Input.gyro.rotationRateUnbiased;
			if (rVec.x < -0.25 || rVec.x > 0.25){
				if(CarObject)
					CarObject.transform.Rotate(-Vector3.right, rVec.x * acceleroSpeedX * Time.deltaTime, Space.World);
			}
			if (rVec.z < -0.25 || rVec.z > 0.25){
				if(CarObject)
					CarObject.transform.Rotate(-Vector3.up, rVec.z * acceleroSpeedZ * Time.deltaTime, Space.World);
			}
			if (rVec.y < -0.25 || rVec.y > 0.25){
				if(CarObject)
					CarObject.transform.Rotate(-Vector3.forward, rVec.y * acceleroSpeedY * Time.deltaTime, Space.World);
			}
		}
		
		//**jump tilt
		if(revValue>0.0f){
			// Reverse takes priority over forward. Pitch torque is rocketTorque.x × deltaTime ×
			// 20, negative for reverse; at 60 fps with rocketTorque.x of 3, that is 1 per frame.
			if(!isOnGround)
				AddTorqueToCar(new Vector3(-session.rocketTorque.x*Time.deltaTime*20, 0f, 0f));
		} else if(fwValue>0.0f){
			if(!isOnGround)
				AddTorqueToCar(new Vector3(session.rocketTorque.x*Time.deltaTime*20, 0f, 0f));
		}

        
        // Steering is rounded first (Mathf.Round rounds halves to even), so it must go beyond ±0.5
        // to yaw the car: 0.5 gives 0 and 0.6 gives 1.
        float absStValue = Mathf.Round(stValue);
		if(absStValue > 0.0f){ //steerValue > 0
			if(!isOnGround)
				AddTorqueToCar(new Vector3(0f, session.rocketTorque.y*Time.deltaTime*20, 0f));
		} else if(absStValue<0.0f){ //steerValue < 0
			if(!isOnGround)
				AddTorqueToCar(new Vector3(0f, -session.rocketTorque.y*Time.deltaTime*20, 0f));
		}
	}
	
	/// <summary>
	/// These shortcuts change only the active scheme and its widgets; unlike SetControlType, they
	/// do not store the choice.
	/// </summary>
	public void switchToKeyboard(){
        switchControl(ControlType.Keyboard);
	}
	
	public void switchToJoystick(){
		switchControl(ControlType.Joystick);
	}
	
	public void switchToJoypad(){
		switchControl(ControlType.Joypad);
	}
	
	public void switchToAccelerometer(){
		switchControl(ControlType.Accelerometer);
	}
	
	public void switchToSteering(){
		switchControl(ControlType.Steering);
	}
	
	public void switchToMotionsStick(){
		switchControl(ControlType.MotionsStick);
	}

	public void switchToMoga(){
		switchControl(ControlType.Moga);
	}
	
	/// <summary>
	/// Hides every widget, which also clears all input values and disables the motion sticks, then
	/// shows only the widgets for the chosen scheme. The Keyboard, Thrustmaster and Moga enable
	/// methods have empty bodies, so those schemes show no widgets.
	/// </summary>
	public void switchControl(ControlType ct){
        resetCamera();
        currentControl = ct;
		enableAllButtons(false);
		enableKeyboard(false);
		enableJoypad(false);
		enableJoystick(false);
		enableAccelerometer(false);
        enableMotionsStick(false);
        enableSteering(false);

		switch(currentControl){
			case ControlType.Keyboard:
				enableKeyboard(true);
				break;
            case ControlType.Thrustmaster:
                enableThrustmaster(true);
                break;
			case ControlType.Joystick:
				enableJoystick(true);
				break;
			case ControlType.Accelerometer:
				enableAccelerometer(true);
				break;
			case ControlType.Joypad:
				enableJoypad(true);
				break;
			case ControlType.MotionsStick:
				enableMotionsStick(true);
				break;
			case ControlType.Steering:
				enableSteering(true);
				break;
            case ControlType.Moga:
                enableMoga(true);
                break;
			default:
				Debug.Log("RelayInput::switchControl() -> Unidentified control type.");
				break;
		}	
	}
	
    private void enableThrustmaster(bool flag)
    {
    }

	private void enableKeyboard(bool flag){
	}
	
	/// <summary>
	/// Whatever flag is, the handbrake buttons are hidden and only the right drift button is shown;
	/// only the reverse button and the stick follow flag.
	/// </summary>
	private void enableJoystick(bool flag){
        reverseButton.gameObject.SetActiveRecursively(flag);
        handbrakeButton.gameObject.SetActiveRecursively(false);
        tilthandbrakeButton.gameObject.SetActiveRecursively(false);
        driftButtonLeft.gameObject.SetActive(false);
        driftButtonRight.gameObject.SetActive(true);
		if(nguiStick == null) {
			return;
		}
		nguiStick.gameObject.SetActiveRecursively(flag);
	}
	
	private void enableJoypad(bool flag){
		// With auto-accelerate on the accelerate button stays hidden, because Update applies the
		// throttle every frame.
		if(!autoAccelerate)
            accelerateButton.gameObject.SetActiveRecursively(flag);
		reverseButton.gameObject.SetActiveRecursively(flag);
		leftButton.gameObject.SetActiveRecursively(flag);
		rightButton.gameObject.SetActiveRecursively(flag);
        handbrakeButton.gameObject.SetActiveRecursively(false);
        tilthandbrakeButton.gameObject.SetActiveRecursively(false);
        driftButtonLeft.gameObject.SetActive(false);
        driftButtonRight.gameObject.SetActive(true);
	}
	
	private void enableSteering(bool flag){
		if(!autoAccelerate)
            accelerateButton.gameObject.SetActiveRecursively(flag);
		reverseButton.gameObject.SetActiveRecursively(flag);
		handbrakeButton.gameObject.SetActiveRecursively(false);
        tilthandbrakeButton.gameObject.SetActiveRecursively(false);
        driftButtonLeft.gameObject.SetActive(false);
        driftButtonRight.gameObject.SetActive(true);
		if(nguiSteering == null)
			return;
		nguiSteering.gameObject.SetActiveRecursively(flag);
	}
	
	/// <summary>
	/// Tilt steering shows the left drift button instead of the right one.
	/// </summary>
	private void enableAccelerometer(bool flag){
		if(!autoAccelerate)
            accelerateButton.gameObject.SetActiveRecursively(flag);
		reverseButton.gameObject.SetActiveRecursively(flag);
                tilthandbrakeButton.gameObject.SetActiveRecursively(false);
		handbrakeButton.gameObject.SetActiveRecursively(false);
        driftButtonLeft.gameObject.SetActive(true);
        driftButtonRight.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// mStick is filled in callStart; before that, this returns with no effect.
	/// </summary>
	private void enableMotionsStick(bool flag){
		if(mStick == null)
			return;
		foreach(motionsStick m in mStick)
		{
			m.enabled = flag;
		}
	}

	private void enableMoga(bool flag)
	{
	}
	
	/// <summary>
	/// Hiding also resets every input value, so switching schemes leaves no stale throttle or
	/// steering. The handbrake buttons are hidden, and the drift buttons set to right-only, even
	/// when flag is true.
	/// </summary>
	public void enableAllButtons(bool flag){
        accelerateButton.gameObject.SetActiveRecursively(flag);
        reverseButton.gameObject.SetActiveRecursively(flag);
        leftButton.gameObject.SetActiveRecursively(flag);
        rightButton.gameObject.SetActiveRecursively(flag);
        handbrakeButton.gameObject.SetActiveRecursively(false);
        tilthandbrakeButton.gameObject.SetActiveRecursively(false);
        boostButton.gameObject.SetActiveRecursively(flag);
        accelerateSlider.gameObject.SetActiveRecursively(flag);
        steeringSlider.gameObject.SetActiveRecursively(flag);
        driftButtonLeft.gameObject.SetActive(false);
        driftButtonRight.gameObject.SetActive(true);
        nguiStick.gameObject.SetActiveRecursively(flag);
        nguiSteering.gameObject.SetActiveRecursively(flag);

		enableMotionsStick(flag);

		if(!flag)
			ResetInputVariables();
	}

	/// <summary>
	/// The boost flag is left as it is; nguiSteering must be assigned, since its stick is reset
	/// here too.
	/// </summary>
	internal void ResetInputVariables()
	{
		steerValue = 0f;
		forwardValue = 0f;
		nosValue = 0f;
		reverseValue = 0f;
		handbrakeValue = 0f;
        brakeValue = 0f;
		
		someLeftBool = false;
		someRightBool = false;
		someForwardBool = false;
		someReverseBool = false;
		someHandbrakeBool = false;
        nguiSteering.ResetJoystick();
	}

    /// <summary>
    /// While this is set, getThrustmasterInput plays a random constant force on every frame it
    /// runs.
    /// </summary>
    bool playConstantForce = false;
    public float forceValue = 0;

    /// <summary>
    /// Sets a random force coordinate in -100..100 on a connected wheel. The per-frame force flag
    /// is set even when the wheel is disconnected.
    /// </summary>
    public void FFB_StartRumble()
    {
        if (wheelCtrl == null)
            return;
        if (wheelCtrl.IsConnected())
        {
            wheelCtrl.dinput.SetForceCoordinate(UnityEngine.Random.Range(-100f, 100f));
        }
        playConstantForce = true;
    }

    public void FFB_StopRumble()
    {
        if (wheelCtrl == null)
            return;
        playConstantForce = false;
        if (wheelCtrl.IsConnected())
        {
            wheelCtrl.dinput.StopConstantForce();
        }
    }
	
	/// <summary>
	/// Reads the wheel state into _input and maps it. The accelerator pedal becomes forward, and
	/// the left paddle becomes reverse unless the accelerator is pressed. The right paddle is the
	/// handbrake and the brake pedal is the brake. Buttons go through processAction, so each action
	/// fires once per press.
	/// </summary>
	private void getThrustmasterInput()
	{
        if (wheelCtrl == null)
            return;
        
        wheelCtrl.GetInputValue(ref _input);
        
        brakeValue = _input.brake;
        steerValue = _input.steering;
        float tForwardValue = 0f;
        forwardValue = _input.accelerator;
        reverseValue = _input.paddleLeft ? 1f : 0f;
        if(forwardValue > 0)
        {
            tForwardValue = forwardValue;
            reverseValue = 0;
        }
        handbrakeValue = _input.paddleRight ? 1f : 0f;
        
        // With reverse cleared whenever forward is positive, the two are equal only when both are
        // 0.
        if( forwardValue == reverseValue)
        {
            reverseValue = forwardValue = 0;
        }
        
        if (handbrakeValue > 0 || reverseValue > 0 || brakeValue > 0)
        {        
            m_autoAccelerate = false;
        }
        else
        {
            m_autoAccelerate = autoAccelerate;
        }

        if (currentCarControl != null)
        {
            currentCarControl.honkHorn = _input.sp;
        }
        
        // Each name is run with Invoke on this component, so it must match a method name here
        // exactly.
        processAction(_input.flash, "SmokeOn");
        processAction(_input.pit, "EffectOn");
        processAction(_input.scroll, "ToggleSlowMo");
        processAction(_input.radio, "NosOn");
        processAction(_input.water, "ToggleFlag");
        processAction(_input.wiper, "ToggleLights");
        processAction(_input.r3, "changeCamera");
        processAction(_input.l3, "ToggleRecording");
        
        if (playConstantForce)
        {
            wheelCtrl.dinput.PlayConstantForce(UnityEngine.Random.Range(-100, 100));
        }
	}

    void ToggleRecording()
    {
        if (EveryplayManager.Instance != null)
        {
            EveryplayManager.Instance.OnClick();
        }
    }

    /// <summary>
    /// Sends Next to the main camera's grandparent unless a Moga Pro is reported; mainCamera must
    /// have two levels of parents.
    /// </summary>
    void changeCamera()
    {
        bool mogaPro = false;
        if (RelayMoga.instance != null)
        {
            mogaPro = RelayMoga.instance.isPro;
        }
        if (mainCamera != null && mogaPro == false)
        {
		    mainCamera.transform.parent.parent.gameObject.SendMessage("Next", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Last seen pressed state per action name, so processAction can detect transitions.
    /// </summary>
    Dictionary<string, bool> buttonBools = new Dictionary<string, bool>();

    /// <summary>
    /// Fires only on a press: an unseen name starts as released, a change from false to true
    /// schedules func with Invoke and no delay, and every change is recorded. Example: the states
    /// false, true, true, false invoke func once.
    /// </summary>
    void processAction(bool incomming, string func)
    {
        if (buttonBools.ContainsKey(func) == false)
        {
            buttonBools.Add(func, false);
        }
        if (buttonBools[func] != incomming)
        {
            if (buttonBools[func] == false)
            {
                Invoke(func, 0);
            }
            buttonBools[func] = incomming;
        }
    }
	
	/// <summary>
	/// A Moga stick that reads non-zero takes priority over keys for steering and throttle; keys
	/// are looked up by action name through XInput. Steering, throttle and handbrake are each
	/// skipped while the matching on-screen button is held, but the brake is always read.
	/// </summary>
	private void getKeyboardInput(){
        if(!someLeftBool && !someRightBool)
		{
            if (RelayMoga.instance != null && RelayMoga.instance.leftStickX != 0)
            {
                steerValue = Mathf.Clamp(RelayMoga.instance.leftStickX, -1, 1);
            }
            else
            {
                // Smoothing time from sensitivity: 0 gives 0.1 s, 1 gives 0.01 s, and the default
                // 0.5 gives 1 − 0.945 = 0.055 s. currentVelocity restarts at 0 each frame, so each
                // step depends only on damp and the frame time.
                float damp = 1f - Mathf.Lerp(0.9f, 0.99f, keyboardHorizontalSensitivity);
                float currentVelocity = 0f;
                
                if(Input.GetKey(XInput.instance.GetKeyFor("Left")))
                {
                    steerValue = Mathf.SmoothDamp(steerValue, -1f, ref currentVelocity, damp);
                }
                else if(Input.GetKey(XInput.instance.GetKeyFor("Right")))
                {
                    steerValue = Mathf.SmoothDamp(steerValue, 1f, ref currentVelocity, damp);
                }
                else
                {
                    steerValue = Mathf.SmoothDamp(steerValue, 0f, ref currentVelocity, damp);
                }
            }
		}
		
        float tempForwardValue = 0f;
		if(!someForwardBool && !someReverseBool)
		{
            if (RelayMoga.instance != null && RelayMoga.instance.rightStickX != 0)
            {
                tempForwardValue = RelayMoga.instance.rightStickX;
            }
            else
            {
                if(Input.GetKey(XInput.instance.GetKeyFor("Forward"))) {
                    // At throttleSpeed 1 and 60 fps each frame adds about 0.0167, so holding
                    // Forward for half a second gives 0.5 throttle. The Lerp from 0 to 1 simply
                    // returns throttleTime.
                    throttleTime += Time.deltaTime * throttleSpeed;
                    throttleTime = Mathf.Clamp(throttleTime, 0, 1);
                    tempForwardValue = Mathf.Lerp( 0, 1, throttleTime);
                    forwardValue = tempForwardValue;
                    reverseValue = 0;
                } else if(Input.GetKey(XInput.instance.GetKeyFor("Reverse"))) {
                    throttleTime += Time.deltaTime * throttleSpeed;
                    throttleTime = Mathf.Clamp(throttleTime, 0, 1);
                    tempForwardValue = Mathf.Lerp( 0, 1, throttleTime);
                    forwardValue = 0;
                    reverseValue = tempForwardValue;
                } else {
                    tempForwardValue = 0;
                    throttleTime = 0;
                    forwardValue = 0;
                    reverseValue = 0;
                }
            }
		}
		
		if(!someHandbrakeBool)
		{
			if(Input.GetKey(XInput.instance.GetKeyFor("Handbrake")) || Input.GetButton("PC_L1")){
				handbrakeValue = 1f;
			} else {
				handbrakeValue = 0f;
			}
		}

        if (Input.GetKey(XInput.instance.GetKeyFor("Brake")))
        {
            brakeValue = 1f;
        }
        else
        {
            brakeValue = 0f;
        }

        // Any brake, reverse or handbrake suspends auto-accelerate for this frame; releasing all
        // of them restores the stored setting.
        if (handbrakeValue > 0 || reverseValue > 0 || brakeValue > 0)
        {        
            m_autoAccelerate = false;
        }
        else
        {
            m_autoAccelerate = autoAccelerate;
        }
		
        // Flag, Light and Special act on key release, so holding the key fires once.
        if(Input.GetKeyUp(XInput.instance.GetKeyFor("Flag")))
        {
            ToggleFlag();   
        }
        
        if(Input.GetKeyUp(XInput.instance.GetKeyFor("Light")))
        {
            ToggleLights();   
        }

        if (Input.GetKeyUp(XInput.instance.GetKeyFor("Special")))
        {
            if (SpecialActionGroup.instance != null)
            {
                SpecialActionGroup.instance.FireActiveAction();
            }
        }

        // Without the Horn key, the horn follows the Moga's right button, so rMoga must be
        // assigned.
        if (Input.GetKey(XInput.instance.GetKeyFor("Horn")))
        {
            if (currentCarControl != null)
            {
                currentCarControl.honkHorn = true;
            }
        }
        else
        {
            if (currentCarControl != null)
            {
                currentCarControl.honkHorn = rMoga.pressedRight;
            }
        }
	}
	
	/// <summary>
	/// Finds this player's networked body in session.cars by session id and adds impulse torque in
	/// its local frame only when jumpCount is exactly 1; with 0 or 2 nothing happens. A matching
	/// body must exist.
	/// </summary>
	private void AddTorqueToCar(Vector3 tv){
		NetworkRigidbody rb = session.cars.Find( x => x.sessionId == session.rigidPlayer.sessionId);

		if(rb.jumpCount == 1)
		{
			rb.rigidbody.AddRelativeTorque(tv, ForceMode.Impulse);
		}
	}
	
	
	
	/// <summary>
	/// These toggles flip a flag on CarControl and do nothing without a car.
	/// </summary>
	public void ToggleFlag(){
		if(currentCarControl != null)
			currentCarControl.flagOut = !currentCarControl.flagOut;
	}
	
	public void ToggleLights(){
		if(currentCarControl != null)
			currentCarControl.lightsOn = !currentCarControl.lightsOn;
	}

    public void ToggleSiren()
    {
        if (currentCarControl != null)
            currentCarControl.sirenOn = !currentCarControl.sirenOn;
    }

	/// <summary>
	/// Steers by sideways tilt: filtered x × (sensitivity × 2), clamped to ±1. At sensitivity 1 a
	/// reading of 0.3 steers 0.6, and anything past 0.5 is full lock. Throttle is left to the
	/// buttons.
	/// </summary>
	private void getAccelerometerInput()
	{
		Vector3 acc = new Vector3( Input.acceleration.x, Input.acceleration.y, Input.acceleration.z);
		filteredVector = lowPassFilter(acc, 0.5f);
		
		if(!someLeftBool && !someRightBool){
			steerValue = Mathf.Clamp(filteredVector.x*(accelerometerSensitivity*2f), -1f, 1f);
		}
	}

    /// <summary>
    /// Rolls the main camera from the accelerometer. The angle in radians is converted to degrees
    /// by 57.29578 (180/π), clamped to ±30, and eased from the last angle by damp × deltaTime per
    /// frame.
    /// </summary>
    private void DoGetDeviceRoll()
    {
        float x = Input.acceleration.x;
        float y = Input.acceleration.y;
        float zAngle = 0f;
        float maxTilt = 30f;
        float damp = 1f;

        switch (DeviceOrientation.LandscapeLeft)
        {
            case DeviceOrientation.Portrait:
                zAngle = -Mathf.Atan2(x, -y);
                break;
            case DeviceOrientation.LandscapeLeft:
                zAngle = Mathf.Atan2(-x, y);
                break;
            case DeviceOrientation.LandscapeRight:
                zAngle = Mathf.Atan2(x, y);
                break;
        }

        zAngle = Mathf.Clamp(57.29578f * zAngle, -maxTilt, maxTilt);
        zAngle = Mathf.LerpAngle(lastZAngle, zAngle, damp * Time.deltaTime);
        lastZAngle = zAngle;

        mainCamera.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, zAngle));
    }
	
	/// <summary>
	/// Splits the stick at accToRevFactor. Above it, y becomes throttle and x × accToTurnFactor
	/// becomes steering, and any sideways push then forces full throttle through
	/// doAccelerate(true). Below it, the magnitude of y becomes reverse and x × revToTurnFactor
	/// steering. Exactly at the threshold everything is released.
	/// </summary>
	private void getJoystickInput(){
        if (nguiStick == null)
            return;
		filteredVector = lowPassFilter(nguiStick.position, 0.1f);
		if(filteredVector.y > accToRevFactor){
			doReverse(false);
			doAccelerate(filteredVector.y);
			if(filteredVector.x > 0f){
				doTurn(filteredVector.x*accToTurnFactor);
				doAccelerate(true);
			}
			else if(filteredVector.x < 0f){
				doTurn(filteredVector.x*accToTurnFactor);
				doAccelerate(true);
			}
			else {
				doTurn(filteredVector.x*accToTurnFactor);
			}
		}
		else if(filteredVector.y < accToRevFactor){
			doAccelerate(false);
			doReverse(Mathf.Abs(filteredVector.y));
			if(filteredVector.x > 0f){
				doTurn(filteredVector.x*revToTurnFactor);
			}
			else if(filteredVector.x < 0f){
				doTurn(filteredVector.x*revToTurnFactor);
			}
			else {
				doTurn(filteredVector.x*revToTurnFactor);
			}
		} else {
			doTurn(0f);
			doAccelerate(false);
			doReverse(false);
		}
	}
	
	/// <summary>
	/// Eases steering toward -1, +1 or 0 from the held left and right flags, using the same damp
	/// formula as the keyboard with the joypad sensitivity.
	/// </summary>
	private void getJoypadInput(){
		float damp = 1f - Mathf.Lerp(0.9f, 0.99f, joypadSensitivity);
		float currentVelocity = 0f;
		if(someLeftBool)
		{
			steerValue = Mathf.SmoothDamp(steerValue, -1f, ref currentVelocity, damp);
		}
		else if(someRightBool)
		{
			steerValue = Mathf.SmoothDamp(steerValue, 1f, ref currentVelocity, damp);
		}
		else
		{
			steerValue = Mathf.SmoothDamp(steerValue, 0f, ref currentVelocity, damp);
		}
	}
	
	/// <summary>
	/// Eases steerValue toward the on-screen wheel's x position, with the damp taken from the
	/// steering sensitivity.
	/// </summary>
	private void getSteeringInput(){
		if(nguiSteering == null)
			return;
		float damp = 1f - Mathf.Lerp(0.9f, 0.99f, steeringSensitivity);
		float currentVelocity = 0f;
		
		steerValue = Mathf.SmoothDamp(steerValue, nguiSteering.position.x, ref currentVelocity, damp);
	}

	/// <summary>
	/// Runs only while a Moga is connected and found. L1 is the handbrake. L2 gives full reverse,
	/// otherwise a left push of the right stick gives proportional reverse. R2 gives full throttle,
	/// otherwise a right push gives proportional throttle. Example: right stick x of -0.4 gives
	/// reverse 0.4 and forward 0. Steering takes the left stick x directly.
	/// </summary>
	private void getMogaInput()
	{
        if (rMoga == null)
        {
            return;
        }
        if (rMoga.connected == false || rMoga.mogaFound == false)
		{
			return;
		}
        		
        if(rMoga.pressedL1){
            handbrakeValue = 1f;
        } else {
            handbrakeValue = 0f;
        }
        
		if(rMoga.pressedL2){
			reverseValue = 1f;
		} else if( rMoga.rightStickX < 0f) {
			reverseValue = rMoga.rightStickX*-1;
		} else {
			reverseValue = 0f;
		}
        
		if(rMoga.pressedR2){
			forwardValue = 1f;
		} else if ( rMoga.rightStickX > 0f){
			forwardValue = rMoga.rightStickX;
		}else {
			forwardValue = 0f;
		}

        if (currentCarControl != null)
        {
            currentCarControl.honkHorn = rMoga.pressedRight;
        }

		steerValue = rMoga.leftStickX;
	}
	
	/// <summary>
	/// Polls named motion-stick regions in priority order: Right before Left for steering, then
	/// Accelerate, Reverse, Boost and Handbrake for the pedals, releasing the others each time. Up
	/// and Down are only logged. Steering here sets only the held left and right flags.
	/// </summary>
	private void getMotionsStickInput(){
		Vector2 vp;
		vp = new Vector2();
		if( motionsStick.getForceActive("Right", ref vp))
		{
			Debug.Log("Motions Stick Right force: "+vp);
			doTurnLeft(false);
			doTurnRight(true);
		}
		else if( motionsStick.getForceActive("Left", ref vp))
		{
			Debug.Log("Motions Stick Left force: "+vp);
			doTurnRight(false);
			doTurnLeft(true);
		}
		else if( motionsStick.getForceActive("Up", ref vp))
		{
			Debug.Log("Motions Stick Up force: "+vp);
		}
		else if( motionsStick.getForceActive("Down", ref vp))
		{
			Debug.Log("Motions Stick Down force: "+vp);
		}
		else{
			doTurnLeft(false);
			doTurnRight(false);
		}
		
		
		//Handle Forward throttling
		
		if( motionsStick.getForceActive("Accelerate", ref vp))
		{
			doReverse(false);
			doBoost(false);
			doHandbrake(false);
			doAccelerate(true);
		}
		else if( motionsStick.getForceActive("Reverse", ref vp))
		{
			doAccelerate(false);
			doBoost(false);
			doHandbrake(false);
			doReverse(true);
		}
		else if( motionsStick.getForceActive("Boost", ref vp))
		{
			doAccelerate(false);
			doReverse(false);
			doHandbrake(false);
			doBoost(true);
		}
		else if( motionsStick.getForceActive("Handbrake", ref vp))
		{
			doAccelerate(false);
			doReverse(false);
			doBoost(false);
			doHandbrake(true);
		}
		else{
			doAccelerate(false);
			doReverse(false);
			doBoost(false);
			doHandbrake(false);
		}
	}
	
	private Vector3 lowPassFilter(Vector3 v3, float filteringFactor){
		Vector3 returnVector = new Vector3( v3.x,  v3.y,  v3.z);
		returnVector.x = (v3.x * filteringFactor) + (returnVector.x * (1.0f - filteringFactor));
		returnVector.y = (v3.y * filteringFactor) + (returnVector.y * (1.0f - filteringFactor));
		returnVector.z = (v3.z * filteringFactor) + (returnVector.z * (1.0f - filteringFactor));
		return returnVector;
	}

	/// <summary>
	/// Reads StableSensitivity (default 1) into the car and switches stability on or off. While it
	/// is on, updateCarControl zeroes all car inputs whenever the car is off the ground.
	/// </summary>
	public void EnableStability(bool c)
	{
		currentCarControl.stableValue = PlayerPrefsWrapper.GetFloat("StableSensitivity", 1f);
		currentCarControl.enableStability = c;
	}
	
	/// <summary>
	/// In forward gear the throttle is the larger of forwardValue and nosValue, and reverse acts as
	/// the brake; in reverse gear the roles swap. A non-zero brakeValue replaces the brake either
	/// way. In gear 0 both stay 0, so only steering and handbrake get through. The brake input is
	/// not written while the car's autoBrake is set.
	/// </summary>
	private void updateCarControl(){
        if (currentCarControl == null)
            return;
        
		if (currentCarControl.enableStability && !currentCarControl.isOnGround)
		{
			currentCarControl.steerInput = 0f;
			currentCarControl.motorInput = 0f;
			currentCarControl.brakeInput = 0f;
			currentCarControl.handbrakeInput = 0f;
			return;
		}
		
		float forward = Vector3.Dot( currentCarControl.rigidbody.velocity, currentCarControl.transform.forward);
		float sideways = Vector3.Dot( currentCarControl.rigidbody.velocity, currentCarControl.transform.right);
		float angular = currentCarControl.rigidbody.angularVelocity.magnitude;
		float absCurrentVelocity = forward*forward;
		sideways *= sideways;
		float currentForwardValue = 0f;
		float currentReverseValue = 0f;
		
		// this section allows double pulse of motor...basically pressing the opposite of the current gear shifts gear faster.
		if(forwardValue == 0f && reverseValue > 0f && currentCarControl.gearInput > 0){
			// Example: in gear 1 with forward 0 and reverse 0.8, the gear becomes -1 and the same
			// frame uses 0.8 as motor input. Pressing forward alone later brings back gear 1.
			currentCarControl.gearInput = -1;
		} else if(forwardValue > 0f && reverseValue == 0f && currentCarControl.gearInput <= 0){
			currentCarControl.gearInput = 1;
		}
		
		// Active nitrous forces forward gear, so boosting while in reverse drives forward at full
		// throttle.
		if(nosValue > 0){
			currentCarControl.gearInput = 1;
		}
		
		//forward gear: the reverse input acts as the brake
		if(currentCarControl.gearInput > 0){
			currentForwardValue = Mathf.Max(forwardValue, nosValue);
            if (brakeValue == 0.0f)
            {
                currentReverseValue = reverseValue;
            }
            else
            {
                currentReverseValue = brakeValue;
            }
		} else if(currentCarControl.gearInput < 0){ //reverse gear...

			currentForwardValue = reverseValue;
            if (brakeValue == 0)
            {
                currentReverseValue = forwardValue;
            }
            else
            {
                currentReverseValue = brakeValue;
            }
		}

		currentCarControl.steerInput = steerValue;
		currentCarControl.motorInput = currentForwardValue;

        if (!currentCarControl.autoBrake)
        {
		    currentCarControl.brakeInput = currentReverseValue;
        }
		currentCarControl.handbrakeInput = handbrakeValue;
		
	}
			
	/// <summary>
	/// Analog throttle from the on-screen stick; any positive value marks forward as held. Each do…
	/// input method calls DoHardReset on the car's GravityPull, so the car needs that component
	/// whenever CarObject is set.
	/// </summary>
	public void doAccelerate(float aValue){
		if(aValue > 0){
			someForwardBool = true;
		}
		else {
			someForwardBool = false;
		}
		forwardValue = aValue;
		if (CarObject)
			CarObject.GetComponent<GravityPull>().DoHardReset();
	}

	/// <summary>
	/// Sets only nosValue; charges and the meter are handled by NosOn and NosOff.
	/// </summary>
	public void doNos(bool flag){
		if(flag){
			nosValue = 1f;
		}
		else {
			nosValue = 0f;
		}
	}

	/// <summary>
	/// Digital throttle; also moves accelerateSlider to 0 or 1 so it matches. Under
	/// auto-accelerate, Update calls this every frame.
	/// </summary>
	public void doAccelerate(bool flag){
		someForwardBool = flag;
		if(flag) {
			forwardValue = 1f;
		}
		else {
			forwardValue = 0f;
		}
        accelerateSlider.sliderValue = forwardValue;
		if (CarObject)
			CarObject.GetComponent<GravityPull>().DoHardReset();
	}
	
	/// <summary>
	/// A positive value suspends auto-accelerate until reverse returns to 0, and the accelerate
	/// slider always drops to 0.
	/// </summary>
	public void doReverse(float aValue){
		//AUTO ACCELERATE AUTO ACCELERATE AUTO ACCELERATE
        if (aValue > 0.0f)
        {
			m_autoAccelerate = false;
		}else{
			m_autoAccelerate = autoAccelerate;
		}
		
		//AUTO ACCELERATE AUTO ACCELERATE AUTO ACCELERATE
		
		if(aValue > 0){
			someReverseBool = true;
		}
		else {
			someReverseBool = false;
		}
		reverseValue = aValue;
        accelerateSlider.sliderValue = 0;
		if (CarObject)
			CarObject.GetComponent<GravityPull>().DoHardReset();
	}
	
	public void doReverse(bool flag){
        //MAKE SURE AUTO ACELERATE IS TURNED OFF WHEN REVERSE
        if (flag)
        {
            m_autoAccelerate = false;
        }
        else
        {
            m_autoAccelerate = autoAccelerate;
        }
		//AUTO ACCELERATE AUTO ACCELERATE AUTO ACCELERATE
		
		
		someReverseBool = flag;
		if(flag){
			reverseValue = 1f;
		}
		else {
			reverseValue = 0f;
		}
        accelerateSlider.sliderValue = 0;
		if (CarObject)
			CarObject.GetComponent<GravityPull>().DoHardReset();
	}

	/// <summary>
	/// Applies the full rocketTorque.x as one impulse, without the per-frame scaling Update uses;
	/// AddTorqueToCar still requires jumpCount 1.
	/// </summary>
	private void doJumpTiltForward(){
		if(!currentCarControl.grounded)
			AddTorqueToCar(new Vector3(session.rocketTorque.x, 0f, 0f));
	}
	
	private void doJumpTiltBackward(){
		if(!currentCarControl.grounded)
			AddTorqueToCar(new Vector3(-session.rocketTorque.x, 0f, 0f));
	}
	
	/// <summary>
	/// Sets only the held flag; getJoypadInput turns it into steering.
	/// </summary>
	public void doTurnLeft(bool flag){
		someLeftBool = flag;
		if (CarObject)
			CarObject.GetComponent<GravityPull>().DoHardReset();
	}
	
	/// <summary>
	/// The sign picks which held flag is set, and the value goes straight to steerValue; for
	/// example, -0.3 marks left as held and steers 0.3 to the left.
	/// </summary>
	public void doTurn(float aValue){
		if(aValue > 0){
			someLeftBool = false;
			someRightBool = true;
		} else if(aValue < 0){
			someRightBool = false;
			someLeftBool = true;
		} else {
			someRightBool = false;
			someLeftBool = false;
		}
		steerValue = aValue;
		if (CarObject)
			CarObject.GetComponent<GravityPull>().DoHardReset();
	}	

	public void doTurnRight(bool flag){
		someRightBool = flag;
		if (CarObject)
			CarObject.GetComponent<GravityPull>().DoHardReset();
	}
	
	/// <summary>
	/// Maps the slider's 0..1 to steering of -1..1 around the centre; for example, 0.25 gives -0.5.
	/// Off-centre values set one held flag without clearing the other; only the exact centre clears
	/// both.
	/// </summary>
	public void doSliderTurn(float aValue){
		float sV = (aValue-0.5f)*2f;
		if(sV < 0){
			someLeftBool = true;
		} else if(sV > 0){
			someRightBool = true;
		} else {
			someLeftBool = false;
			someRightBool = false;
		}
		
		steerValue = sV;
		if (CarObject)
			CarObject.GetComponent<GravityPull>().DoHardReset();
	}
	
	/// <summary>
	/// Centres the slider widget and the steering together; the centre value clears both held
	/// flags.
	/// </summary>
	public void doResetSteering(){
		steeringSlider.sliderValue = 0.5f;
		doSliderTurn(0.5f);
	}
	
	public void doHandbrake(bool flag){
		//AUTO ACCELERATE AUTO ACCELERATE AUTO ACCELERATE
		//If auto accelerate is on and user hits handbrake. auto accelerate is overridden until the users lets go of the handbrake
		if (flag)
        {
			m_autoAccelerate = false;
		}
        else
        {
			m_autoAccelerate = autoAccelerate;
		}
		//AUTO ACCELERATE AUTO ACCELERATE AUTO ACCELERATE
		
		someHandbrakeBool = flag;
		if(flag){
			handbrakeValue = 1f;
		}
		else {
			handbrakeValue = 0f;
		}
	}
	
	/// <summary>
	/// Sends applyBoost to any receiver on the car and copies the flag onto the throttle. The flag
	/// also makes processNos drain the tank without going through NosOn.
	/// </summary>
	public void doBoost(bool flag){
        someBoostBool = flag;
		currentCarObject.SendMessage("applyBoost", flag, SendMessageOptions.DontRequireReceiver);
		doAccelerate(flag);
	}
	/// <summary>
	/// Has no effect while PhotonNetwork is connected. elapsedTime is zeroed so processSlowMo
	/// starts counting fresh, and the button is enabled when slow motion has just started.
	/// </summary>
	public void ToggleSlowMo()
	{
        if (PhotonNetwork.connected)
        {
            return;
        }

        elapsedTime = 0;
        carMain._ToggleSlowMo();
        if (carMain.isSlowMo)
        {
            slowmoButton.MakeEnabled();
        }
	}

	/// <summary>
	/// Adds charges and refreshes the label with what remains, showing 0 rather than a negative
	/// count.
	/// </summary>
	public void AddNos(int count)
	{
		availableNos += count;
		int us = availableNos - consumedNos;
		if(us<0)
			us = 0;
			
		nosButton.SetLabel(us);
	}
	
	public void AddEffect(int count)
	{
		availableEffect += count;
		int us = availableEffect - consumedEffect;
		if(us<0)
			us = 0;
			
		effectsButton.SetLabel(us);
	}
	
	/// <summary>
	/// Jumps straight up with pitch torque: the unit vectors pick the y of session.jumpForceVector
	/// and the x of session.jumpTorqueVector. For example, jumpForceVector (2,8,3) gives a force of
	/// (0,8,0).
	/// </summary>
	public void CarJump(){
		_Jump(new Vector3( 0f, 1f, 0f), new Vector3( 1f, 0f, 0f));
	}
	
	/// <summary>
	/// Scales each direction component by the session's force and torque vectors, then has the
	/// session perform the jump for this player's id.
	/// </summary>
	public void _Jump( Vector3 jumpVector, Vector3 torqueVector){
		Vector3 jv = new Vector3(jumpVector.x*session.jumpForceVector.x, jumpVector.y*session.jumpForceVector.y, jumpVector.z*session.jumpForceVector.z);
		Vector3 tv = new Vector3(torqueVector.x*session.jumpTorqueVector.x, torqueVector.y*session.jumpTorqueVector.y, torqueVector.z*session.jumpTorqueVector.z);
		session.Jump(session.rigidPlayer.sessionId, jv, tv);
		if (CarObject)
			CarObject.GetComponent<GravityPull>().DoHardReset();
	}
	
	/// <summary>
	/// Records whether GameData.NosOn was reported, so NosOff reports GameData.NosOff only once per
	/// activation.
	/// </summary>
	private bool nosOn = false;
	
	/// <summary>
	/// Needs a player body. Boost starts when charges remain or the tank still holds boost, and the
	/// session, GameData and the car are notified. When the car is neither grounded nor
	/// wall-walking, the body's ConstantForce pushes along its local forward by rocketForce.z.
	/// Example: 7 available, 7 used and readyTimeNos 2 still boosts until the tank empties.
	/// </summary>
	public void NosOn()
    {
		if(session.rigidPlayer == null)
        {
			return;
		}

		int us = availableNos - consumedNos;
		if(us > 0 || readyTimeNos != 0) {
			elapsedTimeNos = 0f;
			someBoostBool = true;
			nosButton.InUse();
			nosValue = 1f;
			session.Nos(session.rigidPlayer.sessionId);
			GameData.NosOn();
			nosOn = true;
            currentCarControl.ApplyNos(true);
			if(!currentCarControl.grounded && !currentCarControl.wallWalk)
			{
				NetworkRigidbody nR = session.rigidPlayer;
				ConstantForce cf = nR.GetComponent<ConstantForce>();
				if(cf)
				{
					cf.relativeForce = new Vector3(0f, 0f, session.rocketForce.z);
				}
			}
		}
	}
	
	/// <summary>
	/// Can be called when nitrous is not active: it still tells the session and the car, but
	/// reports GameData.NosOff only if NosOn had been reported. Any rocket push on the
	/// ConstantForce is removed.
	/// </summary>
	public void NosOff()
    {
        if (session.rigidPlayer == null)
        {
			return;
		}
		someBoostBool = false;
		NetworkRigidbody nR = session.rigidPlayer;
		nosValue = 0f;
		session.NosOff(nR.sessionId);
		if(nosOn){
			nosOn = false;
			GameData.NosOff();
		}
		ConstantForce cf = nR.GetComponent<ConstantForce>();
		if(cf)
		{
			cf.relativeForce = Vector3.zero;
		}
        currentCarControl.ApplyNos(false);
	}
	
	public void NosRelease()
    {
		// Releasing while boost is still active with an exactly empty tank counts one more charge used.
		if(readyTimeNos == 0 && someBoostBool)
        {
			consumedNos++;
			GameData.NosUsed();
		}
		NosOff();
	}

    /// <summary>
    /// Both drift calls need a player body and also release the throttle.
    /// </summary>
    public void DriftOn()
    {
        if (session.rigidPlayer == null)
        {
            return;
        }
        
        session._DriftOn(session.rigidPlayer.sessionId);
		doAccelerate(false);
	}
	
	public void DriftOff()
    {
		if (session.rigidPlayer == null)
        {
			return;
		}
		session._DriftOff(session.rigidPlayer.sessionId);
		doAccelerate(false);
	}
	
	public void SmokeOff()
	{
		someBoostBoolSmoke = false;
	}

	/// <summary>
	/// Adds smoke charges and refreshes the label, showing 0 rather than a negative count.
	/// </summary>
	public void AddSmoke(int count)
	{
		availableSmoke += count;
		int us = availableSmoke - consumedSmoke;
		if(us<0)
			us = 0;
			
		smokeButton.SetLabel(us);
	}
	
	/// <summary>
	/// Smoke needs a full tank and at least one remaining charge. One charge is spent at once and
	/// the label updates. CarSmoke is added to the car if missing, and then ApplySmoke runs with
	/// smokeTankMax. processSmoke then drains the tank and calls SmokeOff when it is empty.
	/// </summary>
	public void SmokeOn()
	{
			if(readyTimeSmoke < smokeTankMax)
				return;
			
			int us = availableSmoke - consumedSmoke;
			if(us > 0)
			{
				consumedSmoke++;
				GameData.SmokeUsed();
			}
			else return;
			
			us = availableSmoke - consumedSmoke;
			if(us<0)
				us = 0;
				
			smokeButton.SetLabel(us);
	
			elapsedTimeSmoke = 0f;
			someBoostBoolSmoke = true;
			
            CarSmoke carSmoke = CarObject.GetComponent<CarSmoke>();

            if (carSmoke == null)
            {
                carSmoke = CarObject.AddComponent<CarSmoke>();
            }

            carSmoke.ApplySmoke(smokeTankMax);
            smokeButton.InUse();
	}
	
    public ProgressButton effectsButton;
    public progressBarGUI ppGuiEffect;
    private float lastTimeEffect = 0f;
    private float elapsedTimeEffect = 0f;
    public int availableEffect = 0;
    public int consumedEffect = 0;

    private float readyTimeEffect = 5f;
    public float effectTankMax = 5f;
    public float effectDepleteSpeed = 1f;
    public float effectFillSpeed = 1f;

    private bool effectButtonDisabled;
    private bool someBoostBoolEffect;
    private bool effectChildEnabled;
    private UITextureDynamic nosIcon;
    /// <summary>
    /// Name of the effect in use. While it is non-empty, EffectOn refuses to start another, until
    /// EffectOff clears it.
    /// </summary>
    public string effectToUse = string.Empty;

    private void disableEffectButton()
    {
        effectButtonDisabled = true;
        effectChildEnabled = false;
        effectsButton.MakeDisabled();
        ppGuiEffect.progress = 0;
    }

	public void EffectOff()
	{
		someBoostBoolEffect = false;
        effectToUse = string.Empty;
	}
	
	
	/// <summary>
	/// Needs a full tank and no effect already in use. It spends one charge and disables the button
	/// if that was the last one. The effect name is read from EncryptedPlayerPrefs, with TNT as the
	/// default. SetMyEffect and ShowEffect are then sent to this GameObject's components.
	/// </summary>
	public void EffectOn()
	{
			if(readyTimeEffect < effectTankMax)
				return;

        if (string.IsNullOrEmpty(effectToUse) == false)
        {
            Debug.LogError("You already use effect " + effectToUse);
            return;
        }
			
			int us = availableEffect - consumedEffect;
			if(us > 0)
			{
				consumedEffect++;
				GameData.EffectUsed();
				us = availableEffect - consumedEffect;
				if (us <= 0)
				{
					disableEffectButton();
				}
			} else return;
			
			us = availableEffect - consumedEffect;
			if(us<0)
				us = 0;
				
			effectsButton.SetLabel(us);

			elapsedTimeEffect = 0f;
			someBoostBoolEffect = true;

        effectToUse = EncryptedPlayerPrefs.GetString("EffectPrefab", "TNT");

        base.gameObject.SendMessage("SetMyEffect", effectToUse, SendMessageOptions.DontRequireReceiver);
        base.gameObject.SendMessage("ShowEffect", effectToUse, SendMessageOptions.DontRequireReceiver);
			
			effectsButton.InUse();
			effectChildEnabled = false;
	}

    /// <summary>
    /// Switches tractionAxle between 1 and 2 and tells the car OnFourWheel or OnRearWheel. Hazards
    /// go off for 2 and on for 1, and any other value is left unchanged.
    /// </summary>
    public void ToggleAxle()
    {
        if (currentCarSettings.tractionAxle == 1)
        {
            currentCarSettings.tractionAxle = 2;
            if (currentCarObject != null)
            {
                currentCarObject.SendMessage("OnFourWheel", SendMessageOptions.DontRequireReceiver);
            }
            if (currentCarControl != null)
            {
                currentCarControl.hazardsOn = false;
            }
        }
        else if (currentCarSettings.tractionAxle == 2)
        {
            currentCarSettings.tractionAxle = 1;
            if (currentCarObject != null)
            {
                currentCarObject.SendMessage("OnRearWheel", SendMessageOptions.DontRequireReceiver);
            }
            if (currentCarControl != null)
            {
                currentCarControl.hazardsOn = true;
            }
        }
    }

    /// <summary>
    /// Spawns at every SupplySpawnPoint. Only if at least one exists does it record the server
    /// time, hide the icon and disable the button's collider so it cannot be pressed again.
    /// </summary>
    public void ToggleSupply()
    {
        Debug.Log("ToggleSupply clicked");
        SupplySpawnPoint[] sps = FindObjectsOfType<SupplySpawnPoint>();
        if (sps != null && sps.Length > 0)
        {
            for (int i = 0; i < sps.Length; i++)
            {
                sps[i].Spawn();
            }
            lastSupplyUseTime = NetworkLobby.ServerTime;
            PlayerPrefsWrapper.SetString("supply_last_use", lastSupplyUseTime.ToString());
            utiles.enableChildrenByName(supplyButton.transform, false, "icon");
            supplyButton.collider.enabled = false;
            GameData.SupplyUsed();
        }
    }
	
	/// <summary>
	/// Spawns at whichever BallSpawnPoint FindObjectOfType returns, if any.
	/// </summary>
	public void CreateBall()
	{
        Debug.Log("CreateBall clicked");
        BallSpawnPoint bsp = FindObjectOfType<BallSpawnPoint>();
        if (bsp != null)
        {
            bsp.Spawn();
        }
	}

	public void TogglePortal()
	{
        Debug.Log("TogglePortal clicked");
        if (PortalSpawner.instance != null)
        {
            PortalSpawner.instance.InsertPortal();
        }
	}
	
    /// <summary>
    /// Undoes what Start registered: the GameData reference and the gesture handlers.
    /// </summary>
    private void OnDestroy()
    {
        GameData.Current.rInput = null;
        UnregisterInput();
    }

    /// <summary>
    /// Shows add10NosEffect for two seconds of scaled game time.
    /// </summary>
    private IEnumerator _ShowAdd10NosEffect()
    {
        add10NosEffect.SetActive(true);
        yield return new WaitForSeconds(2);
        add10NosEffect.SetActive(false);
    }

    public void ShowAdd10NosEffect()
    {
        StartCoroutine(_ShowAdd10NosEffect());
    }

    /// <summary>
    /// Every handler added here is removed in UnregisterInput, because FingerGestures' static
    /// events would otherwise keep a reference to this component after it is destroyed.
    /// </summary>
    private void RegisterInput()
    {
        FingerGestures.OnFingerSwipe += HandleOnFingerSwipe;
        FingerGestures.OnFingerDown += HandleOnFingerDown;
        FingerGestures.OnFingerUp += HandleOnFingerUp;
    }

    void HandleOnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
    }

    void HandleOnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
    }

    /// <summary>
    /// Gets the angle between two 2d points in radians. The first vector is treated as the center point.
    /// </summary>
    public static float AngleInRad(Vector2 vec1, Vector2 vec2)
    {
        // Measured from the positive x axis and in the range -π..π; for example, from (0,0) to
        // (0,1) gives π/2.
        return Mathf.Atan2(vec2.y - vec1.y, vec2.x - vec1.x);
    }

    /// <summary>
    /// Gets the angle between two 2d points in degrees. The first vector is treated as the center point.
    /// </summary>
    public static float AngleInDeg(Vector2 vec1, Vector2 vec2)
    {
        // Example: from (0,0) to (-1,0) gives 180.
        return AngleInRad(vec1, vec2) * 180 / Mathf.PI;
    }

    private Vector2 fingerDownPos;
    private Vector2 fingerUpPosition;
    public bool isFingerDown;
    public float swipeDistance;
    public float swipeAngle;

    private void HandleOnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
    {
    }

    private void UnregisterInput()
    {
        FingerGestures.OnFingerSwipe -= HandleOnFingerSwipe;
        FingerGestures.OnFingerDown -= HandleOnFingerDown;
        FingerGestures.OnFingerUp -= HandleOnFingerUp;
    }
}
