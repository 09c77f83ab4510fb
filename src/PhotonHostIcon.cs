/*
 * Shows one lobby room entry (host name, flag, track, player count, badges) and animates its
 * vertical reveal. Awake caches the list data and the scene scale, collapses the Y scale to zero,
 * removes UIPanel components from this entry and its hint objects, and moves those hints under
 * "ServersHints". setRoom accepts either a RoomInfo or a WebRoomInfo, hands it to the attached
 * PhotonRoomGui and fills the widgets from the room's custom properties. Update then grows Y back
 * toward the stored scale and keeps the hints on the entry. setRoom can run before Unity's Awake,
 * so it calls Awake itself, and the inited flag keeps the setup to one run.
 */
using UnityEngine;
public class PhotonHostIcon : MonoBehaviour {
		
	public UILabel hostLabel;
	public UITextureDynamic trackIcon;
	public UITextureDynamic flagIcon;
	public UITextureDynamic modeIcon;
	public GameObject tapBg;
	public UILabel tapLabel;
	public UILabel playersLabel;
	public UILabel pingLabel;
	public UILabelDynamic gameStateLabel;
	public PhotonRoomGui joinRoomButton;
	public GameObject oldClient;
	public GameObject newClient;
	public GameObject buy;
	public bool isLocal;
	public UITextureDynamic clubIcon;
	public UITextureDynamic proIcon;
	public UITextureDynamic	footballIcon;
	public UITextureDynamic signalStrengthIcon;
	public UITextureDynamic backBg;
	public UILabel lateToJoinLabel;
	
	TrackListData tracksData;
	ModeListData modes;
	DifficultyListData difficulties;
	string ipAdress;
	/// <summary>
	/// Scale the entry had in the scene; Update moves the collapsed scale back toward it.
	/// </summary>
	Vector3 targetScale;
	RoomInfo currentRoom = null;
	WebRoomInfo currentWebRoom = null;
	/// <summary>
	/// Set on the first Awake, so a later Awake from Unity or from setRoom returns at once.
	/// </summary>
	bool inited = false;

