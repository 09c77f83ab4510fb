using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using GoogleMobileAds.Api;
using UnityEngine;
using Random = UnityEngine.Random;

public class InitializeMultiplayerTimeTrialMode : Photon.MonoBehaviour
{
	private static InitializeMultiplayerTimeTrialMode _instance;
	internal GameSession session;

	#region variables

	public float coneSpawnRadius = 50.0f;
	public float raceTimerDistance = 20f;
	public TimedObject donutGui;
	public TimedObject wheelieGui;
	private ConeSpreeManager coneSpree;
	private int coneSpreeCount;
	public Transform spawnPosition;
	public LookAtTarget[] laserLookAtTarget;
	public int DefaultTime = 1000;
	public string current_body_model;
	public LookAtTheTarget smLookAt;
	public GameObject targetFSMObject;
	public GameObject[] conePrefab;
	private List<int> coneOwnedByList = new List<int>();
	public GameObject nextCone;
	private int currentConeIndex;
	public Transform coneSpawnPoint;
	public GameObject raceTimer;
	private int totalGameTime = 300;
	private float lastTime;
	private float startTime;
	public UILabel timeLeftLabel;
	public GameObject timeIcon;
	public GameObject coneIcon;
	public UILabel countLabel;
	public UILabel highScoreLabel;
	public UILabel winnerLabel;
	public UILabel totalTimeLabel;
	private float totalTime;
	public GameObject gameOverWindow;
	public UILabel difficultyLabel;
	public UIImageButton continueButton;
	public UIImageButton startMultButton;
	public UIAnchor rankObject;
	public UIAnchor rankObject2;
	public UIAnchor teamScoreObject;
	public UIAnchor rankObjectRally;
	public UIImageButton restartButton;
	public UIImageButton exitButton;
	public UIImageButton freeNosButton;
	public UILabel restartCountdown;
	public GameObject resultLikeButton;
	public bool IamAIPlayer = false;
	public NetworkLobby netLobby;
	public GameObject ShatterScreen;
	private GameObject carSpawnArea;
	private bool carSpawned = false;
	CarMain carMain;
	private int restartCounter = 11;
	private GameObject Sunny;
	public GameObject[] footballTutorials;
	public GameObject[] multiTutorials;
	public GameObject[] freeModeTutorials;
	public GameObject[] spectatorTutorials;
	private int multiIndex;
	private LookAtTarget[] allLasers;
	private GUIManager gm;
	private bool gameStarted;
	[HideInInspector]
	public bool isFreeMode=false;
	public bool isWatcher = false;
	List<FootballGoal> goals;
	private float updateTeamsElapsed = 2.0f;
	private float updatePingElapsed = 5.0f;

	[HideInInspector]
	public bool exitProperly = false;
	private bool hasFalconSit = false;
	private bool hasTigerHit = false;
	public bool isProMode = false;

	private RelayGUIInput rlInput;

	private bool alreadyFixedAndStarted=false;

	private float lastSubmitTime;

	private GameObject preloadedEffect;
	private GameObject effectIns;
	private string effectToShow;
	private bool roomStopped;
	private float lastBulbTaken;
	private float lastHatHit;
	private float lastSnowmanHit;
	private float lastEagleSit;
	private float lastTigerHits;
	private float lastDonut;
	private float lastGoalScore;
	private float watcherTime;
	private int lastTimrLeft;
	private float lastTimeLeftChange;
	private int masterClientTimeLeft;
	private bool halfTime;
	private PhotonPlayer winnerPlayer;
	private bool statsRegistered;
	private int bulbCount;
    private bool autoRestartStarted;
	private bool isRestarting;
	private GameObject createdByRPC;

	#endregion
	#region stuff

	public static InitializeMultiplayerTimeTrialMode instance
	{
		get
		{
			if ( _instance == null ) {
				_instance = FindObjectOfType<InitializeMultiplayerTimeTrialMode>();
			}

			return _instance;
		}
	}

	private void SetDirty()
	{
    }

    private void OnValidate()
    {
        if( coneSpawnPoint == null ) {
            var po = GameObject.Find("coneSpawnPoint");
            if ( po ) {
                coneSpawnPoint = po.transform;
                SetDirty();
            }
        }
    }

    private void Awake()
	{
		_instance = this;
        OnValidate();
        if ( PhotonNetwork.room == null ) {
			return;
		}

		var gameMode = PlayerPrefsWrapper.GetString("gameMode", "time");
		if ( gameMode != "multiplayer" ) {
			return;
		}

		if ( photonView == null ) {
			gameObject.AddComponent<PhotonView>();
		}

		photonView.viewID = 2;
		photonView.group = 10;

		if ( PhotonNetwork.room.customProperties.ContainsKey("RoomType") ) {
			var roomType = (string)PhotonNetwork.room.customProperties["RoomType"];
			isFreeMode = (roomType == "Free") ? true : false;
		}

		if ( !isFreeMode ) {
			if ( nextCone == null ) {
				nextCone = Instantiate(
					conePrefab[currentConeIndex],
					Vector3.zero,
					Quaternion.Euler(-90, 0, 0)) as GameObject;
			}
			hideCone();
		}

		var directorBtn = GameObject.Find("Director Button");
		if ( directorBtn ) {
			directorBtn.SetActive(false);
		}

		StartCoroutine(refreshSupply());

	    if (restartButton == null) {
	        restartButton = ScoreCard.Instance.restartButton;
	    }
        if (exitButton == null) {
	        exitButton = ScoreCard.Instance.exitButton;
	    }
        if (freeNosButton == null) {
	        freeNosButton = ScoreCard.Instance.freeNosButton;
	    }
	}

	private void hideCone()
	{
		var renderers = nextCone.GetComponentsInChildren<Renderer>();
		foreach ( var r in renderers ) {
			r.enabled = false;
		}

		nextCone.renderer.enabled = false;
		nextCone.collider.enabled = false;
	}

	private void showCone()
	{
		var renderers = nextCone.GetComponentsInChildren<Renderer>();
		foreach ( var r in renderers ) {
			r.enabled = true;
		}

		nextCone.renderer.enabled = true;
		nextCone.collider.enabled = true;
	}

	private void SpawnRaceTimer()
	{
		if ( !isFreeMode ) {
			return;
		}
		var raceTimerObj = utiles.findChildByName(session.playerCar, "RaceTimer", false);
		if ( raceTimerObj != null ) {
			return;
		}
		photonView.RPC("SpawRaceTimerOnline", PhotonTargets.All, session.rigidPlayer.playerId);
	}

	/// <summary>
	/// RPC call to spawn raceTimer on online car
	/// </summary>
	/// <param name="playerId"></param>
	[PunRPC]
	private void SpawRaceTimerOnline(string playerId)
	{
		if ( raceTimer == null ) {
			raceTimer = (GameObject)Resources.Load("RaceTimer", typeof(GameObject));
		}

		var rigidbody = session.cars.Find(x => x.playerId.Equals(playerId));

		var spawnedTimer = (GameObject)Instantiate(raceTimer);
		spawnedTimer.name = "RaceTimer";
		spawnedTimer.transform.SetParent(rigidbody.gameObject.transform);
		spawnedTimer.transform.localPosition = new Vector3(0, 0, raceTimerDistance);
		spawnedTimer.transform.localScale = Vector3.one;
		spawnedTimer.transform.localRotation = Quaternion.identity;
	}

	private void OnEnable()
	{
	}

	private void InitCar()
	{
		StartCoroutine(spawnCar());
	}

	#endregion
	#region code


	/// Get Random car Spawn position
	/// <returns>return car spawn</returns>
	private Vector3 randomCarPos()
	{
		bool colliding = true;
		Vector3 pos = Vector3.zero;
		int retry = 0;
		while ( colliding ) {
			retry++;
			if ( retry > 100 ) {
				Debug.LogError("Too many tries to find suitable car position");
				break;
			}
			pos = coneSpawnPoint.position;
			pos.x += Random.Range(-coneSpawnRadius, coneSpawnRadius);
			pos.z += Random.Range(-coneSpawnRadius, coneSpawnRadius);
			colliding = false;

			//Look for carSpawnArea
			if ( carSpawnArea != null ) {
				var ray = new Ray(pos + Vector3.up, coneSpawnPoint.TransformDirection(Vector3.down));
				Debug.DrawRay(ray.origin, ray.direction * 30, Color.red, 5f);
				int layermask = LayerMask.NameToLayer("carSpawnArea");
				var hit = new RaycastHit();
				Physics.Raycast(ray, out hit, 30f, 1 << layermask);
				if ( hit.collider != null ) {
					pos = hit.point;
				} else {
					colliding = true;
					continue;
				}
			}

			for ( int i = 0; i < session.cars.Count; i++ ) {
				float dist = (session.cars[i].transform.position - pos).magnitude;
				if ( dist < 15f ) {
					colliding = true;
					break;
				}
			}
		}

		return pos;
	}

	IEnumerator UpdateLeaderboardAfterWhile()
	{
		yield return new WaitForSeconds(0.5f);
		UpdateLeaderboard();
	}

	void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{
		Debug.Log("???? OnPhotonPlayerPropertiesChanged ???????");
	}

