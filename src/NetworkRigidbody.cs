/*
 * Keeps one car in step with its copies on other clients over Photon, and holds that car's
 * per-match scores and state. The owner writes its transform, velocities, inputs, NOS, visibility
 * and jump data into the stream each tick. Every other client reads them into a timestamped State
 * and keeps the last accepted inputs. FixedUpdate then steers the remote copy toward an
 * extrapolated pose: small gaps get velocity-change forces and torque, large gaps get a direct
 * blend, and long silences freeze the car. RPCs carry one-off events such as init, teleport,
 * pause, textures and music, and collision callbacks record recent car bumps and ball hits.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkRigidbody : Photon.MonoBehaviour
{
	/// <summary>
	/// Values are distinct powers of two, so several roles can be set at once in the int
	/// playerType; for example Player | MultiPlayer | IsMine is 1 + 4 + 8 = 13.
	/// </summary>
	public enum PlayerType
	{
		None = 0,
		Player = 1,
		AI = 2,
		MultiPlayer = 4,
		IsMine = 8
	}
	
	public bool sendVel = true;
	
	/// <summary>
	/// The last accepted remote inputs. FixedUpdate replays them into carControl every step, and a
	/// skipped packet restores them over the values it just read.
	/// </summary>
	private CarInput lastCarInput = new CarInput();
	
	public double m_InterpolationBackTime = 0.2;
	public double m_ExtrapolationLimit = 0.5;
	
	public bool sparkFlag = true;
	internal int sessionId;
	public int likes;
	
	PlateData plateData = new PlateData();
	public DriftOnlineMatch driftOnlineMatch = new DriftOnlineMatch();	
	
	internal struct CarInput
	{
		internal float motorInput;
		internal float steerInput;
		internal int gearInput;
		internal float brakeInput;
		internal float handbrakeInput;
		internal bool flagOut;
		internal bool honkHorn;
		internal bool lightsOn;
		internal bool hazardsOn;
		internal bool sirenOn;
	}
	
	internal struct State
	{
		internal double timeProcess;
		internal double timestampCln;
		internal double timestampSrv;
		internal double timestampCorrection;
		internal Vector3 pos;
		internal Vector3 velocity;
		internal Quaternion rot;
		internal Vector3 angularVelocity;
	}
	
	/// <summary>
	/// Bit mask of PlayerType flags, read and written through the Is* properties below. receiveInit
	/// overwrites it as a whole.
	/// </summary>
	private int playerType = (int)PlayerType.None;
	/// <summary>
	/// Copies of the flag bits and counters, refreshed in every FixedUpdate so they can be seen in
	/// the inspector; nothing reads them back.
	/// </summary>
	public bool IsPlayerDebug;
	public bool IsAIDebug;
	public bool IsMultiplayerDebug;
	public bool IsMineDebug;
	public int networkGroupDebug;
	private int oneTimeDone = 0;
	
	public PhotonPlayer _owner=null;
	public string playerId;
	
	/// <summary>
	/// Each of these four properties tests, sets or clears one bit, leaving the other bits as they
	/// were.
	/// </summary>
	public bool IsPlayer
	{
		get { return (playerType & (int)PlayerType.Player)!=0; }
		set { if(value) {playerType|=(int)PlayerType.Player;} else {playerType &= ~(int)PlayerType.Player;}  }	
	}
	public bool IsAI
	{
		get { return (playerType & (int)PlayerType.AI)!=0; }
		set { if(value) {playerType|=(int)PlayerType.AI;} else {playerType &= ~(int)PlayerType.AI;} }	
	}
	public bool IsMultiplayer
	{
		get { return (playerType & (int)PlayerType.MultiPlayer)!=0; }
		set { if(value) {playerType|=(int)PlayerType.MultiPlayer;} else {playerType &= ~(int)PlayerType.MultiPlayer;} }	
	}
	public bool IsMine
	{
		get { return (playerType & (int)PlayerType.IsMine)!=0; }
		set { if(value) {playerType|=(int)PlayerType.IsMine;} else {playerType &= ~(int)PlayerType.IsMine;} }	
	}
	/// <summary>
	/// The setter copies the player's name into playerId, so it expects a non-null player.
	/// </summary>
	public PhotonPlayer owner
	{
		get {return _owner;}
		set {_owner = value; playerId = _owner.name;}
	}
	
	public CarControl carControl;
	/// <summary>
	/// Static counter shared by all instances. Awake hands the next value to myId only in
	/// multiplayer mode.
	/// </summary>
	static int id = 0;
	int myId;
	
	/// <summary>
	/// State for freeze the car if stream from network delay for long time
   	/// </summary>
	private bool freezeByDelay = false;
	private Vector3 freezByDelayPos = Vector3.zero;
	private Quaternion freezByDelayRot = Quaternion.identity;
	
	private int snowmanBusted = 0;
	public int SnowmanBusted 
	{
		get
		{
			return snowmanBusted;	
		}
		set
		{
			snowmanBusted = value;
		}
	}
	
	private int hatsOff = 0;
	public int HatsOff 
	{
		get
		{
			return hatsOff;	
		}
		set
		{
			hatsOff = value;
		}
	}
	
	public Transform lastConeTransform;
	public int ConeCollectedDebug;
	private int coneCollected = 0;
	public int ConeCollected 
	{
		get
		{
			return coneCollected;	
		}
		set
		{
			coneCollected = value;
		}
	}
	
	internal int score = 0;
	internal int stats_score = 0;
	private int coneSpreeCount = 0;
	public int ConeSpreeCount 
	{
		get
		{
			return coneSpreeCount;	
		}
		set
		{
			coneSpreeCount = value;
		}
	}
	
	private double rallyTime = 0;
	public double RallyTime 
	{
		get
		{
			return rallyTime;	
		}
		set
		{
			rallyTime = value;	
		}
	}
	
	public float coneValue = 0.0f;
	
	public string itemCollected = "";
	
	internal Texture2D faceImage;
	
	/// <summary>
	/// Finds a car by linear search of the session's car list, comparing owner IDs rather than
	/// references. Null entries and cars with no owner are skipped. Returns null for a null player
	/// or when no car matches.
	/// </summary>
	public static NetworkRigidbody Get(PhotonPlayer player)
	{
		if (player == null) return null;
		GameSession session = GameSession.Instance;
		for(int i = 0; i < session.cars.Count; i++)
		{
            NetworkRigidbody networkRigidbody = session.cars[i];
			if(networkRigidbody == null || networkRigidbody.owner == null) {
				continue;
			}
			if (networkRigidbody.owner.ID == player.ID) return session.cars[i];
		}
		return null;
	}
	
	/// <summary>
	/// In multiplayer, records a cone pickup by this car, but only when the caller's playerCount is
	/// above 1. The stored PlayerCount is taken from the current Photon player list, not from the
	/// argument.
	/// </summary>
	public void ConeIsCollectedByMe(int playerCount)
	{
		if(NetworkLobby.IsMultiplayer())
		{
			DriftOnlineConeCollect driftOnline = new DriftOnlineConeCollect();
			driftOnline.CollectedByMe = true;
			driftOnline.PlayerCount = PhotonNetwork.playerList.Length;
			if(playerCount > 1) driftOnlineMatch.PlayConeCollected.Add(driftOnline);
		}
	}
	
	/// <summary>
	/// Same as ConeIsCollectedByMe, except CollectedByMe is left at its default, which marks the
	/// pickup as made by another car.
	/// </summary>
	public void ConeIsCollectedByOther(int playerCount)
	{
		if(NetworkLobby.IsMultiplayer())
		{
			DriftOnlineConeCollect driftOnline = new DriftOnlineConeCollect();
			driftOnline.PlayerCount = PhotonNetwork.playerList.Length;
			if(playerCount > 1) driftOnlineMatch.PlayConeCollected.Add(driftOnline);
		}
	}

	//Used for calculating burnout cone collection, for those who just hit the burnout but
	//weren't in the exact right spot when that received the cone collection event.
	internal class CarHit
	{
		internal NetworkRigidbody car;
		internal float				time;
	}
	/// <summary>
	/// Bumps are appended in time order by OnCollisionEnter, and FixedUpdate drops entries older
	/// than 2 seconds from the front. The list therefore stays sorted oldest first.
	/// </summary>
	internal LinkedList<CarHit> carHits = new LinkedList<CarHit>();
	/// <summary>
	/// Walks from the newest entry backwards and returns the first hit whose time is strictly
	/// earlier than the given time, so the result is the most recent bump before that moment.
	/// Returns null if there is none, including when the list is empty.
	/// </summary>
	internal CarHit getLastCarHitBefore(float time)
	{
		for (LinkedListNode<CarHit> h=carHits.Last;h!=null;h=h.Previous)
		{
			if (h.Value.time<time)
			{
				return h.Value;
			}
		}
		return null;
	}
	
	public Vector3 JumpVector = Vector3.zero;
	public Vector3 JumpTorqueVector = Vector3.zero;
	
	private bool isJumping=false;
	public bool IsJumping
	{
		get
		{
			return isJumping;	
		}
		set
		{
			isJumping = value;	
		}
	}

	/// <summary>
	/// Time of the last jump; tricks are not repeated on the same jump.
	/// </summary>
	public float lastJumpTime = 0; //Prevents tricks from being done again on the same jump
	public int jumpCount = 0;
	
	/// <summary>
	/// Countdown in seconds, reduced each physics step. While it is above zero, FixedUpdate skips
	/// writing position and rotation directly but still copies velocities and applies forces.
	/// </summary>
	internal float pauseTransformStreamingFor = -1f;
	
	internal bool NosUsed = false;
	internal CarStateAction lastRuning = CarStateAction.NonDriving;
	
	private int carBodyLayer;
	private int soccerballLayer;
	
	private float hasOwnerElapsed;
	internal int ping;
	internal float pingFactor;
	
	/// <summary>
	/// Not read or written in the code shown here.
	/// </summary>
	private List<AudioSource> allPlayedAudio = new List<AudioSource>();
	
	/// <summary>
	/// Runs after Awake. Outside multiplayer it only marks the car as local and disables the
	/// component. Otherwise it makes sure a CarControl and a Lights component exist, then sets up
	/// the dirt projector from the scene parameters.
	/// </summary>
	void Start()
	{
		if(GameSession.Instance.mode!=GameSession.Mode.Multiplayer)	
		{
			IsMine = true;
			enabled=false;
			return;
		}
		if (carControl==null)
		{
			carControl = GetComponent<CarControl>();
		}
		Lights lights = gameObject.GetComponent<Lights>();
		if (lights == null)
		{
			lights = gameObject.AddComponent<Lights>();
		}
		
		bool hasSnow = SceneParameters.ParamExist("Snow");
		bool hasSand = SceneParameters.ParamExist("Sand");
		
		// The dirt projector is switched on only when the scene has a Snow or a Sand parameter.
		// Snow is checked first, so a scene with both gets the snow tint.
		utiles.enableChildrenByName(gameObject.transform, hasSnow || hasSand, "Projector_Dirt");
		
		if (hasSnow || hasSand){
			Projector dirtProjector = utiles.findChildByName<Projector>(gameObject.transform, "Projector_Dirt", false);
			if (dirtProjector != null && dirtProjector.material != null) {
				if(hasSnow)
				{
					dirtProjector.material.color = new Color32(158, 170, 178, 217);
				}
				else
				{
					dirtProjector.material.color = new Color32(204, 120, 66, 200);
				}
			}
		}
	}
	
	/// <summary>
	/// Caches the layer numbers and the AI component. Outside multiplayer it attaches the locally
	/// stored number plate, reads the flag country, marks the car as local and disables this
	/// component, so no network smoothing runs. In multiplayer it assigns a running id, sets the
	/// Photon group and adds the smoke component.
	/// </summary>
	private void Awake()
	{
		ai = GetComponent<AICar>();
		carBodyLayer = LayerMask.NameToLayer("carbody");
		soccerballLayer = LayerMask.NameToLayer("soccerball");
		if(GameSession.Instance.mode!=GameSession.Mode.Multiplayer)	
		{
			NumbersPlatesPrefabs plates = NumbersPlatesPrefabs.Instance;
			if(plates) {
				plates.LinkToCar(gameObject, NumberPlateSetter.player_Area_plate, NumberPlateSetter.player_code_plate, NumberPlateSetter.player_number_plate);
			}
			enabled=false;
			IsMine = true;
			
			// get flag info
			country =  PlayerPrefsWrapper.GetString("car_CountryCode");
			// Falls back to the encrypted preference, and then to the configured default flag,
			// when no car country code is stored.
			if (string.IsNullOrEmpty(country)) {
		        country = EncryptedPlayerPrefs.GetString("Country",ConfigFile.defaultFlag);
			}
		}
		else
		{
			myId = id;
			id++;
			
			oneTimeDone = 0;
			
			carControl = GetComponent<CarControl>();
			plate = gameObject.GetComponentInChildren<AttachPlate>();
			photonView.group = 10;
			gameObject.AddComponent<CarSmoke>();
		}
	}
	
	/// <summary>
	/// Adds a floating name label, and a team badge where one exists, to another player's car. This
	/// happens only when the time-trial controller is present and the game is in free or watcher
	/// mode or a football match is running. Nothing is added for the local player's own car, or
	/// when the prefab or the "CoM" child is missing.
	/// </summary>
	public void ShowName(PhotonPlayer owner, string team)
	{
		bool named = false; 
		if (InitializeMultiplayerTimeTrialMode.instance != null)
		{
			if (InitializeMultiplayerTimeTrialMode.instance.isFreeMode || InitializeMultiplayerTimeTrialMode.instance.isWatcher)
			{
				named = true;
			}
			else if (FootballGameController.Instance != null)
			{
				named = true;
			}
			else 
				named = false;
		}
		
		if(named && owner != null && PhotonNetwork.player != owner)
		{
			GameObject pName = (GameObject)Resources.Load( "PlayerName");
			GameObject temp = null;
			if(pName!=null)
			{
				temp = (GameObject)Instantiate(pName, new Vector3(0F, 0F, 0F), new Quaternion(0F, 0F, 0F, 0F));
				nameObject = temp;
				Transform center = utiles.findChildByName<Transform>(transform, "CoM", false);
				if(center != null)
				{
					temp.transform.SetParent(center);
					temp.transform.localPosition = new Vector3();
					temp.transform.localRotation = new Quaternion();
					UILabel pplate = utiles.findChildByName<UILabel>(transform, "ppname", false);
					if(pplate != null)
					{
						if(owner != null)
						{
							pplate.text = owner.name;
						}
						CarLOD lod = gameObject.GetComponent<CarLOD>();
						if(lod != null)
						{
							lod.playerName = pplate;	
						}
					}
					UITextureDynamic pTeam = utiles.findChildByName<UITextureDynamic>(transform, "ppteam", false);
					if(pTeam != null)
					{
						// Any team other than "Red", including null, gets the blue badge.
						string fileName = team == "Red" ? "Red_team" : "Blue_team";
						pTeam.File = "TurboBall/" + fileName;
						CarLOD lod = gameObject.GetComponent<CarLOD>();
						if(lod != null)
						{
							lod.playerTeam = pTeam;	
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// This is called when PhotonNetwork.Instantiate finishes instatiating.
	/// This is called on all clients for any given networked object.
	/// </summary>
	/// <param name="info">Info.</param>
	void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		// Every networked car is put in Photon group 10 on every client, matching the group Awake
		// sets in multiplayer.
		photonView.group = 10;		
		gameObject.AddComponent<FlameCreator>();
	}
	
	/// <summary>
	/// Coroutine that fills in the local identity only for the car this client owns: its owner, its
	/// display name when it is a player, and its country with the same fallbacks as Awake. It then
	/// yields once.
	/// </summary>
	public IEnumerator SetMultiplayerInfo()
	{
		if(photonView.isMine)
		{
			IsMine = true;
			owner = PhotonNetwork.player;
			if(IsPlayer)
			{
				name = PlayerPrefsWrapper.GetString("playerName");
			}
			country =  PlayerPrefsWrapper.GetString("car_CountryCode");
			if (string.IsNullOrEmpty(country)) {
		        country = EncryptedPlayerPrefs.GetString("Country",ConfigFile.defaultFlag);
			}
			if(IsPlayer)
			{
			}
		}
		yield return null;
	}
	
	
	
	/// <summary>
	/// Sent to the remote copies of a car. They take the sender's whole role mask, then clear the
	/// IsMine bit so the copy never counts as local. The copy also drops its UIPanel, gets a red
	/// minimap cone and hidden NOS, and is registered with the racing system as one of its AI cars.
	/// </summary>
	[PunRPC]
	void receiveInit(int playerType)
	{
		this.playerType = playerType;
		IsMine = false;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel) {
			GameObject.Destroy(panel);
		}
		Transform camCone = transform.FindChild("cone");
		if( camCone != null)
		{
			camCone.gameObject.layer = LayerMask.NameToLayer("miniMap");
			camCone.renderer.material = new Material(camCone.renderer.material);
			camCone.renderer.material.color = Color.red;
		}
		RacingSystem rSys = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;	
		if(rSys != null)
		{
			rSys.aiCars.Add(gameObject);	
		}
		Transform nosTransform = transform.FindChild("NOS");
		if (nosTransform) {
			nosTransform.gameObject.SetActiveRecursively(false);
		}
	}
	
	[PunRPC]
	void receiveOwner(PhotonPlayer owner)
	{
		this.owner = owner;
	}
	
	[PunRPC]
	void receiveName(string name)
	{
		this.name = name;
	}

	[PunRPC]
	void receiveCountry(string _country)
	{
		country = _country;
	}

	[PunRPC]
	void receiveNumberPlate(string player_Area_plate, string player_code_plate, string player_number_plate)
	{
		NumbersPlatesPrefabs plates = NumbersPlatesPrefabs.Instance;
		if(plates) {
			plates.LinkToCar(gameObject, player_Area_plate,player_code_plate,player_number_plate);
		}		
	}	

	/// <summary>
	/// The teleported flag is set before any checks, so it is set even when a non-owner call
	/// returns early. In multiplayer only the owner acts, and it sends the RPC to All, which moves
	/// its own car too. Offline the car is moved directly, and its velocities and driving inputs
	/// are zeroed.
	/// </summary>
	public void Teleport(Vector3 pos, Quaternion rot)
	{
		teleported = true;
		if(GameSession.Instance.mode == GameSession.Mode.Multiplayer)
		{
			if (!photonView.isMine) return;
			photonView.RPC("teleportRPC", PhotonTargets.All, pos, rot);
		}
		else
		{
			transform.position = pos;
			transform.rotation = rot;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			
			carControl.motorInput = 0f;
			carControl.brakeInput = 0f;
			carControl.steerInput = 0f;
			carControl.handbrakeInput = 0f;
		}
	}
	
	/// <summary>
	/// Unlike the offline branch of Teleport, this leaves carControl inputs as they are, so the
	/// next stream packet or FixedUpdate supplies them.
	/// </summary>
	[PunRPC]
	void teleportRPC(Vector3 pos, Quaternion rot)
	{
		transform.position = pos;
		transform.rotation = rot;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}
	
	/// <summary>
	/// Index selects one of the car's SetTextureFromPlayerPref children in GetComponentsInChildren
	/// order. An index out of range is ignored.
	/// </summary>
	[PunRPC]
	public void setCarTexture(string text, int index)
	{
		SetTextureFromPlayerPref[] childsSetter = gameObject.GetComponentsInChildren<SetTextureFromPlayerPref>();
		if (index < 0 || index >= childsSetter.Length)
		{
			return;
		}
		childsSetter[index].doSet(text);
	}
	
	[PunRPC]
	void receiveBoardInfo(string selectedCar, string driverName, string playerImage)
	{
		// SendMessage with DontRequireReceiver, so a board without these handlers is not an error.
		Transform board = transform.FindChild("InfoBoard");
		if(board != null)
		{
			board.gameObject.SendMessage("SetCarName", selectedCar, SendMessageOptions.DontRequireReceiver);	
			board.gameObject.SendMessage("SetDriverName", driverName, SendMessageOptions.DontRequireReceiver);
			board.gameObject.SendMessage("SetImageName", playerImage, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// These setters only turn flags on; turning them off is left to incoming stream data or to
	/// ResetInput.
	/// </summary>
	public void SetHonkHorn()
	{
		carControl.honkHorn = true;
	}
	
	public void SetFlagOut()
	{
		carControl.flagOut = true;
	}
	
	public void SetLightsOn()
	{
		carControl.lightsOn = true;
	}
	
	public void SetSirenOn()
	{
		carControl.sirenOn = true;
	}
	
	public void SetHazardsOn()
	{
		carControl.hazardsOn = true;
	}
	
	/// <summary>
	/// Coroutine that puts an unlit material on the "pole" flag mesh, with a flag texture loaded by
	/// name from Resources. It stops early when the pole or its SkinnedMeshRenderer is missing. If
	/// no texture matches the name, the material has no texture.
	/// </summary>
	internal IEnumerator SetFlagTo(string _flag)
	{
		Transform flag = utiles.findChildByName<Transform>(transform, "pole", false);
		if(flag==null) yield break;
		
		SkinnedMeshRenderer carflagMesh = flag.GetComponent<SkinnedMeshRenderer>();
		
		if (carflagMesh == null)
        {
            Debug.LogError("Can not find SkinnedMeshRenderer in car " + gameObject.name);
            yield break;
        }

        Material[] mats = new Material[1];
        carflagMesh.renderer.materials=mats;
		carflagMesh.transform.parent.gameObject.SetActive(true);
		mats[0] = new Material(Shader.Find("Unlit/Texture"));

        Texture2D t2d = Resources.Load(
			"theme1/HD/flags/flag_"+_flag,
			typeof(Texture2D)) as Texture2D;

        mats[0].mainTexture = t2d;
        if (mats[0] != null && carflagMesh != null)
        {
            carflagMesh.renderer.materials = mats;
        }
		

	}
	
	[PunRPC]
	void receiveFlag(string data)
	{
	}
	
	public void Pause() 
	{
	}
	
	private bool freez = false;
	private Vector3 freezPos = Vector3.zero;
    private Quaternion freezRot = Quaternion.identity;
	
	/// <summary>
	/// Stores the current local pose. FixedUpdate then pins the car there with zero velocity until
	/// receiveResume clears freez.
	/// </summary>
	[PunRPC]
	void receivePause() 
	{
		freez = true;
		freezPos =  transform.localPosition;	
		freezRot =  transform.localRotation;	
	}
	
	public void Resume() 
	{
	}
	
	[PunRPC]
	void receiveResume() {
		freez = false;
	}
	
	[PunRPC]
	void fireToggle() {
		gameObject.SendMessage("FireToggle", SendMessageOptions.DontRequireReceiver);
	}
	
	public float lastMessageTime;
	
	/// <summary>
	/// Writer and reader must handle the same fields in the same order: position, velocity,
	/// rotation, angular velocity, NOS, the five analog and gear inputs, the five light and horn
	/// flags, visibility, the jump flag, the two jump vectors, the send time and the message
	/// counter. Any field added to one side must be added to the other at the same place.
	/// lastMessageTime is updated in both directions and is what checkCarDuplication compares.
	/// </summary>
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
		if (stream.isWriting)
        {
			lastMessageTime = Time.timeSinceLevelLoad;
			
            Vector3 pos = transform.position;
            Quaternion rot = transform.rotation;
            Vector3 vel = rigidbody.velocity;
			Vector3 angVel = rigidbody.angularVelocity;
            
            stream.Serialize(ref pos);
			
			stream.Serialize(ref vel);
            
            stream.Serialize(ref rot);
			
			stream.Serialize(ref angVel);

            float motor = carControl.motorInput;
            float steer = carControl.steerInput;
            int gear = carControl.gearInput;
            float brake = carControl.brakeInput;
            float handbrake = carControl.handbrakeInput;
            bool flagOut = carControl.flagOut;
            bool honkHorn = carControl.honkHorn;
            bool lightsOn = carControl.lightsOn;
            bool hazardsOn = carControl.hazardsOn;
            bool sirenOn = carControl.sirenOn;

            stream.Serialize(ref NosUsed);
            stream.Serialize(ref motor);
            stream.Serialize(ref steer);
            stream.Serialize(ref gear);
            stream.Serialize(ref brake);
            stream.Serialize(ref handbrake);
            stream.Serialize(ref flagOut);
            stream.Serialize(ref honkHorn);
            stream.Serialize(ref lightsOn);
            stream.Serialize(ref hazardsOn);
            stream.Serialize(ref sirenOn);
			stream.Serialize(ref visible);
			stream.Serialize(ref isJumping);
			stream.Serialize(ref JumpVector);
			stream.Serialize(ref JumpTorqueVector);

			// Counter incremented once per packet sent and written last. Its running value reaches
			// the reader as messageNumber.
			m_msgCount++;
			float ts1 = Time.timeSinceLevelLoad;
	        stream.Serialize(ref ts1);
				
			stream.Serialize(ref m_msgCount);
        }
        else
        {
			lastMessageTime = Time.timeSinceLevelLoad;
						
			Vector3 posReceived = Vector3.zero;
			Vector3 velReceived = Vector3.zero;
			
			Quaternion rot =Quaternion.identity;
			Vector3 angVelReceived = Vector3.zero;
			
			stream.Serialize(ref posReceived);
			stream.Serialize(ref velReceived);
			stream.Serialize(ref rot);
			stream.Serialize(ref angVelReceived);
			
			bool nosUsed = false;
			stream.Serialize(ref nosUsed);
			// Inputs are read straight into carControl. If the packet is skipped below, they are
			// restored from lastCarInput.
			stream.Serialize(ref carControl.motorInput);
			stream.Serialize(ref carControl.steerInput);
			stream.Serialize(ref carControl.gearInput);
			stream.Serialize(ref carControl.brakeInput);
			stream.Serialize(ref carControl.handbrakeInput);
			stream.Serialize(ref carControl.flagOut);
			stream.Serialize(ref carControl.honkHorn);
			stream.Serialize(ref carControl.lightsOn);
			stream.Serialize(ref carControl.hazardsOn);
			stream.Serialize(ref carControl.sirenOn);

			bool _visible = false;
			stream.Serialize(ref _visible);
			
			// setVisible is called only when visibility actually changes, so colliders and
			// renderers are not toggled on every packet.
			if(_visible != visible)
			{
				setVisible(_visible);
				visible = _visible;
			}

			bool wantJump = false;
			stream.Serialize(ref wantJump);
			stream.Serialize(ref JumpVector);
			stream.Serialize(ref JumpTorqueVector);

			int messageNumber = 0;
			
			float ts = Time.timeSinceLevelLoad;
			stream.Serialize(ref ts);
			stream.Serialize(ref messageNumber);
			
			// rpc effect ,this code must placed before skip package
			if(lastNosUsedValue != nosUsed)
			{
				if (nosUsed)
				{
					GameSession.Instance.Nos(sessionId);
				}
				else
				{
					GameSession.Instance.NosOff(sessionId);
				}
			}
			lastNosUsedValue = nosUsed;
			
			// skip package
			if(m_HasState && messageNumber==0)
			{
				if(m_State.timestampSrv > ts || messageNumber < m_lastMsg)
				{
					Debug.Log("skip package");
					
					carControl.motorInput= lastCarInput.motorInput;
			        carControl.steerInput= lastCarInput.steerInput;
			        carControl.gearInput= lastCarInput.gearInput;
			        carControl.brakeInput= lastCarInput.brakeInput;
			        carControl.handbrakeInput= lastCarInput.handbrakeInput;
			        carControl.flagOut= lastCarInput.flagOut;
			        carControl.honkHorn= lastCarInput.honkHorn;
			        carControl.lightsOn= lastCarInput.lightsOn;
			        carControl.hazardsOn= lastCarInput.hazardsOn;
			        carControl.sirenOn= lastCarInput.sirenOn;
					return;
				}
			}
			m_lastMsg = messageNumber;
			
            lastCarInput.motorInput = carControl.motorInput;
            lastCarInput.steerInput = carControl.steerInput;
            lastCarInput.gearInput = carControl.gearInput;
            lastCarInput.brakeInput = carControl.brakeInput;
            lastCarInput.handbrakeInput = carControl.handbrakeInput;
            lastCarInput.flagOut = carControl.flagOut;
            lastCarInput.honkHorn = carControl.honkHorn;
            lastCarInput.lightsOn = carControl.lightsOn;
            lastCarInput.hazardsOn = carControl.hazardsOn;
            lastCarInput.sirenOn = carControl.sirenOn;
			
			// timeProcess restarts at 0, so FixedUpdate extrapolates from the moment of arrival.
			// timestampCln is local arrival time and timestampSrv is the sender's level time.
			m_State.timeProcess = 0;
			m_State.timestampCln = Time.timeSinceLevelLoad;
			m_State.timestampSrv = ts;
			m_State.pos = posReceived;
			m_State.velocity = velReceived;
	
			m_State.rot = rot;
			m_State.angularVelocity = angVelReceived;

            if (m_HasPrevState)
            {
                // Half the difference between the gap in send times and the gap in arrival times.
                // Example: sent at 10.0 then 10.1, received at 20.0 then 20.15, gives (0.1 - 0.15)
                // / 2 = -0.025 s, which shortens the extrapolation time. On the first packet there
                // is no previous state, so the value stays 0.
                m_State.timestampCorrection = (m_State.timestampSrv-m_PrevState.timestampSrv
											-(m_State.timestampCln-m_PrevState.timestampCln))/2.0;
            }
            m_PrevState = m_State;
            m_HasPrevState = true;
			m_HasState = true;
			// A jump starts only on the change from not jumping to jumping, using the vectors that
			// came in the same packet.
			if (wantJump && !isJumping) {
				GameSession.Instance.Jump(sessionId,JumpVector,JumpTorqueVector);
			}
			isJumping = wantJump;
        }
    }
	
	/// <summary>
	/// Latest accepted remote state. m_PrevState keeps the one before it for the clock correction.
	/// </summary>
	private NetworkRigidbody.State m_State;
	
	private NetworkRigidbody.State m_PrevState;
	
	private bool m_HasState;
	private bool m_HasPrevState;
	
    private int m_msgCount = 0;
	private int m_lastMsg = 0;
	
	private AttachPlate plate = null;
	
	/// <summary>
	/// Runs for every networked car. The shared work (duplicate check, ping factor for the local
	/// player's car, bump trimming, owner check) comes before the early returns. Only remote copies
	/// that hold a state, are not frozen and are not in replay go on to steer toward the
	/// extrapolated pose.
	/// </summary>
	void FixedUpdate()
	{
		checkCarDuplication();
		if(pauseTransformStreamingFor>0)
		{
			pauseTransformStreamingFor-=Time.fixedDeltaTime;
		}
		
		if(GameSession.Instance!=null && GameSession.Instance.rigidPlayer == this)
		{
			ping = PhotonNetwork.GetPing();
			
			// Linear falloff with ping, capped at 1 but with no lower bound. With illustrative
			// values A = 1.2, B = 0.5, C = 200 and a ping of 100 ms, the factor is 1.2 - 0.5 × 0.5
			// = 0.95.
			pingFactor = carControl.pingFactorA - (carControl.pingFactorB * (ping/carControl.pingFactorC));
			
			if(pingFactor>1) 
				pingFactor = 1;
			
			carControl.pingFactor = pingFactor;
		}
		
		//Clear old car hits
		LinkedListNode<CarHit> crh = carHits.First;
		// Because the list is time-ordered, trimming stops at the first entry no more than 2
		// seconds old.
		while (crh!=null)
		{
			LinkedListNode<CarHit> next = crh.Next;
			if(Time.timeSinceLevelLoad-crh.Value.time>2)
			{
				carHits.Remove(crh);
				crh = next;	
			}
			else
				break;
		}
		// About every 3 seconds of physics time in multiplayer, a car whose owner is no longer in
		// the Photon player list is destroyed and the step ends.
		hasOwnerElapsed += Time.fixedDeltaTime;
		if(hasOwnerElapsed > 3f)
		{
			hasOwnerElapsed = 0.0f;
			if(GameSession.Instance.mode == GameSession.Mode.Multiplayer)
			{
				int index = Array.IndexOf(PhotonNetwork.playerList, owner);
				if(index == -1) {
					Debug.LogError("================ car " + gameObject.name + " has no owner =========== ");
					Destroy(gameObject);
					return;
				}
			}
		}
		
		IsPlayerDebug = IsPlayer;
		IsAIDebug = IsAI;
		IsMineDebug = IsMine;
		IsMultiplayerDebug = IsMultiplayer;
		ConeCollectedDebug = coneCollected;
		networkGroupDebug = photonView.group;
		// A paused car is held at its stored local pose. This applies to owned and remote cars
		// alike, since it comes before the ownership check.
		if(freez)
		{
			transform.localPosition = freezPos;	
			transform.localRotation = freezRot;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			return;
		}
		if (photonView.isMine)
			return;
		
		if (!m_HasState) { //Wrong buffer values in first few seconds
			return;
		}
		
		// The car freezes once more than 2 seconds have passed since the last accepted packet.
		// While frozen it stays at the pose captured then. When fresh data brings the gap back
		// under 2 seconds, it jumps straight to the latest received pose and velocities.
		if(!freezeByDelay)
		{
			freezeByDelay = (Time.timeSinceLevelLoad-m_State.timestampCln)>2.0;
			if (freezeByDelay)
			{
				Debug.Log("freezeByDelay");
				freezByDelayPos = rigidbody.position;
				freezByDelayRot = rigidbody.rotation;
				rigidbody.velocity=Vector3.zero;
				rigidbody.angularVelocity=Vector3.zero;
				return;
			}
		}
		if(freezeByDelay)
		{
			transform.localPosition = freezByDelayPos;	
			transform.localRotation = freezByDelayRot;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			
			freezeByDelay = (Time.timeSinceLevelLoad-m_State.timestampCln)>2.0;
			if (!freezeByDelay)
			{
				//Unfreeze car
				transform.localPosition = m_State.pos;
				transform.localRotation = m_State.rot;
				rigidbody.velocity = m_State.velocity;
	            rigidbody.angularVelocity = m_State.angularVelocity;
			}
			return;
		}
		
		// The last accepted inputs are replayed every step, so the remote car's own physics keeps
		// driving between packets.
		carControl.motorInput= lastCarInput.motorInput;
        carControl.steerInput= lastCarInput.steerInput;
        carControl.gearInput= lastCarInput.gearInput;
        carControl.brakeInput= lastCarInput.brakeInput;
        carControl.handbrakeInput= lastCarInput.handbrakeInput;
        carControl.flagOut= lastCarInput.flagOut;
        carControl.honkHorn= lastCarInput.honkHorn;
        carControl.lightsOn= lastCarInput.lightsOn;
        carControl.hazardsOn= lastCarInput.hazardsOn;
        carControl.sirenOn= lastCarInput.sirenOn;
		
		if(GameSession.Instance.IsReplayPlaying)
		{
			return;
		}
		
		m_State.timeProcess+=Time.fixedDeltaTime;

		// Extrapolated remote position now: the received position plus velocity times the time
		// since arrival plus the clock correction. posNext is the same extrapolation 1 second
		// further on.
		Vector3 pos = m_State.pos + m_State.velocity*(float)(m_State.timeProcess+m_State.timestampCorrection);
		// Despite its name this is a position: where the local body will be after one physics
		// step. posMy is where it will be after one second at its current velocity.
		Vector3 velMy = rigidbody.position + rigidbody.velocity*Time.fixedDeltaTime;
		Vector3 posMy = rigidbody.position + rigidbody.velocity;
		Vector3 posNext = m_State.pos + m_State.velocity*(float)(m_State.timeProcess+m_State.timestampCorrection+1);
	
		// A quarter of the one-step gap plus a tenth of the one-second-ahead gap are applied
		// together as a velocity change. The two terms pull the body toward the remote path now
		// and later.
		Vector3 pos_err = (pos-velMy) * 0.25f;
		Vector3 pos_err_next = (posNext-posMy) * 0.1f;

		// Gaps above 5 units are closed by blending the transform instead of by force. With a 0.02
		// s step the blend factor is 0.2, so each step covers a fifth of the remaining gap, and
		// the body also takes the remote velocities.
		float distance = (pos-rigidbody.position).magnitude; //Only sync if the remote car is too different
			
		//Compare this clients view of the world with client that send
		//Then predict a certain amount in the future (interpolate) to make things smoother
		if (distance > 5f)
		{
			if (pauseTransformStreamingFor <= 0)
				transform.position = Vector3.Slerp(rigidbody.position, pos, Time.fixedDeltaTime * 10f);
			
			Quaternion newToAngle = m_State.rot;
        	Quaternion fromAngle = Quaternion.Euler(transform.localEulerAngles);
			
			if (pauseTransformStreamingFor <= 0)
        		rigidbody.rotation = Quaternion.Slerp(fromAngle, newToAngle, Time.fixedDeltaTime * 10f);
			
			rigidbody.velocity = m_State.velocity;
            rigidbody.angularVelocity = m_State.angularVelocity;
			
			return;
		}
		
		if(pos_err.magnitude<9999f)
			rigidbody.AddForce(pos_err + pos_err_next, ForceMode.VelocityChange);
		
        Quaternion rot = m_State.rot;
        Quaternion rot2 = Quaternion.Euler(transform.localEulerAngles);
		
		Quaternion angQuat = Quaternion.Euler(m_State.angularVelocity * Time.fixedDeltaTime);
        Quaternion predictedRotation1 = (rot*angQuat);
		
		Quaternion angQuat2 = Quaternion.Euler(rigidbody.angularVelocity * Time.fixedDeltaTime);
		Quaternion predictedRotation12 = (rot2 * angQuat2);

		// Difference between the remote rotation and the local rotation, each advanced one step by
		// its own angular velocity. Angles are mapped into -180..180, and pitch and roll are then
		// zeroed, so ea1 measures the yaw gap only.
		Quaternion newToAngle12 = Quaternion.Inverse(predictedRotation1)*predictedRotation12;
      
		Vector3 ea1 = newToAngle12.eulerAngles;
		
		if(ea1.x>180)
			ea1.x-=360;
		if(ea1.y>180)
			ea1.y-=360;
		if(ea1.z>180)
			ea1.z-=360;
		
		ea1.z=ea1.x=0;
		Vector3 torqueDiff = ea1*-0.1f;
		
		
		// Both rotations are advanced nine steps by repeating the one-step spin. Pitch or roll
		// gaps under 25 degrees are ignored. A larger one sets breakToAngles, which sends the code
		// to the direct blend.
		Quaternion predictedRotation13 = (rot * angQuat * angQuat * angQuat * angQuat * angQuat * angQuat * angQuat * angQuat * angQuat);
		
		Quaternion predictedRotation14 = (rot2 * angQuat2 * angQuat2 * angQuat2 * angQuat2 * angQuat2 * angQuat2 * angQuat2 * angQuat2 * angQuat2);
		
		Quaternion newToAngle13 = Quaternion.Inverse(predictedRotation13)*predictedRotation14;
		
		Vector3 ea2 = newToAngle13.eulerAngles;
		if(ea2.x>180)
			ea2.x-=360;
		if(ea2.y>180)
			ea2.y-=360;
		if(ea2.z>180)
			ea2.z-=360;

		bool breakToAngles = false;
		if (Mathf.Abs(ea2.z) < 25f) {
			ea2.z = 0f;
		}
		else {
			breakToAngles = true;	
		}
		if (Mathf.Abs(ea2.x) < 25f) {
			ea2.x = 0f;
		}
		else {
			breakToAngles = true;	
		}
		
		// The torque branch runs only when breakToAngles is false, so ea2's pitch and roll are
		// already zero there. The torque therefore corrects yaw only, scaled by -0.007 per degree
		// of gap.
		Vector3 torqueDiff2 = ea2 * -0.007f;
		
		if (ea1.magnitude > 45f || breakToAngles == true) //This should only run when rotation values are far apart
		{
			if (pauseTransformStreamingFor <= 0)
			{
        		// Rotation is blended with a factor of twice the step (0.04 at a 0.02 s step) when
        		// the yaw gap exceeds 45 degrees or the pitch or roll gap reaches 25 degrees.
        		rigidbody.rotation = Quaternion.Slerp(rot2, rot, Time.fixedDeltaTime * 2f);
			}
		}
		else {
			//This runs in normal circumstances to smooth out small rotation differences		
        	rigidbody.AddTorque(torqueDiff2, ForceMode.VelocityChange);  
		}

    }
	
	/// <summary>
	/// Runs only when this car has gone more than 2 seconds without a stream message. It then scans
	/// every pair of cars in the session list that share an owner. If one pair's last messages
	/// differ by more than 2 seconds, the staler car is destroyed and removed from the list. For
	/// example, times 30.0 and 27.5 remove the 27.5 car. The method returns after one removal
	/// because RemoveAt shifts the indices the loops rely on. Exceptions are logged, not rethrown.
	/// </summary>
	void checkCarDuplication()
	{
		try{
			float timeOffset = Time.timeSinceLevelLoad - lastMessageTime;
			if(timeOffset>2)
			{
				GameSession session = GameSession.Instance;
				for(int i = 0; i < session.cars.Count; i++)
				{
					NetworkRigidbody networkRigidbody = session.cars[i];
					if(networkRigidbody == null) {
						continue;
					}
					for(int j = i+1; j < session.cars.Count; j++)
					{
						NetworkRigidbody networkRigidbody1 = session.cars[j];
						if(networkRigidbody1 == null) {
							continue;
						}
						if(networkRigidbody.owner == networkRigidbody1.owner)
						{
							if(networkRigidbody.lastMessageTime > networkRigidbody1.lastMessageTime + 2)
							{
								Debug.LogError("Player " + networkRigidbody.owner + " has more than one car ,will delete it .");
								GameObject.Destroy(networkRigidbody1.gameObject);
								session.cars.RemoveAt(j);
								return;
							}
							else if(networkRigidbody1.lastMessageTime > networkRigidbody.lastMessageTime + 2)
							{
								Debug.LogError("Player " + networkRigidbody1.owner + " has more than one car ,will delete it .");
								GameObject.Destroy(networkRigidbody.gameObject);
								session.cars.RemoveAt(i);
								return;
							}
						}
					}
				}
			}
		}
		catch(Exception ex){
			Debug.LogException(ex);
		}
	}
	
	void OnDestroy()
	{
	}
	
	internal bool teleported = false;
	private bool lastNosUsedValue = false;
	
	/// <summary>
	/// Last visibility either sent or applied. The writer sends it, and the reader compares against
	/// it before calling setVisible.
	/// </summary>
	internal bool visible = true;
	
	/// <summary>
	/// Hiding disables every collider, renderer, projector, UILabel and light under the car, hides
	/// the name label and team badge, and freezes all rigidbody motion. Showing reverses this,
	/// clears the constraints and re-applies the car's centre of mass.
	/// </summary>
	public void setVisible(bool visible)
	{
		if(this.gameObject == null) {
			Debug.LogError("???");
			return;
		}
		Collider[] colliders = this.gameObject.GetComponentsInChildren<Collider>();
		Renderer[] renderers = this.gameObject.GetComponentsInChildren<Renderer>();
		Projector[] projectors = this.gameObject.GetComponentsInChildren<Projector>();
		UILabel[] labels = this.gameObject.GetComponentsInChildren<UILabel>();
		
		foreach (Collider collider in colliders) {
			collider.enabled = visible;
		}
		
		foreach(Renderer renderer in renderers)
		{
			renderer.enabled = visible;
		}
		
		foreach (Projector projector in projectors) {
			projector.enabled = visible;
		}

		foreach (UILabel label in labels) {
			label.enabled = visible;
		}
		
		Light[] lights = gameObject.GetComponentsInChildren<Light>();
		foreach(Light lit in lights)
		{
			lit.enabled = visible;
		}
		
		if(nameObject != null)
		{
			nameObject.SetActive(visible);
		}
		if(visible)
		{
			rigidbody.constraints = RigidbodyConstraints.None;
			carControl.FixCenterOfMass();
		}
		else
		{
			rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		}
		UITextureDynamic pTeam = utiles.findChildByName<UITextureDynamic>(rigidbody.gameObject, "ppteam", false);
		if(pTeam)
		{
			pTeam.gameObject.SetActive(visible);
		}
		
		this.visible = visible;
	}
	
	/// <summary>
	/// Zeroes every input that the stream carries. lastCarInput is left as it is, so a remote copy
	/// gets its replayed inputs back on its next FixedUpdate.
	/// </summary>
	public void ResetInput()
	{
		carControl.motorInput = 0;
		carControl.steerInput = 0;
		carControl.gearInput = 0;
		carControl.brakeInput = 0;
		carControl.handbrakeInput = 0;
		carControl.flagOut = false;
		carControl.honkHorn = false;
		carControl.lightsOn = false;
		carControl.hazardsOn = false;
		carControl.sirenOn = false;
	}
	
	private void hide()
	{
	}
	
	private void show()
	{
	}
	
	/// <summary>
	/// The window component is looked up in the children on first use and cached for the open and
	/// close RPCs.
	/// </summary>
	private FreeWillyWindow weelyWindow;
	
	[PunRPC]
	void openWeelyWindow()
	{
		if(weelyWindow == null)
		{
			weelyWindow = gameObject.GetComponentInChildren<FreeWillyWindow>();		
		}
		weelyWindow.OpenWindow();
	}
	
	[PunRPC]
	void closeWeelyWindow()
	{
		if(weelyWindow == null)
		{
			weelyWindow = gameObject.GetComponentInChildren<FreeWillyWindow>();		
		}
		weelyWindow.CloseWindow();
	}
	
	// Seats the driver: the car's racer prefab goes into its racer seat.
	public void createRacer(int index)
	{
		// Returns without doing anything if the AttachRacer component, its prefab or the
		// "RacerSeatPosition" child is missing. The racer is placed at the seat's origin with no
		// local rotation.
		AttachRacer attach = GetComponentInChildren<AttachRacer>();
		GameObject seat = utiles.findChildByName(gameObject, "RacerSeatPosition", false);
		if (attach == null || attach.racerPrefab == null || seat == null)
		{
			return;
		}
		GameObject racer = (GameObject)Instantiate(attach.racerPrefab);
		racer.name = "Racer" + index;
		racer.transform.parent = seat.transform;
		racer.transform.localPosition = Vector3.zero;
		racer.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Found in the children on first use and cached for the play and stop RPCs.
	/// </summary>
	private SlamJam slamJam;
	
	[PunRPC]
	void playSlamJam(string songname)
	{
		if(slamJam == null)
		{
			slamJam = gameObject.GetComponentInChildren<SlamJam>();		
		}
		slamJam.PlaySong(songname);
	}
	
	[PunRPC]
	void stopSlamJam()
	{
		if(slamJam == null)
		{
			slamJam = gameObject.GetComponentInChildren<SlamJam>();		
		}
		slamJam.StopSong();
	}

	public FootballTeam lastFootballEntranceTouch;
	
	public FootballTeam footballTeam = FootballTeam.None;
	
	/// <summary>
	/// hit ball count
	/// </summary>
	internal int hitBallCount;
	
	/// <summary>
	/// aerial hit ball count
	/// </summary>
	internal int aerialHitBallCount;
	
	public float lastBallHitTime;
	
	/// <summary>
	/// Classifies the contact by the layer of the other collider's root object. Ball contacts only
	/// stamp lastBallHitTime. Contacts with another car's body append a time-stamped CarHit, and
	/// contacts with this car's own body are ignored. If the other root has no NetworkRigidbody,
	/// the stored car is null.
	/// </summary>
	private void OnCollisionEnter(Collision col)
	{
		//Hit Ball
		if(col.collider.transform.root.gameObject.layer==soccerballLayer)
		{
			lastBallHitTime = Time.timeSinceLevelLoad;
		}
		else if (col.collider.transform.root.gameObject.layer==carBodyLayer)
		{
			//Cars bumped
			if(col.collider.transform.root.gameObject != gameObject)
			{
				CarHit carHit = new CarHit();
				carHit.car  = col.collider.transform.root.GetComponent<NetworkRigidbody>();
				carHit.time = Time.timeSinceLevelLoad;
				carHits.AddLast(carHit);
			}
		}
	}

	internal AICar ai;
	public GameObject nameObject = null;
	public string country;
}