	void Awake(){
		if(inited)
			return;
		inited = true;
		tracksData = TrackListData.Get();
		modes = ModeListData.Get();
		difficulties = DifficultyListData.Get();
		targetScale = transform.localScale;
		// Zero Y hides the entry until Update animates it open.
		transform.localScale = new Vector3(transform.localScale.x,0,transform.localScale.z);
		if(flagIcon == null)
			flagIcon = utiles.findChildByName<UITextureDynamic>(transform,"iconFlag");
		newClient.SetActive(true);
		UIPanel panel = newClient.GetComponent<UIPanel>();
		if(panel)
			DestroyImmediate(panel, true);
		// Once reparented, the hints no longer follow this transform, which is why Update copies
		// position and scale onto them every frame.
		newClient.transform.parent = utiles.findChildByName<Transform>(transform.root,"ServersHints");
		oldClient.SetActive(true);
		panel = oldClient.GetComponent<UIPanel>();
		if(panel)
			DestroyImmediate(panel, true);
		oldClient.transform.parent = newClient.transform.parent;
		buy.transform.parent = newClient.transform.parent;
		panel = GetComponent<UIPanel>();
		if(panel)
			DestroyImmediate(panel, true);
	}
	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// obj is cast both ways, so at most one branch below runs; any other type leaves both rooms
	/// null and Update keeps the entry collapsed. index becomes the pingLabel text, and newRoom
	/// true restarts the reveal from zero height.
	/// </summary>
	public void setRoom(System.Object obj, int index, bool newRoom)
	{
		RoomInfo info = obj as RoomInfo;
		WebRoomInfo webRoom = obj as WebRoomInfo;
		
		if(!inited)
			this.Awake();

		// Looks in children, then on this object, then adds one, so joinRoomButton is never null
		// below.
		if(joinRoomButton == null)
			joinRoomButton = this.gameObject.GetComponentInChildren<PhotonRoomGui>();
		if(joinRoomButton == null)
			joinRoomButton = this.gameObject.GetComponent<PhotonRoomGui>();
		if(joinRoomButton == null)
			joinRoomButton = this.gameObject.AddComponent<PhotonRoomGui>();
		// Both room fields are overwritten on each call; the kind that was not passed becomes
		// null.
		joinRoomButton.room = currentRoom = info;
		this.currentWebRoom = joinRoomButton.WebRoom = webRoom;

		joinRoomButton.CheckVisibility();

		if(info != null){
			// "playerName", "version", "gameIsPlaying" and "gameTrack" are read without a key
			// check, so every listed room must carry them.
			string playerName = info.customProperties["playerName"].ToString();
			flagIcon.File = "flags/flag_" + ConfigFile.defaultFlag;
			// Without a "Country" property the flag falls back to ConfigFile.defaultFlag.
			string flagIso = ConfigFile.defaultFlag;
			if(info.customProperties.ContainsKey("Country"))
				flagIso = info.customProperties["Country"].ToString();
			flagIcon.File = "flags/flag_" + flagIso;
			double version = (double)(info.customProperties["version"]);
			// Host newer than this client shows newClient, older shows oldClient, and equal
			// versions hide both; e.g. local 1.2 against room 1.3 shows newClient only.
			newClient.SetActive(NetworkLobby.version < version);
			oldClient.SetActive(NetworkLobby.version > version);
			
			hostLabel.text = playerName;
			gameStateLabel.TextKey = (bool)info.customProperties["gameIsPlaying"] ? "Started" : "Waiting";
		
//		Assign Icons
			TrackData trackData = TrackListData.GetDataOf(info.customProperties["gameTrack"].ToString());
			if(trackData !=null){
				trackIcon.File = trackData.icon;
			}

			// "Free" marks a hangout and "Soccer" a soccer room; any other or missing RoomType
			// clears both flags.
			if(info.customProperties.ContainsKey("RoomType") && (string)info.customProperties["RoomType"] == "Free" ){


				joinRoomButton.isHangout = true;
			}
			else{
				joinRoomButton.isHangout = false;
			}

			if(info.customProperties.ContainsKey("RoomType") && (string)info.customProperties["RoomType"] == "Soccer" ){
				
				
				joinRoomButton.isSoccer = true;
			}
			else{
				joinRoomButton.isSoccer = false;
			}
//		Set Players Count
			int playerCount = info.playerCount;
			if(!joinRoomButton.isHangout && !joinRoomButton.isSoccer ){
				if(info.customProperties.ContainsKey("PlayersCount") )
					playerCount = (int)info.customProperties["PlayersCount"];
			}
			int maxPlayers = info.maxPlayers;
			if(!joinRoomButton.isHangout & !joinRoomButton.isSoccer){
				if(info.customProperties.ContainsKey("MaxPlayers") )
					maxPlayers = (int)info.customProperties["MaxPlayers"];
			}
			joinRoomButton.playerCount = playerCount;
			joinRoomButton.maxPlayers = maxPlayers;
			// Count at or over the maximum is full: 8 of 8 gives a red stripe and "Full", 5 of 8 a
			// blue stripe and "5/8".
			bool full = (playerCount) >= (maxPlayers);
			backBg.File = full ? "TurboBall/RedStripe" : "TurboBall/BlueStripe";
			// The tap hint and its background appear only for rooms RoomJoiner reports as
			// joinable.
			bool joinable = RoomJoiner.RoomIsJoinable(info);
			tapLabel.gameObject.SetActive(joinable);
			tapBg.SetActive(joinable);
			if(!full)
				playersLabel.text = playerCount + "/" + maxPlayers;
			else
				playersLabel.text = "Full";
			
			pingLabel.text =index.ToString();
			if(newRoom)
				transform.localScale = new Vector3(transform.localScale.x,0,transform.localScale.z);
			if(info.customProperties.ContainsKey("hasClub") && (bool)info.customProperties["hasClub"] ){
				clubIcon.enabled = true;
			}else{
				clubIcon.enabled = false;
			}
			if(info.customProperties.ContainsKey("proMode") && (bool)info.customProperties["proMode"] ){
				proIcon.enabled = true;
			}else{
				proIcon.enabled = false;
			}
			if(info.customProperties.ContainsKey("RoomType") && (string)info.customProperties["RoomType"] == "Soccer" ){
				footballIcon.enabled = true;
			}else{
				footballIcon.enabled = false;
			}
			lateToJoinLabel.enabled = RoomJoiner.IsRoomBlocked(info);
		}
		// Same layout as the RoomInfo branch, read from CreateOptions.CustomProperties, with a
		// signal-strength icon added.
		if(webRoom != null){
			string playerName = webRoom.CreateOptions.CustomProperties["playerName"].ToString();
			flagIcon.File = "flags/flag_" + ConfigFile.defaultFlag;
			string flagIso = ConfigFile.defaultFlag;
			if(webRoom.CreateOptions.CustomProperties.ContainsKey("Country"))
				flagIso = webRoom.CreateOptions.CustomProperties["Country"].ToString();
			flagIcon.File = "flags/flag_" + flagIso;
			double version = (double)(webRoom.CreateOptions.CustomProperties["version"]);
			newClient.SetActive(NetworkLobby.version < version);
			oldClient.SetActive(NetworkLobby.version > version);
			
			hostLabel.text = playerName;
			gameStateLabel.TextKey = (bool)webRoom.CreateOptions.CustomProperties["gameIsPlaying"] ? "Started" : "Waiting";
			
			//		Assign Icons
			TrackData trackData = TrackListData.GetDataOf(webRoom.CreateOptions.CustomProperties["gameTrack"].ToString());
			if(trackData !=null){
				trackIcon.File = trackData.icon;
			}

			if(webRoom.CreateOptions.CustomProperties.ContainsKey("RoomType") && (string)webRoom.CreateOptions.CustomProperties["RoomType"] == "Free" ){
				
				
				joinRoomButton.isHangout = true;
			}
			else{
				joinRoomButton.isHangout = false;
			}

			if(webRoom.CreateOptions.CustomProperties.ContainsKey("RoomType") && (string)webRoom.CreateOptions.CustomProperties["RoomType"] == "Soccer" ){
				
				
				joinRoomButton.isSoccer = true;
			}
			else{
				joinRoomButton.isSoccer = false;
			}
			//		Set Players Count
			int playerCount = webRoom.ActorNr;
			if(!joinRoomButton.isHangout && !joinRoomButton.isSoccer){
				if(webRoom.CreateOptions.CustomProperties.ContainsKey("PlayersCount"))
					playerCount = (int)webRoom.CreateOptions.CustomProperties["PlayersCount"];
			}
			int maxPlayers = webRoom.CreateOptions.MaxPlayers;
			if(!joinRoomButton.isHangout & !joinRoomButton.isSoccer){
				if(webRoom.CreateOptions.CustomProperties.ContainsKey("MaxPlayers"))
					maxPlayers = (int)webRoom.CreateOptions.CustomProperties["MaxPlayers"];
			}
			joinRoomButton.playerCount = playerCount;
			joinRoomButton.maxPlayers = maxPlayers;
			bool full = playerCount >= maxPlayers;
			backBg.File = full ? "TurboBall/RedStripe" : "TurboBall/BlueStripe";
			bool joinable = RoomJoiner.WebRoomIsJoinable(webRoom);
			tapLabel.gameObject.SetActive(joinable);
			tapBg.SetActive(joinable);
			if(!full)
				playersLabel.text = playerCount + "/" + maxPlayers;
			else
				playersLabel.text = "Full";
			
			pingLabel.text =index.ToString();
			if(newRoom)
				transform.localScale = new Vector3(transform.localScale.x,0,transform.localScale.z);
			if(webRoom.CreateOptions.CustomProperties.ContainsKey("hasClub") && (bool)webRoom.CreateOptions.CustomProperties["hasClub"] ){
				clubIcon.enabled = true;
			}else{
				clubIcon.enabled = false;
			}
			if(webRoom.CreateOptions.CustomProperties.ContainsKey("proMode") && (bool)webRoom.CreateOptions.CustomProperties["proMode"] ){
				proIcon.enabled = true;
			}else{
				proIcon.enabled = false;
			}
			if(webRoom.CreateOptions.CustomProperties.ContainsKey("RoomType") && (string)webRoom.CreateOptions.CustomProperties["RoomType"] == "Soccer" ){
				footballIcon.enabled = true;
			}else{
				footballIcon.enabled = false;
			}
			int signalStrengthLevel = NetworkLobby.GetSignalStrength(webRoom.GetRegionCodeStr());
			// Builds the icon name from the region's level, e.g. level 3 gives "signalStrength3".
			signalStrengthIcon.File = "signalStrength" + signalStrengthLevel;
			lateToJoinLabel.enabled = RoomJoiner.IsWebRoomBlocked(webRoom);
		}
		// Runs one Update at once, so the new state shows this frame.
		Update();
	}
	void OnSelectItem() {
		
	}
	void OnUnSelectItem() {
		
	}
	// Update is called once per frame
	void Update () { 
		// Which room field counts depends on NetworkLobby.UseWebRooms; without that room the entry
		// stays collapsed and both hints are hidden.
		bool condition = NetworkLobby.UseWebRooms ? currentWebRoom == null : currentRoom == null;
		if(condition ){ 
			transform.localScale = new Vector3(transform.localScale.x,0,transform.localScale.z);
			newClient.SetActive(false);
			oldClient.SetActive(false);
			return;
		} 
			
		
		// MoveTowards moves the scale at most Time.deltaTime per frame, so growing from Y 0 to Y 1
		// takes about one second.
		transform.localScale = Vector3.MoveTowards(transform.localScale,targetScale,Time.deltaTime);
		newClient.transform.position = transform.position;
		oldClient.transform.position = transform.position;
		newClient.transform.localScale = transform.localScale;
		oldClient.transform.localScale = transform.localScale;
	}

	/// <summary>
	/// Does nothing when the soccer arena is already unlocked; the handler is subscribed before the
	/// purchase starts so the completion event reaches it.
	/// </summary>
	void BuyArena(){
		if (ToggleUnlockButton.SoccerArena)
			return; 

		ToggleUnlockButton.OnInAppVerificationComplete += OnBuyArenaSucceed;
		ToggleUnlockButton.Instance.OnArenaBuy(InAppProducts.SoccerArenaInApp);
	}

	void OnBuyArenaSucceed(){
		Debug.Log("OnBuyArenaSucceed");
		// Unsubscribing keeps a later BuyArena from adding a second handler.
		ToggleUnlockButton.OnInAppVerificationComplete -= OnBuyArenaSucceed;

	}
}