	void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
		Debug.Log("?????? OnPhotonCustomRoomPropertiesChanged ???????");
	}

	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		updateRoomPlayersIDs();
		if ( FootballGameController.Instance != null ) {
			session.updateTeamRank();
		}
		StartCoroutine(_OnPhotonPlayerConnected(player));


		var allPlayers = new List<PhotonPlayer>(PhotonNetwork.playerList);
		allPlayers.Add(player);

		if ( PhotonNetwork.isMasterClient ) {
			var roomProperty = new ExitGames.Client.Photon.Hashtable();
			NetworkLobby.calculateRoomProperties(ref roomProperty);
			PhotonNetwork.room.SetCustomProperties(roomProperty, null, NetworkLobby.UseWebRooms);
		}
	}

	IEnumerator _OnPhotonPlayerConnected(PhotonPlayer player)
	{
		StartCoroutine("UpdateLeaderboardAfterWhile");
		if ( PhotonNetwork.player == PhotonNetwork.masterClient ) {
			for ( int i = 0; i < PhotonNetwork.playerList.Length; i++ ) {
				if ( isFreeMode ) {
					double rallytime = 0;
					if ( PhotonNetwork.playerList[i].customProperties.ContainsKey("rallytime") ) {
						rallytime = (double)PhotonNetwork.playerList[i].customProperties["rallytime"];
					}
					photonView.RPC("updateRallyTime", player, PhotonNetwork.playerList[i], rallytime);
				} else {
					int score = 0;
					if ( PhotonNetwork.playerList[i].customProperties.ContainsKey("score") ) {
						score = (int)PhotonNetwork.playerList[i].customProperties["score"];
					}
					photonView.RPC("updateScore", player, PhotonNetwork.playerList[i], PhotonNetwork.playerList[i].name, score);
				}
			}


			while ( nextCone == null || !nextCone.renderer.enabled ) {
				yield return new WaitForSeconds(1);
			}


			Vector3 pointOnMesh = nextCone.transform.position;
			Vector3 pointOnMeshNormal = coneSpawnPoint.up;

			if ( !isFreeMode ) {
				photonView.RPC("SpawnConeMP", player, pointOnMesh, pointOnMeshNormal);
			}
		}
	}

	private void updateRoomPlayersIDs()
	{
		if ( PhotonNetwork.isMasterClient ) {
			var roomProperty = new ExitGames.Client.Photon.Hashtable();
			for ( int i = 0; i < PhotonNetwork.room.maxPlayers; i++ ) {
				roomProperty["pid" + (i + 1)] = i < PhotonNetwork.playerList.Length ? PhotonNetwork.playerList[i].customProperties["ID"] : "null";
			}
			PhotonNetwork.room.SetCustomProperties(roomProperty, null, NetworkLobby.UseWebRooms);
		}
	}

	private void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		updateRoomPlayersIDs();
		UpdateLeaderboard();
		if ( PhotonNetwork.isMasterClient ) {
			var tmp = new ExitGames.Client.Photon.Hashtable();
			NetworkLobby.calculateRoomProperties(ref tmp);
			PhotonNetwork.room.SetCustomProperties(tmp, null, NetworkLobby.UseWebRooms);

			//Check if all players are watchers, in which case close room to free up space
			bool onlyWatchers = true;
			for ( int i = 0; i < PhotonNetwork.playerList.Length; i++ ) {
				var p = PhotonNetwork.playerList[i];
				if ( !p.customProperties.ContainsKey("watcher") ||
					!(bool)p.customProperties["watcher"] ) {
					onlyWatchers = false;
					break;
				}
			}

			if ( onlyWatchers ) {
				for ( int i = 0; i < PhotonNetwork.playerList.Length; i++ ) {
					var p = PhotonNetwork.playerList[i];
					PhotonNetwork.CloseConnection(p);
				}
			}
		}
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}


	[PunRPC]
	private void giveMeMyId(PhotonPlayer player)
	{
		if ( PhotonNetwork.player != player ) {
			photonView.RPC("yourIdIs", player, PhotonNetwork.playerList.Length);
		} else {
			yourIdIs(PhotonNetwork.playerList.Length);
		}
	}

	private void yourIdIs(int id)
	{
		var pos = randomCarPos();
		var forward = coneSpawnPoint.position - pos;
		forward.y = 0;
		forward.Normalize();
		StartCoroutine(spawnCar());
	}
	#endregion
	#region carStuff.

	private IEnumerator spawnCar()
	{
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
		if ( current_body_model == "Lowrider" ) {
			var rd = FindObjectOfType<RadioChanger>();
			if ( rd ) {
				rd.LoadSong("StillDR");
			}
		}
		Debug.Log("current_body_model: " + current_body_model);
		
		if ( IamAIPlayer ) {
			current_body_model = "AICars/AI" + current_body_model;
		}

		var req = Resources.LoadAsync(current_body_model);
		yield return req;
		var model = req.asset as GameObject;

		if ( session.PlayerCar != null ) {
			Destroy(session.PlayerCar);
		}

		var pos = Vector3.zero;
		var rot = Quaternion.identity;

		if ( NetworkLobby.IsMultiplayer() ) {
			if ( NetworkLobby.EnableMultiplayerFixV0 ) {
				PhotonNetwork.isMessageQueueRunning = true;
				PhotonNetwork.SetReceivingEnabled(10, true);
				PhotonNetwork.SetSendingEnabled(10, true);
				var viewID = PhotonNetwork.AllocateViewID();
				var ballViewId = PhotonNetwork.AllocateViewID();

				string name = PlayerPrefsWrapper.GetString("playerName");
				string country = PlayerPrefsWrapper.GetString("car_CountryCode");
				if ( string.IsNullOrEmpty(country) ) {
					country = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);
				}

				string body_texture = DriverCustomizer.DriverBodyTexture;
				string helmet_texture = PlayerPrefsWrapper.GetString("driver_helmet_texture", "standardhelmet");
				string selectedCar = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
				string playerImage = PlayerPrefsWrapper.GetString("playerImage", string.Empty);
				string primaryColor = PlayerPrefsWrapper.GetString(selectedCar + "_color_primary");
				string secondaryColor = PlayerPrefsWrapper.GetString(selectedCar + "_color_secondary");

				session.LastCreatedBallId++;
				session.CreateBall(null, session.LastCreatedBallId, true, ballViewId);
				photonView.RPC("InstantiateBallRpc", PhotonTargets.OthersBuffered, PhotonNetwork.player, ballViewId);

				while (!PhotonNetwork.player.customProperties.ContainsKey("FootballTeam"))
				{
					yield return new WaitForSeconds(0.1f);
				}
				carSpawnArea = GameObject.Find("CarSpawnArea");
				if(session.GetFootballCarPos(out pos, out rot))
				{

				}
				else
				{
					pos.x = Random.Range(-20f, 20f);
					pos.z = Random.Range(-20f, 20f);
					var dir = FootballGameController.Instance.CenterSpawn.position - pos;
					var forward = dir.normalized;
					rot = Quaternion.LookRotation(forward, Vector3.up);
				}
				

				session.myTeam = (FootballTeam)(int)PhotonNetwork.player.customProperties["FootballTeam"];
				string flag_texture = "Red";
				if (session.myTeam == FootballTeam.Blue)
				{
					flag_texture = "Blue";
				}
				string key = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
				string data = PlayerPrefsWrapper.GetString(key + "_projector");
				Debug.Log("your Team is " + session.myTeam);

				session.LastCreatedCarId++;
				session.CreateCar(PhotonNetwork.player, session.LastCreatedCarId, true, name, country, viewID, current_body_model,
				pos, rot, NumberPlateSetter.player_Area_plate, NumberPlateSetter.player_code_plate,
				NumberPlateSetter.player_number_plate, flag_texture, selectedCar, playerImage, data);

				// Wait until the car is actually instantiated
				while (session.playerCar == null)
					yield return new WaitForSeconds(0.05f);

				Time.timeScale = 1;

				if ( GoalMarker.instance != null ) {
					GoalMarker.instance.targetToFollow = session.myBall.transform;
				}

				if ( FootballGameController.Instance != null ) {
					while ( !PhotonNetwork.player.customProperties.ContainsKey("FootballTeam") ) {
						yield return null;
					}

					yield return new WaitForSeconds(1);

					if ( session.GetFootballCarPos(out pos, out rot) ) {
						session.rigidPlayer.Teleport(pos, rot);
					}
				}

				var bodyTextures = session.PlayerCar.GetComponentsInChildren<SetTextureFromPlayerPref>();
				string texturesInfo = string.Empty;
				for ( int i = 0; i < bodyTextures.Length; i++ ) {
					var bodyTexture = bodyTextures[i];
					if ( bodyTexture ) {
						texturesInfo += bodyTexture.tex + "=" + i + ";";
					}
				}
				photonView.RPC("InstantiateRpc", PhotonTargets.OthersBuffered, PhotonNetwork.player, session.rigidPlayer.name, country, viewID, current_body_model,
					pos, rot, NumberPlateSetter.player_Area_plate, NumberPlateSetter.player_code_plate,
					NumberPlateSetter.player_number_plate, flag_texture, selectedCar, playerImage, data);

			} else {
				session.PlayerCar = PhotonNetwork.Instantiate(current_body_model, pos, rot, 10);

				if ( session.PlayerCar == null ) {
					Debug.LogError("Can not Instantiate " + current_body_model);
				}
			}

			session.rigidPlayer = session.PlayerCar.GetComponent<NetworkRigidbody>();
			session.rigidPlayer.IsMultiplayer = true;
			session.rigidPlayer.IsPlayer = true;
			StartCoroutine(session.rigidPlayer.SetMultiplayerInfo());
		} else {
			session.PlayerCar = (GameObject)Instantiate(model, pos, rot);
			session.rigidPlayer = session.PlayerCar.GetComponent<NetworkRigidbody>();
			session.rigidPlayer.IsPlayer = true;
			session.rigidPlayer.IsMultiplayer = false;
		}

		// Set up NOS tank
		var availableNos = PlayerPrefsWrapper.GetInt("NOS");
		var consumedNos = PlayerPrefsWrapper.GetInt("ConsumedNos");
		var nosLeft = availableNos - consumedNos;
		if ( nosLeft > 0 ) {
			var nosTank = utiles.findChildByName(session.PlayerCar, "nostank", false);
			if ( nosTank != null ) {
				req = Resources.LoadAsync("NOS_kit", typeof(GameObject));
				yield return req;

				var nosModel = req.asset as GameObject;

				if ( nosModel != null ) {
					GameObject nosGo = Instantiate(nosModel) as GameObject;
					nosGo.transform.parent = nosTank.transform;
					nosGo.transform.localPosition = nosModel.transform.localPosition;
					nosGo.transform.localScale = nosModel.transform.localScale;
					nosGo.transform.localRotation = nosModel.transform.localRotation;
				}
			}
		}


		var carAnim = session.PlayerCar.GetComponentInChildren<CarAnimations>();
		if ( carAnim ) {
			carAnim.StartAnimation();
		}


		//
		// Add any components we need for our scripts
		//

		session.airTime = session.PlayerCar.GetComponent<Airborne>();
		if ( session.airTime == null ) {
			session.airTime = session.PlayerCar.AddComponent<Airborne>();
		}

		session.wheelieTime = session.PlayerCar.GetComponent<WheelieTime>();
		if ( session.wheelieTime == null ) {
			session.wheelieTime = session.PlayerCar.AddComponent<WheelieTime>();
		}

		session.detectDonut = session.PlayerCar.GetComponent<DetectDonut>();
		if ( session.detectDonut == null ) {
			session.detectDonut = session.PlayerCar.AddComponent<DetectDonut>();
		}

		var driftBehaviour = PlayerPrefsWrapper.GetString("DriftBehaviour");
		if ( driftBehaviour == "true" ) {
			session.PlayerCar.AddComponent<DriftBehaviour>();
		}

		//
		// Neon stuff
		//

		var neon = session.PlayerCar.transform.FindChild("Neon");
		if ( neon != null && neon.light != null ) {
			var color = new Color();
			color.a = PlayerPrefsWrapper.GetFloat("NeonColor_a", 1.0f);
			color.r = PlayerPrefsWrapper.GetFloat("NeonColor_r", 1.0f);
			color.g = PlayerPrefsWrapper.GetFloat("NeonColor_g", 1.0f);
			color.b = PlayerPrefsWrapper.GetFloat("NeonColor_b", 1.0f);
		}

		init();
		carSpawned = true;
	}

	private void init()
	{
		carMain = (CarMain)GetComponent("CarMain");
		var carControl = session.PlayerCar.GetComponent<CarControl>();

		carMain.Cars[0] = carControl;
		carMain.DisableCar(carMain.Cars[0]);
		carMain.SelectCar(carMain.Cars[0]);

		if ( rlInput == null ) {
			rlInput = GetComponent<RelayGUIInput>();
		}
		rlInput.callStart();
		rlInput.enabled = !IamAIPlayer;

		//axle button stuffs
		if ( session.axleSupport == null ) {
			session.axleSupport = session.PlayerCar.GetComponent<AxleSupport>();
		}
		if ( session.axleSupport != null ) {
			if ( RelayGUIInput.instance != null ) {
				RelayGUIInput.instance.axleButton.SetActive(true);
				RelayGUIInput.instance.ToggleAxle();
			}
		} else {
			if ( RelayGUIInput.instance != null ) {
				RelayGUIInput.instance.axleButton.SetActive(false);
			}
		}

		//police siren stuffs
		if ( session.policeSiren == null ) {
			session.policeSiren = session.PlayerCar.GetComponent<PoliceSiren>();
		}
		if ( session.policeSiren != null ) {
			if ( RelayGUIInput.instance != null ) {
				RelayGUIInput.instance.sirenButton.SetActive(true);
			}
		} else {
			if ( RelayGUIInput.instance != null ) {
				RelayGUIInput.instance.sirenButton.SetActive(false);
			}
		}

		//target main script
		foreach ( var lookAt in laserLookAtTarget ) {
			if ( lookAt ) {
				lookAt.target = session.PlayerCar.transform;
			}
		}

		//code to set highest score value in top
		var highScoreKey = Application.loadedLevelName + "_Score";
		var highScoreValue = PlayerPrefsWrapper.GetInt(highScoreKey, 0);
		highScoreLabel.text = "Highest Score: " + highScoreValue;

		if ( smLookAt == null ) {
			smLookAt = GameObject.Find("MainCamera").GetComponent<LookAtTheTarget>();
		}

		if ( !session.isGameOver ) {
			ResetTimer();
		}
	}

	#endregion


	void InitCameraFlyBy()
	{
		var pmProxy = FindObjectOfType<PlayMakerProxy>();
		if ( pmProxy == null ) {
			return;
		}
		pmProxy.storePlayerCar = session.PlayerCar;
		var carAnim = session.PlayerCar.GetComponentInChildren<CarAnimations>();
		if ( carAnim != null ) {
			pmProxy.AnimationObject = carAnim.gameObject;
		}
		pmProxy.StartFlyBy();
	}

	void Start()
	{
		if ( !enabled ) {
			return;
		}

		session = GameSession.Instance;

		if ( Sunny == null ) {
			Sunny = GameObject.Find("Sun");
		}
		if ( Sunny != null ) {
			Sunny.light.enabled = false;
		}
		var tyres = GameObject.Find("Tyres");
		if ( tyres != null ) {
			tyres.SetActive(false);
		}

		var lasersObj = GameObject.Find("Laser");
		if ( lasersObj != null ) {
			allLasers = lasersObj.GetComponentsInChildren<LookAtTarget>(true);
		}

		coneSpree = (ConeSpreeManager)FindObjectOfType(typeof(ConeSpreeManager));


		netLobby = NetworkLobby.Instance;

#if UNITY_EDITOR
		if ( PhotonNetwork.networkingPeer.DebugOut == DebugLevel.OFF ) {
			PhotonNetwork.networkingPeer.DebugOut = DebugLevel.INFO;
		}
#endif
		if ( PhotonNetwork.player.customProperties.ContainsKey("watcher") ) {
			isWatcher = (bool)PhotonNetwork.player.customProperties["watcher"];
			PlayMakerProxy.Instance.isWatcher = isWatcher;
			ChatManager.showChat = true;
		}

		if ( !isWatcher ) {
			InitCar();
		} else {
			if ( NetworkLobby.EnableMultiplayerFixV0 ) {
				PhotonNetwork.isMessageQueueRunning = true;
				PhotonNetwork.SetReceivingEnabled(10, true);
				PhotonNetwork.SetSendingEnabled(10, true);
			}

			if ( !session.isGameOver ) {
				ResetTimer();
			}
		}

		var cars = GameObject.Find("Cars");
		if ( cars != null ) {
			Destroy(cars);
		}

		var pm = PlayMakerProxy.Instance;
		if ( pm != null && pm.everyPlayButton == null ) {
			pm.everyPlayButton = GameObject.Find("EveryPlay Button");
		}
		if ( pm != null ) {
			if ( pm.pauseButton != null ) {
				pm.pauseButton.SetActive(false);
			}
			if ( pm.directorButton != null ) {
				pm.directorButton.SetActive(false);
			}
			if ( pm.everyPlayButton != null ) {
				pm.everyPlayButton.SetActive(false);
			}
		}

		if ( PhotonNetwork.connected ) {
			if ( !PhotonNetwork.masterClient.customProperties.ContainsKey("gameIsPlaying") ) {
				PhotonNetwork.masterClient.customProperties["gameIsPlaying"] = true;
			}

			if ( PhotonNetwork.room.customProperties.ContainsKey("RoomType") ) {
				var roomType = (string)PhotonNetwork.room.customProperties["RoomType"];
				isFreeMode = (roomType == "Free") ? true : false;
			}

			gameStarted = true;
			if ( (bool)PhotonNetwork.masterClient.customProperties["gameIsPlaying"] ) {
				StartCoroutine(fixCameraAndStart());
			}
		}

		if ( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer ) {
			if ( isFreeMode ) {
				if ( AdManager.IsBannerAdAvailable(AdPosition.Top) && AdManager.ShouldShowAds() ) {
					Invoke("ShowBannerAd", 5);
					if ( GUIManager.instance != null ) {
						GUIManager.instance.OnAdOpen();
					}
				} else {
					if ( GUIManager.instance != null ) {
						GUIManager.instance.OnAdClose();
					}
				}
			}
		}
		StartCoroutine(NetworkLobby.getMyCountry());

		if ( rankObject != null ) {
			rankObject.gameObject.SetActive(false);
		}
		if ( rankObject2 != null ) {
			rankObject2.gameObject.SetActive(false);
		}
		if ( rankObjectRally != null ) {
			rankObjectRally.gameObject.SetActive(false);
		}
		var isClubEvent = bool.Parse(PlayerPrefsWrapper.GetString("ClubEvent", "false"));
		GameData.SessionStarted(session.mode, SessionV0.GameDifficulty.None);

		gm = FindObjectOfType<GUIManager>();
		if ( gm ) {
			gm.showGUI(false);
		}

		if ( isFreeMode ) {
			var freemodeTuts = PlayerPrefsWrapper.GetInt("TutorialFreeMulti", 0);
			if ( freemodeTuts != 1 ) {
				if ( freeModeTutorials.Length > 0 ) {
					multiIndex = Random.Range(0, freeModeTutorials.Length);
					freeModeTutorials[multiIndex].SetActive(true);
				}
			} else {
				startMultButton.gameObject.SetActive(false);
				//disable pause button and effetc button
				if ( RelayGUIInput.instance != null ) {
					RelayGUIInput.instance.effectsButton.gameObject.SetActive(false);
				}
				if ( GUIManager.instance != null ) {
					GUIManager.instance.EnableChat();
				}
			}
		} else {
			if ( isWatcher ) {
				var watcherTuts = PlayerPrefsWrapper.GetInt("TutorialWatcherMulti", 0);
				if ( watcherTuts != 1 ) {
					if ( spectatorTutorials.Length > 0 ) {
						multiIndex = Random.Range(0, spectatorTutorials.Length);
						spectatorTutorials[multiIndex].SetActive(true);
					} 
				} else {
					startMultButton.gameObject.SetActive(false);
					if ( GUIManager.instance != null ) {
						GUIManager.instance.EnableChat();
					}
				}
			} else {
				if ( FootballGameController.Instance != null ) {
					var footballTuts = 1;
					if ( footballTuts != 1 ) {
						if ( footballTutorials.Length > 0 ) {
							multiIndex = Random.Range(0, footballTutorials.Length);
							footballTutorials[multiIndex].SetActive(true);
						}
					} else {
						startMultButton.gameObject.SetActive(false);
						if ( GUIManager.instance != null ) {
							GUIManager.instance.DisableChat();
						}
					}
				} else {
					var multiTuts = PlayerPrefsWrapper.GetInt("TutorialMulti", 0);
					if ( multiTuts != 1 ) {
						if ( multiTutorials.Length > 0 ) {
							multiIndex = Random.Range(0, multiTutorials.Length);
							multiTutorials[multiIndex].SetActive(true);
						}
					} else {
						startMultButton.gameObject.SetActive(false);
						if ( GUIManager.instance != null ) {
							GUIManager.instance.DisableChat();
						}
					}
				}
			}
		}

		GameData.Current.OnAddXP += new GameData.OnEventHandler(onXPAdded);

		updateRoomPlayersIDs();

		if ( gm == null ) {
			gm = FindObjectOfType<GUIManager>();
		}

		timeIcon.SetActive(false);
		coneIcon.SetActive(false);

		if ( ChatRoom.Instance != null ) {
			ChatRoom.Instance.gameObject.SetActive(false);
		}

		if ( FootballGameController.Instance != null ) {
			NetworkBall.Reset();
		}

		var roomProp = new ExitGames.Client.Photon.Hashtable();
		roomProp["levelIsLoaded"] = true;
		PhotonNetwork.player.SetCustomProperties(roomProp, null, false);
	}

	[PunRPC]
	public void gotFootballGoalV2(int _team, PhotonPlayer byPlayer, int score, int time, float lastBallHitTimeDiff)
    {
	    if (session == null)
	    {
            session = GameSession.Instance;
        }

	    for (var i = 0; i < session.allBalls.Count; i++) {
	        var ball = session.allBalls[i];
	        if (ball != null) {
                //Freeze the ball at goalpoint.
	            ball.rigidbody.velocity = Vector3.zero;
	            ball.rigidbody.angularVelocity = Vector3.zero;
	        }
	    }

		FootballTeam myTeam = FootballTeam.None;
		if ( byPlayer.customProperties.ContainsKey("FootballTeam") ) {
			myTeam = (FootballTeam)(int)byPlayer.customProperties["FootballTeam"];
		}

		FootballTeam scoreToTeam = (FootballTeam)_team;
		FootballGoal currentFbGoal = (scoreToTeam == FootballTeam.Red) ? FootballGoal.RedGoal : FootballGoal.BlueGoal;
		bool isMyGoal = (byPlayer == PhotonNetwork.player) && (scoreToTeam != myTeam);

	    object valueFromServer;
	    if (!session.room.customProperties.TryGetValue("extraTimeAdded", out valueFromServer)) {
	        valueFromServer = 0;
	    }

		StartCoroutine(currentFbGoal.GotFootballGoal(byPlayer, isMyGoal, time, lastBallHitTimeDiff, (int)valueFromServer));
		byPlayer.customProperties["score"] = score;
		if ( byPlayer == PhotonNetwork.player && scoreToTeam != myTeam ) {
			var grounded = true;
			var carControl = session.playerCar.GetComponent<CarControl>();
			if ( carControl != null ) {
				grounded = carControl.grounded;
			}
			GameData.GoalAt(session.myBall.transform.position, byPlayer.ToString(), (int)myTeam, (int)currentFbGoal.Team, grounded);
			AddMyStatsScore(ScoreConfig.Football_Goal_Count);
			if ( GameSession.Instance != null ) {
				GameSession.Instance.GoalPoints += ScoreConfig.Football_Goal_Count;
			}
		} else {
			if ( GameSession.Instance != null && GameSession.Instance.mode == GameSession.Mode.SingleFree ) {
				var grounded = true;
				var carControl = session.playerCar.GetComponent<CarControl>();
				if ( carControl != null ) {
					grounded = carControl.grounded;
				}
				GameData.GoalAt(session.myBall.transform.position, byPlayer.ToString(), (int)myTeam, (int)currentFbGoal.Team, grounded);
			}
		}
		session.updateTeamRank();
		session.SetScore(score);
	}

	///<summary>Update current user score into stats_score custom property</summary>
	///<param name="s">To Be Added Score</param>
	public static void AddMyStatsScore(int s)
	{
		int statsScore = 0;
		if ( PhotonNetwork.player.customProperties.ContainsKey("stats_score") ) {
			statsScore = (int)PhotonNetwork.player.customProperties["stats_score"];
		}
		statsScore += s;
		if ( GameSession.Instance.mode == GameSession.Mode.Multiplayer ) {
			var customProp = new ExitGames.Client.Photon.Hashtable();
			customProp["stats_score"] = statsScore;
			PhotonNetwork.player.SetCustomProperties(customProp, null, false);
			instance.photonView.RPC("UpdateStatsScore", PhotonTargets.All);
		} else {
			PhotonNetwork.player.customProperties["stats_score"] = statsScore;
			instance.UpdateStatsScore();
		}
	}

	[PunRPC]
	private void UpdateStatsScore()
	{
		session.updateTeamRank();
	}

	private void ShowBannerAd()
	{
		AdManager.ShowBannerAd(AdPosition.Top);
	}

	private void onXPAdded(object sender, object data)
	{
		if ( gm == null ) {
			Debug.LogError("GUIManager is null");
			return;
		}
		if ( gm.xpAnimation == null ) {
			Debug.LogError("XpAnimation is null");
			return;
		}
		gm.xpAnimation.SetActive(true);
		StopCoroutine("disableXpAnimation");
		StartCoroutine("disableXpAnimation", gm);

		var t = utiles.findChildByName<UILabel>(gm.xpAnimation, "Xpcount", false);
		if ( t != null ) {
			t.text = ((int)data).ToString() + "XP";
		}
	}

	private IEnumerator disableXpAnimation(GUIManager gm)
	{
		yield return new WaitForSeconds(1.5f);
		gm.xpAnimation.SetActive(false);
	}

	void OnDestroy()
	{
		GameData.Current.OnAddXP -= new GameData.OnEventHandler(onXPAdded);
		if ( isFreeMode && !exitProperly ) {
			AdManager.DestroyBannerAd();
		}
	}

	public void ResetTimer()
	{
		if ( !enabled ) {
			return;
		}

		if ( session.isGameOver ) {
			return;
		}
		gameTime = totalGameTime;
		lastTime = startTime = Time.realtimeSinceStartup;
		bulbCount = 0;
		lastBulbTaken = 0;
		lastHatHit = 0;
		lastSnowmanHit = 0;
		statsRegistered = false;
		session.StopWarning();
		session.carIsReady = true;
		halfTime = false;

		if ( gameOverWindow != null ) {
			gameOverWindow.SetActiveRecursively(false);
		}

		var highScoreKey = Application.loadedLevelName + "_Score";
		var highScoreValue = PlayerPrefsWrapper.GetInt(highScoreKey, 0);
		highScoreLabel.text = "Highest Score: " + highScoreValue;
		highScoreLabel.gameObject.SetActiveRecursively(false);

		var scoreCardButton = GameObject.Find("ScoreCardButton");
		if ( scoreCardButton ) {
			scoreCardButton.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
		}

		var min = (int)gameTime / 60;
		var sec = (int)gameTime % 60;
		var milisec = (int)(gameTime * 100) % 100;

		timeLeftLabel.text = min + ":" + sec;
		timeLeftLabel.gameObject.SetActiveRecursively(false);

		timeIcon.SetActive(false);

		var diff = "Multi";
		for ( int i = 0; i < this.conePrefab.Length; i++ ) {
			if ( this.conePrefab[i].name == "Cone" + diff ) {
				currentConeIndex = i;
				Debug.Log("current diff: " + "Cone" + diff);
				break;
			}
		}

		difficultyLabel.text = "Difficulty: " + diff;
		difficultyLabel.gameObject.SetActiveRecursively(false);

		if ( isFreeMode ) {
			countLabel.gameObject.SetActiveRecursively(false);
			coneIcon.SetActive(false);
		} else {
			countLabel.gameObject.SetActiveRecursively(true);
		}

		totalTime = 0;
		min = (int)totalTime / 60;
		sec = (int)totalTime % 60;
		milisec = (int)(totalTime * 100) % 100;
		totalTimeLabel.text = min + ":" + sec;
		totalTimeLabel.gameObject.SetActiveRecursively(false);

		winnerLabel.gameObject.SetActive(false);
		continueButton.gameObject.SetActiveRecursively(false);
		if ( restartButton ) {
			restartButton.gameObject.SetActiveRecursively(false);
		}
		if ( exitButton ) {
			exitButton.gameObject.SetActiveRecursively(false);
		}
		if ( freeNosButton ) {
			freeNosButton.gameObject.SetActiveRecursively(false);
		}
		restartCountdown.gameObject.SetActive(false);
		resultLikeButton.SetActive(false);

		session.isGameOver = false;
	}

	/// Sets or gets StartMarker
	/// <param name="pathObject">path object to search for</param>
	/// <param name="flag">set status for startmarker</param>
	/// <returns>GameObject</returns>
	private GameObject setMarker(GameObject pathObject, bool flag)
	{
		GameObject m = null;
		foreach ( Transform child in pathObject.transform ) {
			if ( child.gameObject.name == "StartMarker" ) {
				m = child.gameObject;
				break;
			}
		}

		if ( m != null ) {
			m.SetActiveRecursively(flag);
		}
		return m;
	}
	#region profile stuff

	public void didDonut()
	{
		if ( !enabled ) {
			return;
		}

		Debug.Log("Donut!");
		GameData.Donut();

		lastDonut = 2;
	}

	public void EagleSits()
	{
	}

	public void TigerHit()
	{
	}


	public void hitHat(NetworkRigidbody player)
	{
	}

	public void bustedSnowman(NetworkRigidbody player)
	{
	}
	#endregion
	#region online rally time stuff.

	public void SaveRallyTime(double rallytime)
	{
		if ( !enabled || !NetworkLobby.IsMultiplayer() || !isFreeMode ) {
			return;
		}

		if ( session.isGameOver ) {
			return;
		}
		var player = NetworkRigidbody.Get(PhotonNetwork.player);
		if ( player.IsMine ) {
			if ( (player.RallyTime == 0 && rallytime > 0) || rallytime < player.RallyTime ) {
				player.RallyTime = rallytime;
				photonView.RPC("updateRallyTime", PhotonTargets.All, PhotonNetwork.player, player.RallyTime);
			}
		}
	}

	#endregion 

	#region cone stuff.

	/// collecting cone
	/// <param name="player">Player object</param>
	public void coneCollected(NetworkRigidbody player)
	{
		if ( !enabled || !NetworkLobby.IsMultiplayer() ) {
			return;
		}

		if ( session.isGameOver ) {
			return;
		}

		coneOwnedByList.Add(player.photonView.owner.ID);
		if ( coneOwnedByList.Count > 3 ) {
			coneOwnedByList.RemoveAt(0);
		}

		if ( player.IsMine ) {
			player.ConeCollected++;
			if ( player.IsPlayer ) {
				if ( !coneIcon.activeInHierarchy ) {
					coneIcon.SetActive(true);
				}
				countLabel.text = " : " + player.ConeCollected;
				coneSpreeCount++;
				if ( coneSpreeCount >= 3 ) {
					player.photonView.RPC("fireToggle", PhotonTargets.All);
					GameData.FireDrift();
				}
				if ( coneSpree != null ) {
					coneSpree.ProcessSpree(coneSpreeCount);
				}
			} else {
				coneSpreeCount = 0;
				if ( coneSpree != null ) {
					coneSpree.firstBlood = true;
				}
			}

			if ( NetworkLobby.IsMultiplayer() ) {
				photonView.RPC("ICollectTheCone2", PhotonTargets.All, PhotonNetwork.player, player.ConeCollected, effectToShow);
			}

			try {
				var conepos = nextCone.transform.position;
				GameData.ConeCollectedAt(conepos);
			}
			catch ( Exception e ) {
				Debug.LogException(e);
			}
		} else {
			coneSpreeCount = 0;
			if ( coneSpree != null ) {
				coneSpree.firstBlood = true;
			}
		}
	}

	#endregion 

	#region nitros
	/// An item was collected
	/// <param name="player">Player Object</param>
	public void itemCollected(NetworkRigidbody player)
	{
	}
	#endregion

	#region RPC Stuff.

	[PunRPC]
	private void IHitHat(PhotonPlayer player, int s)
	{
		player.customProperties["hat"] = s;
	}

	[PunRPC]
	private void IHitSnowman(PhotonPlayer player, int s)
	{
		player.customProperties["snowman"] = s;
	}

	[PunRPC]
	private void ICollectTheCone(PhotonPlayer player, int score)
	{
		int currentScore = 0;
		if ( player.customProperties.ContainsKey("score") ) {
			currentScore = (int)player.customProperties["score"];
		}

		player.customProperties["score"] = score;
		updateRankLabel();
		if ( player != PhotonNetwork.player && effectIns != null ) {
			Destroy(effectIns);
		}

		if ( PhotonNetwork.isMasterClient && !isFreeMode ) {
			StopCoroutine("spawnCone");
			StartCoroutine("spawnCone");
		}
	}

	[PunRPC]
	private void ICollectTheCone2(PhotonPlayer player, int score, string showEffect)
	{
		int currentScore = 0;
		if ( player.customProperties.ContainsKey("score") ) {
			currentScore = (int)player.customProperties["score"];
		}

		player.customProperties["score"] = score;
		updateRankLabel();

		if ( player == PhotonNetwork.player ) {
			effectToShow = string.Empty;

			// Last player did something to dammage me
			if ( effectIns != null ) {
				var shatterEffect = effectIns.GetComponent<ShatterScreen>();
				if ( shatterEffect != null ) {
					shatterEffect.OnCarHit(session.PlayerCar, session.rigidPlayer);
				}
				if ( effectIns.name.ToLower().Contains("tnt") || effectIns.name.ToLower().Contains("default") ) {
					GameObject.Find("MainCamera").SendMessage("_ShakeCam", true, SendMessageOptions.DontRequireReceiver);
				}
			}
			rlInput.EffectOff();
		} else {
			if ( effectIns ) {
				Destroy(effectIns);
			}

			if ( !string.IsNullOrEmpty(showEffect) ) {
				// Check who did this
				ShowEffect(showEffect);
				// Hack it back!
				if ( effectIns != null ) {
					var shatterEffect = effectIns.GetComponent<ShatterScreen>();
					if ( shatterEffect != null ) {
						var culprit = session.cars.Find(x => x.photonView.owner == player);
						shatterEffect.OnCarHit(session.PlayerCar, culprit);
					}
				}
			}
		}

		if ( PhotonNetwork.isMasterClient && !isFreeMode ) {
			StopCoroutine("spawnCone");
			StartCoroutine("spawnCone");
		}
	}

	/// spawns cone gameObject
	/// <returns>IEnumerator</returns>
	private IEnumerator spawnCone()
	{
		if ( isFreeMode ) {
			yield return null;
		}

		if ( FootballGameController.Instance != null ) {
			session.camLookAt.SetTarget(session.myBall.transform);
			GameObject.Find("Main Camera").SendMessage("SwitchToPathLook2", SendMessageOptions.DontRequireReceiver);
			yield break;
		}

		yield return new WaitForSeconds(1.0f);

		var pointOnMesh = getRandomConePos();
		var pointOnMeshNormal = coneSpawnPoint.up;
		if ( ConeLocator.instance != null ) {
			var foundPoint = ConeLocator.instance.GetPointOnMesh(ref pointOnMesh, ref pointOnMeshNormal);
			pointOnMesh.y += 0.075f;
		}

		photonView.RPC("SpawnConeMP", PhotonTargets.All, pointOnMesh, pointOnMeshNormal);
	}

	/// spawns cone RPC
	/// <param name="position">vector3 postion</param>
	/// <param name="direction">vector3 direction</param>
	/// <returns>IEnumerator</returns>
	[PunRPC]
	private IEnumerator SpawnConeMP(Vector3 position, Vector3 direction)
	{
		if ( isFreeMode ) {
			yield return null;
		}

		if ( FootballGameController.Instance != null ) {
			yield break;
		}

		if ( nextCone == null ) {
			nextCone = Instantiate(
				conePrefab[currentConeIndex],
				Vector3.zero,
				Quaternion.Euler(-90, 0, 0)) as GameObject;
		}

		nextCone.transform.position = position;
		nextCone.transform.rotation = Quaternion.LookRotation(direction);
		showCone();
		if ( !string.IsNullOrEmpty(effectToShow) ) {
			ShowEffect(effectToShow);
		}

		//We need to wait for cars to spawn when a cone spawns.
		while ( session.PlayerCar == null && !isWatcher ) {
			yield return new WaitForSeconds(1);
		}

		yield return new WaitForSeconds(0.1f);

		// Wait for the network to instantiate the object
		if ( !PhotonNetwork.isMasterClient ) {
			// HACK:This search is not secure.
			var pObj = (pickableObject)FindObjectOfType(typeof(pickableObject));
			if ( pObj != null ) {
				nextCone = pObj.gameObject;
			}
		}

		if ( session.camLookAt == null ) {
			Debug.LogError("camLookAt is null");
		} else if ( session.PlayerCar != null ) {

			session.camLookAt.pos = session.PlayerCar.transform;
			if ( nextCone == null ) {
				Debug.LogError("nextConeIs null");
			} else {
				session.camLookAt.SetTarget(nextCone.transform);
			}
		} else {
			if ( isWatcher ) {
				if ( nextCone == null ) {
					Debug.LogError("nextConeIs null");
				} else {
					session.camLookAt.SetTarget(nextCone.transform);
				}
			}
		}

		if ( nextCone != null && allLasers != null ) {
			foreach ( var lat in allLasers ) {
				lat.target = nextCone.transform;
			}
		}

		while ( session.PlayerCar == null && !isWatcher ) {
			yield return new WaitForSeconds(1);
		}

		yield return new WaitForSeconds(0.1f);

		if ( !isProMode ) {
			GameObject.Find("Main Camera").SendMessage("SwitchToPathLook2", SendMessageOptions.DontRequireReceiver);
		}

		GameData.ConeSpawnedAt(position);
	}

	[PunRPC]
	private void updateScore(PhotonPlayer player, string name, int score)
	{
		if ( FootballGameController.Instance != null ) {
			return;
		}

		player.customProperties["score"] = score;
		updateRankLabel();
	}

	[PunRPC]
    private void updateRallyTime(PhotonPlayer player, double rallytime)
    {
	    if (FootballGameController.Instance != null) {
		    return;
	    }

        player.customProperties["rallytime"] = rallytime;
        updateRallyRank();
    }

    public void UpdateLeaderboard()
	{
		if ( !enabled ) {
			return;
		}

		var cars = FindObjectsOfType(typeof(NetworkRigidbody)) as NetworkRigidbody[];
		Debug.Log("total cars found: " + cars.Length);

		if ( FootballGameController.Instance != null ) {
			photonView.RPC("callUpdateTeamRank", PhotonTargets.All);
		} else if ( !isFreeMode ) {
			updateRankLabel();
		} else {
			updateRallyRank();
		}
	}

	public void updateRallyRank()
	{
	}

	[PunRPC]
	private void callUpdateTeamRank()
	{
		session.updateTeamRank();
	}

	public void updateRankLabel()
	{
		if ( !enabled ) {
			return;
		}
		if ( isFreeMode ) {
			return;
		}

		if ( netLobby == null ) {
			netLobby = NetworkLobby.Instance;
		}

		var ranking = netLobby.GetRanking();
		var dict = new Dictionary<string, List<RankBoard.RankedPlayer>>();

		string eventClub = null;
		for ( int i = 0; i < ranking.Count; i++ ) {
			var rp = new RankBoard.RankedPlayer();
			var originalRank = ranking.Count - i - 1;
			rp.player = ranking[originalRank];
			rp.rank = i + 1;
			if ( rp.player.customProperties.ContainsKey("clubID") ) {
				rp.clubID = (string)rp.player.customProperties["clubID"];
			}
				
			if (rp.player.customProperties.ContainsKey("money"))
			{
				rp.player.customProperties.Remove("money");
			}
			if ( string.IsNullOrEmpty(rp.clubID) ) {
				rp.clubID = "NO CLUB";
			}

			if ( dict.ContainsKey(rp.clubID) ) {
				var playerList = dict[rp.clubID];
				playerList.Add(rp);
				if ( rp.clubID != "NO CLUB" ) {
					eventClub = rp.clubID;
				}
			} else {
				var playerList = new List<RankBoard.RankedPlayer>();
				playerList.Add(rp);
				dict.Add(rp.clubID, playerList);
			}
		}

		var ccList = new List<RankBoard.RankedPlayer>();
		var myCClist = new List<RankBoard.RankedPlayer>();

		var ccClubName = string.Empty;
		var myCClubName = string.Empty;
		//single banner
		if ( dict.Count == 1 ) {
			myCClubName = "Practice";
			foreach ( var d in dict ) {
				myCClist.AddRange(d.Value);
			}
		}
		//two banners
		else if ( dict.Count > 1 ) {
			bool isFree4all = dict.ContainsKey("NO CLUB");
			string loneRangerStr = "Lone Ranger";
			if ( isFree4all && dict["NO CLUB"].Count > 1 || !LanguageManager.isEnglish) {
				loneRangerStr = "Free 4 All";
			}

			if ( utiles.IsNullOrEmpty(eventClub) ) {
				if ( dict.Count > 2 ) {
					myCClubName = isFree4all ? "Free 4 All" : "Club War";
					foreach ( var d in dict ) {
						myCClist.AddRange(d.Value);
					}
				} else {
					foreach ( var d in dict ) {
						var clubName = d.Key;
						if ( d.Key == "NO CLUB" ) {
							clubName = loneRangerStr;
						}
						if ( myCClist.Count == 0 ) {
							myCClubName = clubName;
							myCClist.AddRange(d.Value);
						} else {
							//If previous panel is My Club Players
							//switch panel to Closest Competitions
							ccClubName = clubName;
							ccList.AddRange(d.Value);
						}
					}
				}
			} else {
				//Club war : eventClub vs Everyone else
				myCClubName = eventClub;
				myCClist.AddRange(dict[eventClub]);
				foreach ( var d in dict ) {
					if ( d.Key != eventClub ) {
						ccClubName = !isFree4all ? "Club Mix" : "Free 4 All";
						if ( dict.Count == 2 ) {
							ccClubName = isFree4all ? "Lone Ranger" : d.Key;
						}
						ccList.AddRange(d.Value);
					}
				}
			}
		}

		bool hasTwoPanels = false;

		if ( ccList.Count > 0 && ccClubName != string.Empty ) {
			hasTwoPanels = true;
		}

		if ( myCClist != null && myCClist.Count > 0 ) {
			if ( myCClist.Count > 1 ) {
				myCClist =
					(from l in myCClist
					 orderby l.rank descending
					 select l).ToList();
			}

			if ( carMain == null || !carMain.gamePaused ) {
				rankObject.gameObject.SetActive(true);
			}
			rankObject.GetComponent<RankBoard>().RefreshBoardWith(myCClubName, myCClist, hasTwoPanels, ccList.Count > 0);
		} else {
			rankObject.gameObject.SetActive(false);
		}

		if ( ccList != null && ccList.Count > 0 ) {
			if ( ccList.Count > 1 ) {
				ccList =
					(from l in ccList
					 orderby l.rank descending
					 select l).ToList();
			}

			if ( carMain == null || !carMain.gamePaused ) {
				rankObject2.gameObject.SetActive(true);
			}
			rankObject2.GetComponent<RankBoard>().RefreshBoardWith(ccClubName, ccList, hasTwoPanels, myCClist.Count > 0);
		} else {
			rankObject2.gameObject.SetActive(false);
		}
	}


	#endregion 

	#region Auto start game and sync timer
	public void StartMultiGame()
	{
		var gm = FindObjectOfType<GUIManager>();
		if ( gm ) {
			if ( isWatcher ) {
				gm.showWatcherGUI(true);
			} else {
				gm.showGUI(true);
            }
		}

		startMultButton.gameObject.SetActive(false);

		if ( isFreeMode ) {

			var tutorial = PlayerPrefsWrapper.GetInt("TutorialFreeMulti", 0);
			if ( tutorial != 1 ) {
				PlayerPrefsWrapper.SetInt("TutorialFreeMulti", 1);
				freeModeTutorials[multiIndex].SetActive(false);

				//disable pause button and effetc button
				if ( RelayGUIInput.instance != null ) {
					RelayGUIInput.instance.effectsButton.gameObject.SetActive(false);
				}
				if ( GUIManager.instance != null ) {
					GUIManager.instance.EnableChat();
				}
			}
		} else {
			if ( isWatcher ) {
				var tutorial = PlayerPrefsWrapper.GetInt("TutorialWatcherMulti", 0);
				if ( tutorial != 1 ) {
					PlayerPrefsWrapper.SetInt("TutorialWatcherMulti", 1);
					spectatorTutorials[multiIndex].SetActive(false);
					if ( GUIManager.instance != null ) {
						GUIManager.instance.EnableChat();
					}
				}
			} else {
				if ( FootballGameController.Instance != null ) {
					var tutorial = 1;
					if ( tutorial != 1 ) {
						PlayerPrefsWrapper.SetInt("TutorialFootballMulti", 1);
						footballTutorials[multiIndex].SetActive(false);
						if ( GUIManager.instance != null ) {
							GUIManager.instance.DisableChat();
						}
					}
				} else {
					var tutorial = PlayerPrefsWrapper.GetInt("TutorialMulti", 0);
					if ( tutorial != 1 ) {
						PlayerPrefsWrapper.SetInt("TutorialMulti", 1);
						multiTutorials[multiIndex].SetActive(false);
						if ( GUIManager.instance != null ) {
							GUIManager.instance.DisableChat();
						}
					}
				}
			}
		}

		if ( rlInput == null ) {
			rlInput = GetComponent<RelayGUIInput>();
		}

		//Actually start the game
		rlInput.enableControls = true;
		//Enable nos button
		if ( rlInput.nosButton != null ) {
			rlInput.nosButton.gameObject.SetActive(true);
		}
		if ( rlInput.droneButton != null ) {
			if ( GameObject.Find("HoverCem") ) {
				rlInput.droneButton.SetActive(true);
			}
		}
		//enable Chat room
		if ( ChatRoom.Instance != null ) {
			ChatRoom.Instance.gameObject.SetActive(true);
		}

		if ( teamScoreObject ) {
			teamScoreObject.gameObject.SetActive(true);
		}
    }

	public void PreStartMultiplayerMode() {
		StartCoroutine(_PreStartMultiplayerMode());
	}

	public IEnumerator _PreStartMultiplayerMode() {
		yield return new WaitForSeconds(1f);
		if ( !enabled ) {
			yield break;
		}
		Debug.Log("Calling StartGame from " + name);

		if ( smLookAt == null ) {
			smLookAt = GameObject.Find("MainCamera").GetComponent<LookAtTheTarget>();
		}

		if ( !session.isGameOver ) {
			if ( smLookAt != null ) {
				smLookAt.enabled = false;
			}

			photonView.RPC("fixCameraAndStart", PhotonTargets.AllBuffered);
		}

		while ( session.rigidPlayer == null ) {
			yield return new WaitForSeconds(0.2f);
		}

		photonView.RPC("updateTimer", PhotonTargets.AllBuffered, (int)gameTime, PhotonNetwork.player);
	}

    public void StartMultiplayerMode()
	{
		if ( !enabled ) {
			return;
		}
		if ( NetworkLobby.IsMultiplayer() ) {
			Debug.Log("coneHit send cone collected");
			if ( PhotonNetwork.isMasterClient && !isFreeMode && FootballGameController.Instance == null ) {
				var pointOnMesh = getRandomConePos();
				var pointOnMeshNormal = coneSpawnPoint.up;
				if ( ConeLocator.instance != null ) {
					var foundPoint = ConeLocator.instance.GetPointOnMesh(ref pointOnMesh, ref pointOnMeshNormal);
					pointOnMesh.y += 0.075f;
				}
				photonView.RPC("SpawnConeMP", PhotonTargets.AllBuffered, pointOnMesh, pointOnMeshNormal);
			}

			string name = PlayerPrefsWrapper.GetString("playerName");
			if ( isFreeMode ) {
				double rallytime = 0;
				photonView.RPC("updateRallyTime", PhotonTargets.AllBuffered, PhotonNetwork.player, rallytime);

				countLabel.gameObject.SetActiveRecursively(false);
				coneIcon.SetActive(false);
			} else {
				photonView.RPC("updateScore", PhotonTargets.AllBuffered, PhotonNetwork.player, name, 0);

				timeLeftLabel.gameObject.SetActiveRecursively(true);
				timeIcon.SetActive(false);

				countLabel.gameObject.SetActiveRecursively(false);
				coneIcon.SetActive(false);
			}

			if ( rlInput == null ) {
				rlInput = GetComponent<RelayGUIInput>();
			}
			//Enable nos button
			if ( rlInput.nosButton != null ) {
				rlInput.nosButton.gameObject.SetActive(true);
			}
			if ( rlInput.droneButton != null ) {
				if ( GameObject.Find("HoverCem") ) {
					rlInput.droneButton.SetActive(true);
				}
			}
			if ( isFreeMode ) {
				var tutorial = PlayerPrefsWrapper.GetInt("TutorialFreeMulti", 0);
				if ( tutorial == 1 ) {
					StartMultiGame();
				}
			} else {
				if ( isWatcher ) {
					var tutorial = PlayerPrefsWrapper.GetInt("TutorialWatcherMulti", 0);
					if ( tutorial == 1 ) {
						StartMultiGame();
					}
				} else {
					if ( FootballGameController.Instance != null ) {

						var tutorial = 1;
						if ( tutorial == 1 ) {
							StartMultiGame();
						}
					} else {
						var tutorial = PlayerPrefsWrapper.GetInt("TutorialMulti", 0);
						if ( tutorial == 1 ) {
							StartMultiGame();
						}
					}
				}
			}
		}

		if ( FootballGameController.Instance != null ) {
			if ( session.mode == GameSession.Mode.Multiplayer && PhotonNetwork.isMasterClient ) {
				FootballGameController.Instance.redTeamScore = 0;
				FootballGameController.Instance.blueTeamScore = 0;

				var roomProp = new ExitGames.Client.Photon.Hashtable();
				roomProp["BlueTeamScore"] = FootballGameController.Instance.blueTeamScore;
				roomProp["RedTeamScore"] = FootballGameController.Instance.redTeamScore;
				PhotonNetwork.room.SetCustomProperties(roomProp, null, NetworkLobby.UseWebRooms);
			}
		}
	}

	public void sendRestartGameRPC()
	{
		if ( restartCounter > 3 ) {
			restartButton.gameObject.SetActiveRecursively(false);
            if (exitButton) {
                exitButton.gameObject.SetActiveRecursively(true);
            }
            if (freeNosButton) {
                freeNosButton.gameObject.SetActiveRecursively(false);
            }
		    resultLikeButton.SetActive(false);
			restartCounter = 3; // hack now "one more game" button reset the restart counter, no need to wait 8 seconds ..
		}
	}

	private IEnumerator _sendRestartGameRPC()
	{
		Debug.LogError("============================== Is this used");
		if ( NetworkLobby.EnableMultiplayerFixV0 ) {
			for ( int i = 0; i < PhotonNetwork.playerList.Length; i++ ) {
				var p = PhotonNetwork.playerList[i];
				PhotonNetwork.RemoveRPCs(p);
			}
		}

		yield return new WaitForSeconds(3);
		if ( PhotonNetwork.isMasterClient ) {
			photonView.RPC("ResetMultiLevel", PhotonTargets.All, PhotonNetwork.player);
		}
	}

	//If player is removed make sure camera find some player.
	[PunRPC]
	private IEnumerator fixCameraAndStart()
	{
		if ( alreadyFixedAndStarted ) {
			Debug.LogError("alreadyFixedAndStarted");
			yield break;
		}
		alreadyFixedAndStarted = true;

		Debug.Log("fixCameraAndStart");
		var roomProp = new ExitGames.Client.Photon.Hashtable();
		roomProp["gameIsPlaying"] = true;
		roomProp["sessionTime"] = (double)(NetworkLobby.ServerTime / 1000);
		roomProp["Country"] = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);
		try {
			if ( AvatarManager.myAvatarMedium != null ) {
				roomProp["Image"] = AvatarManager.myAvatarMedium.EncodeToJPG();
			}
		}
		catch ( Exception e ) {
			Debug.LogException(e);
		}

		PhotonNetwork.SetPlayerCustomProperties(roomProp);

		if ( PhotonNetwork.isMasterClient ) {
			var roomProperty = new ExitGames.Client.Photon.Hashtable();
			roomProperty["gameIsPlaying"] = true;
			roomProperty["extraTimeAdded"] = 0;//x3 means 180 s added, x4 means 240 s and so on
			roomProperty["sessionIsBlocked"] = false;
			roomProperty["sessionTime"] = (double)(NetworkLobby.ServerTime / 1000);
			PhotonNetwork.room.SetCustomProperties(roomProperty, null, NetworkLobby.UseWebRooms);
		}

		while ( session == null ) {
			yield return null;
		}

		while ( session.PlayerCar == null && !isWatcher ) {
			yield return new WaitForSeconds(0.1f);
		}
		if ( !isWatcher ) {
			smLookAt.target = session.PlayerCar.transform;
		}

		var pmProxy = PlayMakerProxy.Instance;

		if ( pmProxy == null ) {
			yield break;
		}

		pmProxy.isMulti = true;
		pmProxy.storePlayerCar = session.PlayerCar;
		if ( !isWatcher ) {
			var carAnim = session.PlayerCar.GetComponentInChildren<CarAnimations>();
			if ( carAnim != null ) {
				pmProxy.AnimationObject = carAnim.gameObject;
			}
		}
		pmProxy.StopFlyBy();
	}

	public Vector3 getRandomConePos()
	{
		Vector3 conePos = coneSpawnPoint.position;

		conePos.x += Random.Range(-coneSpawnRadius, coneSpawnRadius);
		conePos.z += Random.Range(-coneSpawnRadius, coneSpawnRadius);

		return conePos;
	}

	private void OnJoinedRoom()
	{
		updateRoomPlayersIDs();

		SubmitServerTime();
	}

	private void SubmitServerTime()
	{
		long value = NetworkLobby.ServerTimeSeconds;
		if ( PhotonNetwork.isMasterClient && autoRestartStarted ) {
			// master client will have more time to restart game
			value = NetworkLobby.ServerTimeSeconds + 15;
		}
		var hash = new ExitGames.Client.Photon.Hashtable();
		hash["ServerTime"] = value;
		PhotonNetwork.player.SetCustomProperties(hash, null, false);
	}

	private void UpdateServerTime()
	{
		if ( !NetworkLobby.EnableSwitchMasterServer ) {
			return;
		}

		float filterTime = Time.realtimeSinceStartup - lastSubmitTime;
		if ( filterTime >= 1 ) {
			lastSubmitTime = Time.realtimeSinceStartup;


			if ( PhotonNetwork.inRoom ) {
				SubmitServerTime();
			}

			if ( !PhotonNetwork.isMasterClient && PhotonNetwork.masterClient != null ) {
				if ( !PhotonNetwork.masterClient.customProperties.ContainsKey("ServerTime") ) {
					Debug.LogError("masterClient does not has ServerTime");
					return;
				}

				if ( NetworkLobby.ServerTimeSeconds - (long)PhotonNetwork.masterClient.customProperties["ServerTime"] > 5 ) {
					//Sort ourself to find the fastest server
					var sortedPlayers = netLobby.GetPlayersSortedByServersTimes();

					for ( int i = 0; i < sortedPlayers.Length; i++ ) {
						if ( !sortedPlayers[i].customProperties.ContainsKey("ServerTime") ) {
							Debug.LogError(" player " + sortedPlayers[i].name + " does not has server time ");
							continue;
						}

						if ( NetworkLobby.ServerTimeSeconds - (long)sortedPlayers[i].customProperties["ServerTime"] < 5 ) {
							var id = string.Empty;
							if ( sortedPlayers[i].customProperties.ContainsKey("ID") ) {
								id = (string)sortedPlayers[i].customProperties["ID"];
							}
							Debug.Log("Switch master server to " + sortedPlayers[i].name + " ID " + id);
							PhotonNetwork.SetMasterClient(sortedPlayers[i]);
							break;
						}
					}
				}
			} else {
				if ( PhotonNetwork.masterClient == null ) {
					Debug.LogError("master client is null");
				}
			}
		}
	}

	[PunRPC]
	private void IAmMasterHere(PhotonPlayer sender)
	{
		var id = string.Empty;
		if ( sender.customProperties.ContainsKey("ID") ) {
			id = (string)sender.customProperties["ID"];
		}
		Debug.Log("I am master here " + sender.name + " ID: " + id);
		checkForTowMaster(sender);
	}
	#endregion
	#region Every kind of effect stuff preloaded in game cache

	public GameObject EffectIns
	{
		get { return effectIns; }
	}

	private void SetMyEffect(string effect)
	{
		effectToShow = effect;
	}

	private void ShowEffect(string effect)
	{
		try {
			if ( !enabled ) {
				return;
			}
			if ( nextCone == null ) {
				return;
			}

			if ( preloadedEffect == null ) {
				preloadedEffect = GameObject.Find("preloadedEffect");
				if ( preloadedEffect == null ) {
					Debug.LogError("Can not find preloadedEffect object");
					return;
				}
			}

			var prefab = utiles.findChildByName(preloadedEffect, effect, false);
			if ( prefab == null ) {
				Debug.LogError("Can not find effect object : + " + effect);
				return;
			}

			if ( effectIns != null ) {
				Destroy(effectIns);
			}

			effectIns = (GameObject)Instantiate(prefab);
			effectIns.SetActive(true);
			effectIns.transform.position = nextCone.transform.position;

			var pickable = nextCone.GetComponent<pickableObject>();
			if ( pickable != null ) {
				pickable.shatterEffect = effectIns.GetComponent<ShatterScreen>();
			}

			var lookAt = effectIns.GetComponent<LookAtTheTarget>();
			if ( lookAt ) {
				lookAt.target = session.camLookAt.transform;
			}
		}
		catch ( Exception e ) {
			Debug.LogException(e);
		}
	}

	#endregion

	private float gameTime
	{
		get
		{
			if ( session == null ) {
				return 0f;
			}
			float time = watcherTime;
			if ( !isWatcher ) {
				time = session.TimeLeft;
			}
			return time;
		}
		set
		{
			if ( session == null ) {
				return;
			}
			if ( isWatcher ) {
				watcherTime = value;
			} else {
				session.TimeLeft = value;
			}
		}
	}
	// Update is called once per frame
	private void Update()
	{
		UpdateServerTime();

		if ( !enabled ) {
			return;
		}

		if ( !session.goCounterDone ) {
			lastTime = startTime = Time.realtimeSinceStartup;
			return;
		}

        updatePingElapsed += Time.deltaTime;
        if (updatePingElapsed > 3f)
        {
            updatePingElapsed = 0f;

            var ping = new ExitGames.Client.Photon.Hashtable();
            ping["ping"] = PhotonNetwork.GetPing();
            PhotonNetwork.player.SetCustomProperties(ping, null, false);
            session.updateTeamRank();
        }

		var currTime = Time.realtimeSinceStartup;
		var diffTime = currTime - lastTime;

		if ( session.isGameOver ) {
			if ( diffTime >= 1.0f ) {
				lastTime = Time.realtimeSinceStartup;
				if ( PhotonNetwork.isMasterClient ) {
					photonView.RPC("IAmMasterHere", PhotonTargets.All, PhotonNetwork.player);
				}
			}
			return;
		}

		if ( lastDonut > 0 ) {
			lastDonut -= Time.deltaTime;
		}
		if ( lastBulbTaken > 0 ) {
			lastBulbTaken -= Time.deltaTime;
		}
		if ( lastHatHit > 0 ) {
			lastHatHit -= Time.deltaTime;
		}
		if ( lastSnowmanHit > 0 ) {
			lastSnowmanHit -= Time.deltaTime;
		}
		if ( lastEagleSit > 0 ) {
			lastEagleSit -= Time.deltaTime;
		}
		if ( lastTigerHits > 0 ) {
			lastTigerHits -= Time.deltaTime;
		}
		if ( lastGoalScore > 0 ) {
			lastGoalScore -= Time.deltaTime;
		}

		// Things that destroy your bonuses...
		if ( session.rigidPlayer != null ) {
			if ( session.rigidPlayer.IsPlayer && session.rigidPlayer.IsMine ) {
				if ( session.wheelieTime.currentSideWheelieTime > 0 || session.airTime.currentAirTime > 0 ) {
					lastBulbTaken = 0;
					lastHatHit = 0;
					lastSnowmanHit = 0;
					lastEagleSit = 0;
					lastTigerHits = 0;
					lastDonut = 0;
					lastGoalScore = 0;
				}
			}
		}

		totalTime = Time.realtimeSinceStartup - startTime;

		if ( diffTime >= 1.0f ) {

			var replayDuration = session.replayTimeBeforeGoal + session.replayTimeAfterGoal + 1f; // add one sec of safety
			if ( !session.IsReplayPlaying && Time.timeSinceLevelLoad - session.lastGoalTime > replayDuration ) {
				gameTime -= diffTime;
			}
			lastTime = Time.realtimeSinceStartup;


			if ( PhotonNetwork.isMasterClient ) {
				if ( gameTime <= 0 ) {
					photonView.RPC("updateTimer", PhotonTargets.All, 0, PhotonNetwork.player);
					if ( !isFreeMode ) {
						int team1Score, team2Score;
						session.calculateTeamScores(out team1Score, out team2Score);

						var draw = team1Score == team2Score;

					    object valueFromServer;
                        if (!PhotonNetwork.room.customProperties.TryGetValue("extraTimeAdded", out valueFromServer))
                        {
                            valueFromServer = 0;
                        }

                        if ((int)valueFromServer > 0 || !draw ) {
							photonView.RPC("showMultiGameOver", PhotonTargets.AllBuffered);
							fillTimeLabel(0);
						} else {
							var roomProperty = new ExitGames.Client.Photon.Hashtable();
						    roomProperty["extraTimeAdded"] = (int)valueFromServer + 1;
									PhotonNetwork.room.SetCustomProperties(roomProperty, null, false);
							GameData.ExtraTimeAdded(2 * 60);
							GameSession.Instance.styleGui.Set("Extra time added", "extratime");
						    gameTime += 2*60;
						}
					}
				} else {
					photonView.RPC("updateTimer", PhotonTargets.All, (int)gameTime, PhotonNetwork.player);
					if ( !isFreeMode ) {
						fillTimeLabel(gameTime);
					}
				}

				if ( !isFreeMode && gameTime < 60 && !roomStopped ) {
					if ( !PhotonNetwork.room.customProperties.ContainsKey("sessionIsBlocked") ) {
						PhotonNetwork.room.customProperties["sessionIsBlocked"] = false;
					}
					if ( !(bool)PhotonNetwork.room.customProperties["sessionIsBlocked"] ) {
						var roomProperty = new ExitGames.Client.Photon.Hashtable();
						roomProperty["sessionIsBlocked"] = true;
						roomStopped = true;
						PhotonNetwork.room.SetCustomProperties(roomProperty, null, NetworkLobby.UseWebRooms);
					}
				}
			} else {
				if ( lastTimrLeft != gameTime ) {
					lastTimeLeftChange = Time.realtimeSinceStartup;
				}
				if ( !isFreeMode ) {
					if ( gameTime <= 0 ) {
						fillTimeLabel(0);
					} else {
						fillTimeLabel(gameTime);
					}
				}
			}
			if ( session.carIsReady && !session.isGameOver ) {
				if ( gameTime <= 15 && !session.warningStarted ) {
					session.StartWarning();
				} else if ( gameTime > 15 && session.warningStarted ) {
					session.StopWarning();
				}

				if ( gameTime <= totalGameTime / 2f && !halfTime ) {
					halfTime = true;

				     if (!SoundManager.Instance.IsAudioPlaying(SoundManager.Instance.GameHalfTime))
                     {
                            SoundManager.Instance.AddToQueue(SoundManager.Instance.GameHalfTime);
                     }
				}
			}
		}
	}

	private void checkForTowMaster(PhotonPlayer sender)
	{
		if ( PhotonNetwork.isMasterClient && sender != PhotonNetwork.player ) {
			Debug.LogError("There is tow master client " + sender.name + " and " + PhotonNetwork.player.name);
			var list = new List<string>();

			if ( sender.customProperties.ContainsKey("ID") ) {
				list.Add(sender.customProperties["ID"] + "");
			} else {
				Debug.LogError(sender.name + " has no ID");
			}

			if ( PhotonNetwork.player.customProperties.ContainsKey("ID") ) {
				list.Add(PhotonNetwork.player.customProperties["ID"] + "");
			} else {
				Debug.LogError(PhotonNetwork.player.name + " has no ID");
			}

			if ( list.Count > 0 ) {
				list.Sort();
				if ( list[0] == (string)sender.customProperties["ID"] ) {
					//I lose
					//Change master to other
					PhotonNetwork.SetMasterClient(sender);
					Debug.LogError("change master to " + sender.name + " ID: " + sender.customProperties["ID"]);
				} else {
					Debug.LogError("keep me " + PhotonNetwork.player.customProperties["ID"] + " " + PhotonNetwork.player.name + " as master");
				}
			}
		}
	}

	/// updates timer
	/// <param name="tLeft">time left in seconds</param>
	/// <param name="sender">player that sent the time</param>
	[PunRPC]
	private IEnumerator updateTimer(int tLeft, PhotonPlayer sender)
	{
		while ( session == null ) {
			yield return null;
		}

		masterClientTimeLeft = tLeft;
		if ( !PhotonNetwork.isMasterClient ) {
			gameTime = tLeft;
		}
		checkForTowMaster(sender);
	}

	private void fillTimeLabel(float tLeft)
	{
		int sec = (int)tLeft / 60;
		int milisec = (int)tLeft % 60;
		int decimals = (int)(tLeft * 100) % 100;

		var tColor = "[FFFFFF]";
		if ( tLeft <= 15 ) {
			tColor = "[FF0000]";
		}
		timeLeftLabel.text = tColor + sec + ":" + milisec;
	}

	/// Switch camera to winner
	private void switchToWinnerCam()
	{
	    if (netLobby == null) {
	        netLobby = NetworkLobby.Instance;
	    }

        if (netLobby == null) {
            Debug.LogError("no lobby : be sure no car on scene...");
            return;
        }

		var ranking = netLobby.GetRanking();
		var players = FindObjectsOfType(typeof(NetworkRigidbody)) as NetworkRigidbody[];
		GameObject winnerObject = null;
		foreach ( var p in players ) {
			if ( p.owner == ranking[ranking.Count - 1] ) {
				Debug.Log("Winner found.");
				winnerObject = p.gameObject;
				break;
			}
		}

		if ( winnerObject != session.PlayerCar || session.PlayerCar == null ) {
			if ( rlInput == null ) {
				rlInput = GetComponent<RelayGUIInput>();
			}
			rlInput.enableControls = false;
		}

		if ( Director.instance != null ) {
			Director.instance.Close();
			Destroy(Director.instance.gameObject);
		}
		if ( winnerObject == null ) {
			Debug.LogError("winnerObject is null");
			return;
		}
		GameObject.Find("Main Camera").SendMessage("SwitchToEndCam", winnerObject, SendMessageOptions.DontRequireReceiver);
		winnerObject.GetComponent<NetworkRigidbody>().SetFlagOut();
	}

	[PunRPC]
	private void showMultiGameOver()
	{
		GameData.CompleteGame();

		// Leaving room ...
		var roomProp = new ExitGames.Client.Photon.Hashtable();
		roomProp["levelIsLoaded"] = false;
		PhotonNetwork.player.SetCustomProperties(roomProp, null, false);

		if ( Director.instance != null ) {
			Director.instance.Close();
			Destroy(Director.instance);
		}

		session.isGameOver = true;
		session.StopWarning();

		if ( rlInput == null ) {
			rlInput = GetComponent<RelayGUIInput>();
		}
		rlInput.isGameOver = session.isGameOver;

		var gm = FindObjectOfType<GUIManager>();
		if ( gm ) {
			gm.showGUI(false);
		}

		var pmProxy = FindObjectOfType<PlayMakerProxy>();
		if ( pmProxy != null ) {
			pmProxy.enabled = false;
		}

		try {
			switchToWinnerCam();
		}
		catch ( Exception e ) {
			Debug.LogException(e);
		}

		if ( gameOverWindow != null ) {
			gameOverWindow.SetActiveRecursively(true);
		}

		var scoreCardButton = GameObject.Find("ScoreCardButton");
		if ( scoreCardButton ) {
			scoreCardButton.SendMessage("Show", SendMessageOptions.DontRequireReceiver);
		}

		timeLeftLabel.gameObject.SetActiveRecursively(false);
		timeIcon.SetActive(false);

		var players = netLobby.GetRanking();

		winnerLabel.gameObject.SetActive(true);

		winnerPlayer = players[players.Count - 1];

		if ( FootballGameController.Instance != null ) {
			int team1Score, team2Score;
			session.calculateTeamScores(out team2Score, out team1Score);

			FootballTeam myTeam = FootballTeam.None;
			if ( PhotonNetwork.player.customProperties.ContainsKey("FootballTeam") ) {
				myTeam = (FootballTeam)(int)PhotonNetwork.player.customProperties["FootballTeam"];
			}

			if ( team1Score > team2Score ) {
				winnerLabel.text = "[0000ff]Blue team Wins!!!";
				if ( myTeam == FootballTeam.Blue ) {
					GameData.FootballWin();
					AddMyStatsScore(ScoreConfig.Football_Win);
					if ( GameSession.Instance != null ) {
						GameSession.Instance.WinPoints += ScoreConfig.Football_Win;
					}
				} else {
					GameData.FootballLose();
					AddMyStatsScore(ScoreConfig.Football_Lose);
					if ( GameSession.Instance != null ) {
						GameSession.Instance.LosePoints += ScoreConfig.Football_Lose;
					}
				}
			} else if ( team2Score > team1Score ) {
				winnerLabel.text = "[ff0000]Red team Wins!!!";
				if ( myTeam == FootballTeam.Red ) {
					GameData.FootballWin();
					AddMyStatsScore(ScoreConfig.Football_Win);
					if ( GameSession.Instance != null ) {
						GameSession.Instance.WinPoints += ScoreConfig.Football_Win;
					}
				} else {
					GameData.FootballLose();
					AddMyStatsScore(ScoreConfig.Football_Lose);
					if ( GameSession.Instance != null ) {
						GameSession.Instance.LosePoints += ScoreConfig.Football_Lose;
					}
				}
			} else {
				winnerLabel.text = "[00ff00]Draw";
				GameData.FootballDraw();
				AddMyStatsScore(ScoreConfig.Football_Draw);
				if ( GameSession.Instance != null ) {
					GameSession.Instance.DrawPoints += ScoreConfig.Football_Draw;
				}
			}
			checkHighestScoreState(myTeam);
		} else {
			winnerLabel.text = utiles.ToArabic(winnerPlayer.name) + " WINS!!!";
		}

		RegisterStats();

		if ( PhotonNetwork.isMasterClient ) {
			restartButton.gameObject.SetActiveRecursively(true);
			StopCoroutine("AutoRestart");
			StartCoroutine("AutoRestart");
		} else {
			restartButton.gameObject.SetActiveRecursively(false);
		}

        if (exitButton) {
            exitButton.gameObject.SetActiveRecursively(true);
        }
        if ( freeNosButton ) {
            freeNosButton.gameObject.SetActiveRecursively(false);
        }

		if ( FootballGameController.Instance == null && winnerPlayer != PhotonNetwork.player ) {
			resultLikeButton.gameObject.SetActive(true);
		}

		var conecount = 0;
		if ( PhotonNetwork.player.customProperties.ContainsKey("score") ) {
			conecount = (int)PhotonNetwork.player.customProperties["score"];
		}

		var multicount = PlayerPrefsWrapper.GetInt("ConeMultiCount", 0);
		multicount += conecount;
		PlayerPrefsWrapper.SetInt("ConeMultiCount", multicount);

		Debug.Log("Game Over!");
		if ( EveryplayManager.EnableEveryplay && Everyplay.IsRecording() ) {
			EveryplayManager.StopRecord();
		}

		if ( EveryplayManager.Instance != null ) {
			EveryplayManager.Instance.gameObject.SetActive(false);
		}

		if ( session.myBall != null ) {
			session.myBall.SetVisible(false);
		}
	}

	private void checkHighestScoreState(FootballTeam myTeam)
	{
		int myScore = 0, highestScoreInMyTeam = 0;
		for ( int i = 0; i < PhotonNetwork.playerList.Length; i++ ) {
			var player = PhotonNetwork.playerList[i];
			object pTeam, pScoreObj;
			if ( player.customProperties.TryGetValue("FootballTeam", out pTeam) && (int)pTeam == (int)myTeam) {
				if (player.customProperties.TryGetValue("score", out pScoreObj))
				{
					if ( player == PhotonNetwork.player ) {
						myScore = (int)pScoreObj;
					}

					if ( ((int)pScoreObj) > highestScoreInMyTeam ) {
						highestScoreInMyTeam = (int)pScoreObj;
					}
				}
			}
		}

		if ( myScore == highestScoreInMyTeam && myScore > 0 ) {
			GameData.HighestScore();
			AddMyStatsScore(ScoreConfig.Football_Highest_Score);
			if ( GameSession.Instance != null ) {
				GameSession.Instance.HighScorePoints += ScoreConfig.Football_Highest_Score;
			}
		}

		if ( myScore >= 3 ) {
			GameData.HotTrick();
			AddMyStatsScore(ScoreConfig.Football_Hattrick);
			if ( GameSession.Instance != null ) {
				GameSession.Instance.HattrickPoints += ScoreConfig.Football_Hattrick;
			}
		}
	}

	internal void checkHattrick(FootballTeam myTeam)
	{
		int myScore = 0;
		for ( int i = 0; i < PhotonNetwork.playerList.Length; i++ ) {
			var player = PhotonNetwork.playerList[i];
			object pTeam, pScoreObj;
			if ( player.customProperties.TryGetValue("FootballTeam", out pTeam) && (int)pTeam == (int)myTeam ) {
				if ( player.customProperties.TryGetValue("score", out pScoreObj) ) {
					if ( player == PhotonNetwork.player ) {
						myScore = (int)pScoreObj;
					}
				}
			}
		}

		if ( myScore % 3 == 0 ) {
			if ( myScore > 1 ) {
				GameData.HotTrick();
				GameSession.Instance.styleGui.Set("Hattrick", "hattrickgoal");
				AddMyStatsScore(ScoreConfig.Football_Hattrick);
				if ( GameSession.Instance != null ) {
					GameSession.Instance.HattrickPoints += ScoreConfig.Football_Hattrick;
				}
			}
		}
	}

	private void OnResultLike()
	{
		resultLikeButton.SetActive(false);
		if ( winnerPlayer != null ) {
			string playerId = (string)winnerPlayer.customProperties["ID"];
			var bundle = "com.norvotor.turboleague";
			if ( winnerPlayer.customProperties.ContainsKey("bundle") ) {
				bundle = (string)winnerPlayer.customProperties["bundle"];
			}
			GameData.LikeUsed(playerId, bundle);
			photonView.RPC("IGotLike", winnerPlayer, PlayerPrefsWrapper.GetString("playerName", string.Empty), GameConfig.bundleIdentifier);
		}
	}

	public void RegisterStats()
	{
		if ( !enabled || statsRegistered ) return;

		Debug.Log("================== stat registered =================== ");
		if ( rlInput == null ) {
			rlInput = GetComponent<RelayGUIInput>();
		}

		if ( !isWatcher ) {
			GameData.Current.ConeMultiCount += session.rigidPlayer.ConeCollected;

			var availableNos = PlayerPrefsWrapper.GetInt("NOS");
			var consumedNos = PlayerPrefsWrapper.GetInt("ConsumedNos");
			var totalNosConsumed = consumedNos + rlInput.consumedNos;
			if ( totalNosConsumed <= availableNos ) {
				PlayerPrefsWrapper.SetInt("ConsumedNos", totalNosConsumed);
			} else {
				// hack
				PlayerPrefsWrapper.SetInt("ConsumedNos", availableNos);
			}

			var availableSmoke = PlayerPrefsWrapper.GetInt("SMOKE");
			var consumedSmoke = PlayerPrefsWrapper.GetInt("ConsumedSmoke");
			var totalSmokeConsumed = consumedSmoke + rlInput.consumedSmoke;
			if ( totalSmokeConsumed <= availableSmoke ) {
				PlayerPrefsWrapper.SetInt("ConsumedSmoke", totalSmokeConsumed);
			}

			var availbaleEffects = PlayerPrefsWrapper.GetInt("EFFECT");
			var consumedEffects = PlayerPrefsWrapper.GetInt("ConsumedEffect");
			var totalEffectsConsumed = consumedEffects + rlInput.consumedEffect;
			if ( totalEffectsConsumed <= availbaleEffects ) {
				PlayerPrefsWrapper.SetInt("ConsumedEffect", totalEffectsConsumed);
			}


			if ( session.detectDonut == null ) {
				session.detectDonut = session.PlayerCar.GetComponent<DetectDonut>();
				if ( session.detectDonut == null ) {
					session.detectDonut = session.PlayerCar.AddComponent<DetectDonut>();
				}
			}
			var donutCount = session.detectDonut.getFinalScore();
			float sideWheelieCount = session.wheelieTime.getFinalScore();
			var bulbCount = this.bulbCount;
			float airborneCount = session.airTime.getFinalScore();
		}

		statsRegistered = true;
		GameData.SessionFinished();
		GameData.Upload(null, null);

		if ( !isWatcher && NetworkLobby.IsMultiplayer() ) {
			GameData.Current.driftOnlineMatches.Add(session.rigidPlayer.driftOnlineMatch);
		}
	}

	public void HitBulb()
	{
	}


	// Restart the multi player round...
	
	private IEnumerator AutoRestart()
	{
		autoRestartStarted = true;

		if ( NetworkLobby.EnableMultiplayerFixV0 ) {
			for ( int i = 0; i < PhotonNetwork.playerList.Length; i++ ) {
				var p = PhotonNetwork.playerList[i];
				PhotonNetwork.RemoveRPCs(p);
			}
		}
		do {
			restartCounter--;
			photonView.RPC("UpdateRestartCounter", PhotonTargets.All, restartCounter);
			yield return new WaitForSeconds(1);
		} while ( restartCounter > 0 );

		photonView.RPC("ResetMultiLevel", PhotonTargets.All, PhotonNetwork.player);
	}

	private void destroyAllCones()
	{
		UnityEngine.Object[] tobj = FindObjectsOfType(typeof(pickableObject));
		for ( int j = 0; j < tobj.Length; j++ ) {
			Destroy(tobj[j]);
		}
	}

	[PunRPC]
	public void UpdateRestartCounter(int counterFromServer)
	{
		if ( counterFromServer <= 3 ) {
			if ( PhotonNetwork.isMasterClient ) {
				restartButton.gameObject.SetActiveRecursively(false);
                if (exitButton) {
                    exitButton.gameObject.SetActiveRecursively(true);
                }
                if (freeNosButton) {
                    freeNosButton.gameObject.SetActiveRecursively(false);
                }
			}

			restartCountdown.gameObject.SetActive(true);
			restartCountdown.text = counterFromServer + "";
		} else {
			restartCountdown.gameObject.SetActive(false);
		}
	}

	[PunRPC]
	public IEnumerator ResetMultiLevel(PhotonPlayer sender)
	{
		if ( isRestarting ) {
			yield break;
		}
		isRestarting = true;

		if ( !enabled ) {
			yield break;
		}
		enabled = false;

		if ( !NetworkLobby.EnableMultiplayerFixV0 ) {
			Time.timeScale = 1;
		}

		PhotonNetwork.RemoveRPCs(PhotonNetwork.player);
		if ( !NetworkLobby.EnableMultiplayerFixV0 ) {
			if ( session.PlayerCar != null ) {
				PhotonNetwork.Destroy(session.PlayerCar);
			}

			yield return new WaitForSeconds(2);
		}

		if ( PhotonNetwork.isMasterClient ) {
			var roomProperty = new ExitGames.Client.Photon.Hashtable();
			roomProperty["BlueTeamScore"] = 0;
			roomProperty["RedTeamScore"] = 0;
			PhotonNetwork.room.SetCustomProperties(roomProperty, null, NetworkLobby.UseWebRooms);
		} else {
			PhotonNetwork.room.customProperties["BlueTeamScore"] = 0;
			PhotonNetwork.room.customProperties["RedTeamScore"] = 0;
		}

		ProgressLoadingMultiLevel.loadLevel(Application.loadedLevelName, stopTransmition);

		if ( NetworkLobby.EnableMultiplayerFixV0 ) {
			for ( int i = 0; i < PhotonNetwork.playerList.Length; i++ ) {
				var p = PhotonNetwork.playerList[i];
				if ( p.customProperties.ContainsKey("watcher") && (bool)p.customProperties["watcher"] ) {
					p.customProperties["score"] = -1;
					p.customProperties["stats_score"] = -1;
				} else {
					p.customProperties["score"] = 0;
					p.customProperties["stats_score"] = 0;
				}
			}
		} else {
			PhotonNetwork.isMessageQueueRunning = true;
            PhotonNetwork.SetReceivingEnabled(10, true);
            PhotonNetwork.SetSendingEnabled(10, true);
		}
	}

	void stopTransmition()
	{
		PhotonNetwork.SetReceivingEnabled(10, false);
		PhotonNetwork.SetSendingEnabled(10, false);
		PhotonNetwork.isMessageQueueRunning = false; 
    }

	public void OnMasterClientSwitched(PhotonPlayer player)
	{
		StopCoroutine("_OnMasterClientSwitched");
		StartCoroutine("_OnMasterClientSwitched", player);
	}

	private IEnumerator _OnMasterClientSwitched(PhotonPlayer player)
	{
		yield return new WaitForSeconds(1f);

		var gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;

		if ( player == PhotonNetwork.player && session.isGameOver ) {
			restartCounter = 4;
			restartButton.gameObject.SetActiveRecursively(true);
			if ( exitButton ) {
				exitButton.gameObject.SetActiveRecursively(true);
			}
            if ( freeNosButton ) {
                freeNosButton.gameObject.SetActiveRecursively(false);
            }
			StopCoroutine("AutoRestart");
			StartCoroutine("AutoRestart");
		}

		if ( FootballGameController.Instance != null ) {
			photonView.RPC("callUpdateTeamRank", PhotonTargets.All);
		} else if ( !isFreeMode ) {
			updateRankLabel();
		}
    }

	private void OnApplicationPause(bool paused)
	{
		if ( paused ) {
			if ( !NetworkLobby.EnableSwitchMasterServer ) {
				PhotonNetwork.Disconnect();
			}
		}
	}

	private void createMyCar(int viewID, string prefabName, Vector3 pos, Quaternion rot)
	{
		var prefab = Resources.Load<GameObject>(prefabName);
		if ( prefab == null ) {
			Debug.LogError("Can not load " + prefabName);
			return;
		}

		prefab.GetPhotonView().viewID = viewID;

		var go = Instantiate(prefab, pos, rot) as GameObject;
		go.GetPhotonView().viewID = viewID;
		go.AddComponent<FlameCreator>();
		createdByRPC = go;

		//look at cone target
		var carInterior = go.GetComponent<CarInterior>();
		if ( carInterior != null && carInterior.coneDir != null && !isFreeMode ) {
			carInterior.coneDir.target = nextCone.transform;
		}
	}

    private IEnumerator refreshSupply()
    {
        while ( session == null ) {
            yield return null;
        }

        while ( session.PlayerCar == null ) {
            yield return null;
        }

        var supplyButton = session.PlayerCar.GetComponent<Supplysupport>();
        if (supplyButton == null) {
            RelayGUIInput.instance.supplyButton.SetActive(false);
            yield break;
        }

        var spawns = FindObjectsOfType<SupplySpawnPoint>();
        if (spawns == null || spawns.Length == 0) {
            RelayGUIInput.instance.supplyButton.SetActive(false);
            yield break;
        }

        RelayGUIInput.instance.supplyButton.SetActive(true);
        var lastTimeString = PlayerPrefsWrapper.GetString("supply_last_use", "0");
        RelayGUIInput.instance.lastSupplyUseTime = long.Parse(lastTimeString);

        int refillTime = RelayGUIInput.supplyRefillTime;
        bool isReady = false;

        while (true)
        {
            float diff = NetworkLobby.ServerTime - RelayGUIInput.instance.lastSupplyUseTime;
            diff /= 1000f;
            float progress = (diff / refillTime) * 100f;

            //Is tank refilled?
            if (progress >= 100)
            {
                //Means it is ready but not updated yet
                if (!isReady) {
                    yield return StartCoroutine(NetworkLobby.getServerTime());

                    diff = NetworkLobby.ServerTime - RelayGUIInput.instance.lastSupplyUseTime;
                    diff /= 1000f;
                    progress = (diff / refillTime) * 100f;

                    // if after update still progress >=100, than its good to enable stuffs
                    if (progress < 100) {
                        Debug.LogError("Hack detected");
                    } else {
                        progress = 100;
                        utiles.enableChildrenByName(RelayGUIInput.instance.supplyButton.transform, true, "icon");
                        RelayGUIInput.instance.supplyButton.collider.enabled = true;
                        RelayGUIInput.instance.supplyLabel.color = Color.red;
                        RelayGUIInput.instance.supplyLabel.text = "Ready";
                        isReady = true;
                    }
                }
            }
            else
            {
                if (isReady) {
                    isReady = false;
                }
                RelayGUIInput.instance.supplyLabel.color = Color.white;
                utiles.enableChildrenByName(RelayGUIInput.instance.supplyButton.transform, false, "icon");
                RelayGUIInput.instance.supplyButton.collider.enabled = false;

                float timeLeft = (int)(refillTime - (NetworkLobby.ServerTime - RelayGUIInput.instance.lastSupplyUseTime) / 1000);
                var h = (int)(timeLeft / 3600f);
                timeLeft = timeLeft % 3600f;
                var m = (int)(timeLeft / 60f);
                timeLeft = timeLeft % 60f;
                var sec = (int)timeLeft;

                RelayGUIInput.instance.supplyLabel.text = h + ":" + m + ":" + sec;
            }

            RelayGUIInput.instance.supplyProgress.progress = (int)progress;
            yield return new WaitForSeconds(1f);
        }
    }

    private IEnumerator refreshPortal()
    {
	    while (session.PlayerCar == null) {
	        yield return null;
	    }

        var portalSupport = session.PlayerCar.GetComponent<PortalSupport>();
        if (portalSupport == null) {
            RelayGUIInput.instance.portalButton.SetActive(false);
            yield break;
        }

        if (PortalSpawner.instance == null) {
            RelayGUIInput.instance.portalButton.SetActive(false);
            yield break;
        }
        
        RelayGUIInput.instance.portalButton.SetActive(true);
        var lastTimeString = PlayerPrefsWrapper.GetString("portal_last_use", "0");
        RelayGUIInput.instance.lastPortalUseTime = long.Parse(lastTimeString);

        int refillTime = RelayGUIInput.portalRefillTime;
        bool isReady = false;

        while (true)
        {
            float diff = NetworkLobby.ServerTime - RelayGUIInput.instance.lastPortalUseTime;
            diff /= 1000f;
            float progress = (diff / refillTime) * 100f;

            //Is tank refilled?
            if (progress >= 100) {
                //Means it is ready but not updated yet
                if ( !isReady ) {
                    yield return StartCoroutine(NetworkLobby.getServerTime());

                    diff = NetworkLobby.ServerTime - RelayGUIInput.instance.lastPortalUseTime;
                    diff /= 1000f;
                    progress = (diff / refillTime) * 100f;

                    // if after update still progress >=100, than its good to enable stuffs
                    if ( progress < 100 ) {
                        Debug.LogError("Hack detected");
                    } else {
                        progress = 100;
                        utiles.enableChildrenByName(RelayGUIInput.instance.portalButton.transform, true, "icon");
                        RelayGUIInput.instance.portalButton.collider.enabled = true;
                        RelayGUIInput.instance.portalLabel.color = Color.red;
                        RelayGUIInput.instance.portalLabel.text = "Ready";
                        isReady = true;
                    }
                }
            } else {
                if ( isReady ) {
                    isReady = false;
                }
                RelayGUIInput.instance.portalLabel.color = Color.white;
                utiles.enableChildrenByName(RelayGUIInput.instance.portalButton.transform, false, "icon");
                RelayGUIInput.instance.portalButton.collider.enabled = false;

                float timeLeft = (int) (refillTime - (NetworkLobby.ServerTime - RelayGUIInput.instance.lastPortalUseTime) / 1000);
                var h = (int) (timeLeft / (3600f));
                timeLeft = timeLeft % (3600f);
                var m = (int) (timeLeft / (60f));
                timeLeft = timeLeft % (60f);
                var sec = (int) timeLeft;

                RelayGUIInput.instance.portalLabel.text = h + ":" + m + ":" + sec;
            }

            RelayGUIInput.instance.portalProgress.progress = (int) progress;
            yield return new WaitForSeconds(1f);
        }
    }

	public void Like(NetworkRigidbody player)
	{
		player.likes++;

		PhotonPlayer owner = player.owner;
		string playerId = (string)owner.customProperties["ID"];
		var bundle = "com.norvotor.turboleague";
		if ( owner.customProperties.ContainsKey("bundle") ) {
			bundle = (string)owner.customProperties["bundle"];
		}
		GameData.LikeUsed(playerId, bundle);

		photonView.RPC("IGotLike", player.owner, PlayerPrefsWrapper.GetString("playerName", string.Empty), GameConfig.bundleIdentifier);
	}

	[PunRPC]
	private IEnumerator IGotLike(string sender, string bundle)
	{
		Debug.Log("IGotLike  sender == " + sender + " bundle == " + bundle);
		GUIManager.instance.likesAnimation.SetActive(true);
		GUIManager.instance.likeLabel.text = sender;
		yield return new WaitForSeconds(2);
		GUIManager.instance.likesAnimation.SetActive(false);
	}
}
