/*
 * Chooses and starts the game mode for a race scene and toggles pause. Start reads the mode saved
 * under "gameMode" (default "time") and falls back to "time" when "multiplayer" is stored without
 * a Photon connection. It maps that value onto session.mode and calls switchTo, which enables the
 * matching initializer component and shows either the skip-intro or the start-multiplayer button.
 * StartGame later launches the chosen mode and enables controls. TogglePause flips
 * CarMain.gamePaused, freezes time outside multiplayer and pauses the local cars, and PauseGame
 * adds audio, warning and GUI changes on top of it.
 */
using UnityEngine;
 

public class SetGameMode : MonoBehaviour
{
	private static SetGameMode _instance;
	/// <summary>
	/// Looks the instance up on first use and caches it. It stays null if no SetGameMode exists,
	/// and a destroyed instance compares equal to null, so it is searched for again.
	/// </summary>
	public static SetGameMode instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(SetGameMode)) as SetGameMode;
			}
			return _instance;
		}
	}
	private InitializeFreeMode freeModeScript;
	private InitializeMultiplayerTimeTrialMode multiplayerModeScript;
	private InitializeSystem pathModeScript;
	private InitializeTimeTrialMode timetrialModeScript;
	private RelayGUIInput relayGUIScript;

	public UIImageButton skipIntroButton;
	public UIImageButton startMultButton;
	
	private GameSession session;

	void Awake()
	{
		// Time scale is reset on load and on destroy so a pause that set it to 0 does not carry
		// into the next scene; DirectorTimeScale is the value TogglePause restores on resume.
		Time.timeScale = 1;
		Settings.DirectorTimeScale = 1f;
	}
	
	void OnDestroy(){
		Time.timeScale = 1;
	}
	
	void Start ()
	{
		session = GameSession.Instance;
		freeModeScript = GetComponent<InitializeFreeMode>();
		multiplayerModeScript = GetComponent<InitializeMultiplayerTimeTrialMode>();
		pathModeScript = GetComponent<InitializeSystem>();
		timetrialModeScript = GetComponent<InitializeTimeTrialMode>();
		relayGUIScript = GetComponent<RelayGUIInput>();
	
		string gameLogicType = PlayerPrefsWrapper.GetString("gameMode", "time"); 
		if(!PhotonNetwork.connected && gameLogicType=="multiplayer")
		{
			gameLogicType = "time";
		}
		Debug.Log("gameLogicType: "+gameLogicType);
		if(gameLogicType == "free")
		{
			session.mode = GameSession.Mode.SingleFree;
		}
		else if(gameLogicType == "time")
		{
			session.mode = GameSession.Mode.SingleBFG;
		}
		else if(gameLogicType == "path")
		{
			// "path" and unknown values only log an error and leave session.mode unchanged, so
			// switchTo acts on whatever mode the session already held.
			Debug.LogError("Is this used???");
		}
		else if(gameLogicType == "multiplayer")
		{
			session.mode = GameSession.Mode.Multiplayer;
		}
        else if(gameLogicType == "singleAI")
        {
            session.mode = GameSession.Mode.SingleAI;
        }
        else
        {
			Debug.LogError("unknown mode "+gameLogicType);
        }

        switchTo(session.mode);
        
        // update reference to main camera (for DistotionCamera)

		GameObject mainCamRef = GameObject.Find("MainCamera");

		// Distortion and reflection cameras, if present, are pointed at the camera of the object
		// named MainCamera.
		DistortionMobileCamera distCam = FindObjectOfType<DistortionMobileCamera>();
		if(distCam)
		{
			distCam.mainCamera = mainCamRef.camera;
		}

		ReflectionCamera reflCam = FindObjectOfType<ReflectionCamera>();
		if(reflCam )
		{
			reflCam.currentCamera = mainCamRef.camera;
		}
	}
	
	public void switchTo(GameSession.Mode gm)
	{
		switch(gm)
		{
			case GameSession.Mode.SingleBFG:
					setTimetrialMode();
				break;
			case GameSession.Mode.SingleFree:
					setFreeMode();
				break;
			case GameSession.Mode.SingleAI:
					// AI mode enables no initializer here; StartGame runs session.StartAIMode
					// instead.
					skipIntroButton.gameObject.SetActiveRecursively(true);
				    startMultButton.gameObject.SetActiveRecursively(false);
				break;
			case GameSession.Mode.Multiplayer:
					setMultiplayerMode();
				break;
			default:
				Debug.LogError("unknown mode "+gm);
				break;
		}
	}
	
	public void setFreeMode()
	{
		freeModeScript.enabled = true;
		skipIntroButton.gameObject.SetActiveRecursively(true);
		startMultButton.gameObject.SetActiveRecursively(false);
	}
	
	public void setTimetrialMode()
	{
		timetrialModeScript.enabled = true;
		skipIntroButton.gameObject.SetActiveRecursively(true);
		startMultButton.gameObject.SetActiveRecursively(false);
	}
	
	public void setMultiplayerMode()
	{
		multiplayerModeScript.enabled = true;
		skipIntroButton.gameObject.SetActiveRecursively(false);
		startMultButton.gameObject.SetActive(true);
		
		// Only the master client sends PreStartMultiplayerMode; SendMessage with default options
		// expects a receiver on this object.
		if(PhotonNetwork.isMasterClient)
		{
			gameObject.SendMessage("PreStartMultiplayerMode");
		}
	}
	
	/// <summary>
	/// switchTo has no path case, so it never calls this method.
	/// </summary>
	public void setPathMode()
	{
		skipIntroButton.gameObject.SetActiveRecursively(true);
		startMultButton.gameObject.SetActiveRecursively(false);
		
		pathModeScript.enabled = true;
	}
	
	public void StartGame()
	{
		// Free and AI modes run as coroutines on this component, so deactivating or destroying
		// this object stops them; the other modes are plain calls.
		switch(session.mode)
		{
			case GameSession.Mode.SingleFree:
				StartCoroutine(freeModeScript.StartFreeMode());
				break;
			case GameSession.Mode.SingleBFG:
				timetrialModeScript.StartTimetrialMode();
				break;
            case GameSession.Mode.SingleAI:
                StartCoroutine(session.StartAIMode());
                break;
			case GameSession.Mode.Multiplayer:
				multiplayerModeScript.StartMultiplayerMode();
				break;
			default:
				Debug.LogError("=================== unknow game mode");
				break;
		}
		
		// Controls are enabled for every mode, including an unknown one.
		relayGUIScript.enableControls = true;
		skipIntroButton.gameObject.SetActiveRecursively(false);
	}

	public bool IsGamePaused()
	{
		CarMain car = gameObject.GetComponent<CarMain>();
		if( car )
		{
			// Reads the pause flag from a CarMain on this same object; without one the game never
			// counts as paused.
			return car.gamePaused;
		}
		return false;
	}

	public bool TogglePause()
	{
		// Outside multiplayer, pausing is refused while preventPauseBeforeReplay is set, and false
		// is returned with nothing changed.
		if (session != null && 
		    session.mode != GameSession.Mode.Multiplayer && 
		    session.preventPauseBeforeReplay)
		{
			return false;
		}

		//making sure director mode is off
		if(Director.instance != null && RelayGUIInput.instance != null)
			RelayGUIInput.instance.ToggleDirectorMode();

		bool paused = false;	

        CarMain car = gameObject.GetComponent<CarMain>();
        if (car != null)
        {
            if (!car.gamePaused)
            {
                paused = true;
                car.gamePaused = true;
                car.isSlowMo = false;
				
                // Time.timeScale is changed only outside multiplayer; in every mode only cars with
                // IsMine are paused.
                if (session.mode != GameSession.Mode.Multiplayer)
                    Time.timeScale = 0;
				
				if (session.mode != GameSession.Mode.Multiplayer)
				{
					if (RelayGUIInput.instance != null)
						RelayGUIInput.instance.ToggleSlowMo();
				}
				
                for (int i = 0; i < session.cars.Count; i++)
                {
        			if(session.cars[i].IsMine)
        			{
            			session.cars[i].Pause();
        			}
                }
            }
            else
            {
                paused = false;
                car.gamePaused = false;
                car.isSlowMo = false;
                if (session.mode != GameSession.Mode.Multiplayer)
                    Time.timeScale = Settings.DirectorTimeScale;
                if (RelayGUIInput.instance != null)
                    RelayGUIInput.instance.slowmoButton.MakeEnabled();

                for (int i = 0; i < session.cars.Count; i++)
                {
        			if(session.cars[i].IsMine)
        			{
            			session.cars[i].Resume();
        			}
                }
            }


            if (GUIManager.instance != null)
            {
                GUIManager.instance.ShowHidePauseMenu(car.gamePaused);
            }
        }
		
		// True means the game is now paused; false covers a resume, a blocked pause and a missing
		// CarMain.
		return paused;
	}
	
	
	private void PauseGame()
	{
		bool paused = TogglePause();
		//toggle audio listen

        if (GameSession.Instance != null)
        {
            // The AudioListener is taken from the main camera's grandparent and stays disabled
            // while paused.
            UnityEngine.AudioListener listener = GameSession.Instance.mainCamera.transform.parent.parent.GetComponent<UnityEngine.AudioListener>();
            if (listener != null)
            {
                listener.enabled = !paused;
            }
        }

        if(paused)
        {
            session.StopWarning();
        }

		//toggle gui
		if(session.mode != GameSession.Mode.Multiplayer &&
		   BFGManager.Instance != null)
		{
			// Outside multiplayer, BFGManager's GUI is hidden during a pause and shown again on
			// resume.
			if(paused)
			{
				BFGManager.Instance.HideGUI();
			}
			else
			{
				BFGManager.Instance.ShowGUI();
			}
		}
		
		if(RelayGUIInput.instance != null)
			RelayGUIInput.instance.NosOff();
		
	}
}
