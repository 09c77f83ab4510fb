/*
 * Runs xUnit tests of the game's multiplayer flow: lobby play modes, joining rooms, match start,
 * soccer goals and replays, time-trial cones, supply pickups, the spectator camera and room chat.
 * Each test gets a fresh class instance, so the constructor starts its own GameServer.Server,
 * resets Host and PhotonNetwork, points GAME_SERVER_URL at that server and waits until
 * NetworkLobby is ready; Dispose undoes that state. Static helpers build scene objects in layers:
 * StartMatch calls Match, which calls Soccer, and Hud and ReplayScene add more on top. Tests
 * advance time with Host.Frame, Host.Run and Host.RunUntil, and often plant rooms and remote
 * players directly through PhotonNetwork.
 */
using System;
using System.IO;
using System.Reflection;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs tests of one collection one after another, which these tests need because each resets
/// shared static state: Host, PhotonNetwork, PlayerPrefs, Resources and a process environment
/// variable.
/// </summary>
[Collection("engine")]
public class MultiplayerTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for every test, so every test starts its own server here and
	/// stops it in Dispose.
	/// </summary>
	readonly GameServer.Server server = new GameServer.Server().Start();

	public MultiplayerTests()
	{
		// Both resets run before anything else, so no rooms, players or frame state from an
		// earlier test leak into this one.
		Host.Reset();
		PhotonNetwork.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests");
		PlayerPrefs.DeleteAll();
		// Code that reads GAME_SERVER_URL reaches this test's own server, whose Url differs from
		// one test to the next.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		// The name "Me" is what later assertions expect as chat sender, rank row name and winner
		// text.
		PlayerPrefsWrapper.SetString("playerName", "Me");
		ConfigFile.UserId = "me";
		// The scene's loading shutter, already closed, so the loading overlay goes straight on.
		var shutter = new GameObject("Shutter", typeof(Animation));
		// The clip, the back_Anim flag and a position of 1 together give a shutter that already
		// counts as closed.
		shutter.GetComponent<Animation>().clip = new AnimationClip("close", 1f);
		shutter.AddComponent<ShutterClass>().back_Anim = true;
		shutter.GetComponent<ShutterClass>().position = 1f;
		var overlay = new GameObject("progress");
		overlay.AddComponent<ProgressLoadingMultiLevel>();
		// The overlay is registered under the resource path the lobby loads, so the lookup finds
		// this object.
		Resources.Provide("prefs/progressBarMeshedMulti", overlay);
		// Setup blocks until the lobby exists, its version equals the server's MultiVersion and
		// the region search is over; a timeout makes RunUntil return false and the test fails
		// here.
		Assert.True(Host.RunUntil(() => NetworkLobby.Instance != null && NetworkLobby.version == server.MultiVersion && !NetworkLobby.FindingBestRegion));
	}

	public void Dispose()
	{
		// Dispose clears the Photon state first, then the provided resources, then stops the
		// server; setting the variable to null removes it from the process.
		PhotonNetwork.Reset();
		Resources.ClearProvided();
		server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		ConfigFile.UserId = null;
	}

	/// <summary>
	/// Builds the options of a race room with the custom properties that the lobby and the joiner
	/// read; only version, the playing flag and the seat count vary. For example, Race(0.5, true)
	/// gives a running room whose version can't match the lobby's.
	/// </summary>
	static RoomOptions Race(double version, bool playing, int seats = 6)
	{
		var p = new Hashtable();
		p["version"] = version;
		p["gameIsPlaying"] = playing;
		p["RoomType"] = string.Empty;
		p["gameTrack"] = "Track1";
		p["playerName"] = "host";
		p["sessionIsBlocked"] = false;
		return new RoomOptions { maxPlayers = seats, customRoomProperties = p };
	}

	[Fact]
	public void QuickPlayJoinsARunningRoomWithTheToken()
	{
		// The "old" room has the wrong version and the "ball" room is of type Soccer, so quick
		// play must pass both and join "race".
		PhotonNetwork.AddRoom("old", Race(0.5, true), "a");
		RoomOptions ball = Race(NetworkLobby.version, true);
		ball.customRoomProperties["RoomType"] = "Soccer";
		PhotonNetwork.AddRoom("ball", ball, "a");
		PhotonNetwork.AddRoom("race", Race(NetworkLobby.version, true), "host");
		var quick = new GameObject("quick").AddComponent<MultiplayerQuickPlay>();
		// Handing over the token starts the quick-play search; the token must then show up as the
		// player's SessionToken property.
		quick.TakeTheToken(new TokenReply { Tokens = "tok-1" });
		Assert.True(Host.RunUntil(() => PhotonNetwork.inRoom));
		Assert.Equal("race", PhotonNetwork.room.name);
		Assert.Equal("tok-1", PhotonNetwork.player.customProperties["SessionToken"]);
		Assert.Equal(NetworkLobby.version, PhotonNetwork.player.customProperties["version"]);
	}

	[Fact]
	public void SoccerPlayWithNoRoomHostsASoccerRoomOthersCanFind()
	{
		// The only room is a race room, so soccer play finds nothing to join and has to host a
		// room itself.
		PhotonNetwork.AddRoom("race", Race(NetworkLobby.version, true), "host");
		var soccer = new GameObject("soccer").AddComponent<MultiplayerSoccerPlay>();
		NetworkLobby.guiState = "MultiplayerSoccerPlay";
		soccer.TakeTheToken(new TokenReply { Tokens = "tok-2" });
		Assert.True(Host.RunUntil(() => PhotonNetwork.inRoom, 20f, 0.1f));
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal("Soccer", PhotonNetwork.room.customProperties["RoomType"]);
		Assert.Equal("SoccerDrift", PhotonNetwork.room.customProperties["gameTrack"]);
		// Casting to object makes xUnit compare the boxed values with Equals, the same way the
		// stored room property is held.
		Assert.Equal((object)NetworkLobby.version, PhotonNetwork.room.customProperties["version"]);
		Assert.Equal(false, PhotonNetwork.room.customProperties["Full"]);
	}

	[Fact]
	public void FreePlayWithNoFreeRoomHostsOneOnAFreeTrackAndLoadsIt()
	{
		PhotonNetwork.AddRoom("race", Race(NetworkLobby.version, true), "host");
		// Only the "Paid" track is marked free = false, and the test expects the new room to load
		// "Hills".
		TrackListData.Instance.tracks = new[] { new TrackData { name = "Paid", free = false }, new TrackData { name = "Hills" } };
		var free = new GameObject("free").AddComponent<MultiplayerFreePlay>();
		NetworkLobby.guiState = "MultiplayerFreePlay";
		free.TakeTheToken(new TokenReply { Tokens = "tok-3" });
		bool loaded = Host.RunUntil(() => Application.loadedLevelName == "Hills", 20f, 0.1f);
		// The shared track list is reset before any assert, so a failing assert can't leave these
		// tracks behind for later tests.
		TrackListData.Instance.tracks = new TrackData[0];
		Assert.True(loaded);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal("Free", PhotonNetwork.room.customProperties["RoomType"]);
		Assert.Equal("tok-3", PhotonNetwork.player.customProperties["SessionToken"]);
	}

	[Fact]
	public void AChosenRoomIsJoinedOnlyWithTheSameVersionAndAFreeSeat()
	{
		RoomInfo old = PhotonNetwork.AddRoom("old", Race(NetworkLobby.version - 1, false), "a");
		// The "full" room has 2 seats and 2 players, "a" and "b", so it has no free seat, while
		// "open" has 6 seats and one player.
		RoomInfo full = PhotonNetwork.AddRoom("full", Race(NetworkLobby.version, false, 2), "a", "b");
		RoomInfo open = PhotonNetwork.AddRoom("open", Race(NetworkLobby.version, false), "a");
		Assert.False(RoomJoiner.RoomIsJoinable(old));
		Assert.False(RoomJoiner.RoomIsJoinable(full));
		// GuiManager keeps its notice label three levels under the UI camera.
		var label = new GameObject("message", typeof(UILabelDynamic));
		label.transform.parent = new GameObject("panel").transform;
		label.transform.parent.parent = new GameObject("anchor").transform;
		label.transform.parent.parent.parent = new GameObject("UI Camera", typeof(Camera)).transform;
		new GameObject("GuiManager").AddComponent<GuiManager>().message = label.GetComponent<UILabelDynamic>();
		// These are the notice prefab and the two menus that GuiManager loads by name while
		// joining.
		foreach (string p in new[] { "Messages/GameIsOldVersion", "photon_multiplayer_menu", "photon_multiplayer_players" })
			Resources.Provide(p, new GameObject(p));
		GuiManager.SetGui("photon_multiplayer_menu");
		// The old room is refused without entering it; the test then expects an object named
		// "label" to exist.
		RoomJoiner.Join(old, null);
		Assert.NotNull(GameObject.Find("label"));
		// The open room passes both checks, so the join goes through and the players menu replaces
		// the menu.
		RoomJoiner.Join(open, null);
		Assert.True(Host.RunUntil(() => PhotonNetwork.inRoom));
		Assert.Equal("open", PhotonNetwork.room.name);
		Assert.NotNull(GameObject.Find("photon_multiplayer_players"));
	}

	[Fact]
	public void MasterStartsTheMatchForTheRoomAfterTheCountdown()
	{
		// The room is created right away with this client as its creator, so the start button acts
		// as master.
		NetworkLobby.Connect();
		PhotonNetwork.CreateRoom("mine", Race(NetworkLobby.version, false), null);
		// The match track comes from this pref, and pressing start writes it into the room.
		PlayerPrefsWrapper.SetString("gameTrack", "Track2");
		var start = new GameObject("start");
		start.AddComponent<BoxCollider>();
		// The start button is given a texture and a label as children, which PhotonStart uses
		// alongside its collider.
		new GameObject("t").AddComponent<UITextureDynamic>().transform.parent = start.transform;
		new GameObject("l").AddComponent<UILabel>().transform.parent = start.transform;
		start.AddComponent<PhotonStart>();
		// One frame lets PhotonStart run its start-up before it gets the press.
		Host.Frame();
		start.SendMessage("OnPress", true);
		// The press marks the player as started at once, while the level loads only after the
		// countdown, hence RunUntil.
		Assert.Equal(true, PhotonNetwork.player.customProperties["gameStarted"]);
		Assert.Equal("Track2", PhotonNetwork.room.customProperties["gameTrack"]);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Track2", 20f, 0.1f));
	}

	// The soccer scene's MAIN object: the session (with its car main) on view 5, in a running room I host.
	static GameSession Soccer(Action<GameObject> more = null)
	{
		// The name is set before the room exists, so rows and labels built from the local player
		// read "Me".
		PhotonNetwork.playerName = "Me";
		NetworkLobby.Connect();
		PhotonNetwork.CreateRoom("soccer", Race(NetworkLobby.version, true), null);
		new GameObject("MinObj");
		new GameObject("MaxObj");
		Resources.Provide("GoalSound", new GameObject("GoalSound"));
		var go = new GameObject("MAIN", typeof(CarMain));
		go.SetActive(false);
		go.AddComponent<PhotonView>().viewID = 5;
		var session = go.AddComponent<GameSession>();
		session.mode = GameSession.Mode.Multiplayer;
		more?.Invoke(go);
		go.SetActive(true);
		return session;
	}

	/// <summary>
	/// Registers the SoccerBall prefab; each object that NetworkBall refers to is parented under
	/// the ball, so Instantiate copies it with the ball and the copy's fields point at its own
	/// children.
	/// </summary>
	static void BallPrefab()
	{
		var ball = new GameObject("SoccerBall", typeof(PhotonView), typeof(Rigidbody), typeof(SphereCollider));
		var net = ball.AddComponent<NetworkBall>();
		net.teamName1 = new GameObject("t1").AddComponent<UILabel>();
		net.teamName2 = new GameObject("t2").AddComponent<UILabel>();
		net.glow = new GameObject("glow").AddComponent<MeshRenderer>();
		net.shadow = new GameObject("shadow").AddComponent<Projector>();
		net.Wind = new GameObject("wind");
		foreach (Transform t in new[] { net.teamName1.transform, net.teamName2.transform, net.glow.transform, net.shadow.transform, net.Wind.transform })
			t.parent = ball.transform;
		Resources.Provide("SoccerBall", ball);
	}

	// What the scene wires into a script: an object, with the field's widget, for each empty slot.
	static T Wire<T>(T c) where T : Component
	{
		// A field gets an object only when it is null and is either a GameObject or a concrete
		// Component subclass from UILabel's assembly or with a name starting "UI". Fields that are
		// already set stay as they are, which is why callers assign their own values before
		// calling Wire. For example, a null UILabel field named countLabel gets a child
		// "countLabel" carrying a new UILabel.
		foreach (FieldInfo f in c.GetType().GetFields())
			if (f.GetValue(c) == null && (f.FieldType == typeof(GameObject) || (f.FieldType.Assembly == typeof(UILabel).Assembly || f.FieldType.Name.StartsWith("UI")) && f.FieldType.IsSubclassOf(typeof(Component)) && !f.FieldType.IsAbstract))
			{
				var go = new GameObject(f.Name);
				go.transform.parent = c.transform;
				f.SetValue(c, f.FieldType == typeof(GameObject) ? go : go.AddComponent(f.FieldType));
			}
		return c;
	}

	// The soccer match scene around MAIN, with the match script, as far as the match's start touches it.
	static void Match(bool soccer = true)
	{
		PlayerPrefsWrapper.SetString("gameMode", "multiplayer");
		BallPrefab();
		var card = Wire(new GameObject("ScoreCard").AddComponent<ScoreCard>());
		// The score card's GUI starts hidden; ScoreCard.Show is what the goal test calls to bring
		// it up.
		card.gui.SetActive(false);
		card.rankBoardRed = Board("red");
		card.rankBoardBlue = Board("blue");
		var field = new GameObject("field");
		// The field stays inactive while the goals are added, so the controller and both goals
		// wake together; with soccer false it stays inactive and the match runs without goals.
		field.SetActive(false);
		field.AddComponent<FootballGameController>();
		foreach (FootballTeam team in new[] { FootballTeam.Red, FootballTeam.Blue })
		{
			var at = new GameObject(team + "Goal", typeof(BoxCollider));
			at.transform.parent = field.transform;
			// Team is set after Wire and before the field is activated, so each goal knows its
			// team when it wakes.
			Wire(at.AddComponent<FootballGoal>()).Team = team;
		}
		field.SetActive(soccer);
		Wire(new GameObject("GoalMarker").AddComponent<GoalMarker>());
		// Everything in this callback runs while MAIN is still inactive, so the match script and
		// its inputs exist before any of them wakes.
		Soccer(main =>
		{
			main.AddComponent<AudioSource>();
			main.AddComponent<Animation>();
			RelayGUIInput input = Wire(main.AddComponent<RelayGUIInput>());
			foreach (FieldInfo f in typeof(RelayGUIInput).GetFields())
				if (f.FieldType == typeof(ProgressButton) || f.FieldType == typeof(progressBarGUI))
					f.SetValue(input, Wire(new GameObject(f.Name, typeof(BoxCollider)).AddComponent(f.FieldType)));
			GameSession session = main.GetComponent<GameSession>();
			session.rInput = input;
			session.rankObject = Board("blueRanks").gameObject.AddComponent<UIAnchor>();
			session.rankObject2 = Board("redRanks").gameObject.AddComponent<UIAnchor>();
			// The rank objects and input are assigned first, so Wire only fills the session's
			// slots that are still empty.
			Wire(session);
			var match = main.AddComponent<InitializeMultiplayerTimeTrialMode>();
			match.smLookAt = new GameObject("MainCamera").AddComponent<LookAtTheTarget>();
			match.netLobby = NetworkLobby.Instance;
			match.laserLookAtTarget = new LookAtTarget[0];
			match.conePrefab = new[] { new GameObject("ConeMulti", typeof(MeshRenderer), typeof(BoxCollider), typeof(pickableObject)) };
			// The first cone is a copy of the prefab, and the time-trial test waits for it to
			// become active.
			match.nextCone = UnityEngine.Object.Instantiate(match.conePrefab[0]);
			match.rankObject = session.rankObject;
			match.rankObject2 = session.rankObject2;
			Wire(match);
			// Only the time trial, where soccer is false, gets the HUD.
			if (!soccer) Hud(main);
		});
		var car = new GameObject("Car", typeof(PhotonView), typeof(Rigidbody), typeof(BoxCollider), typeof(CarControl), typeof(CarPhysicsController), typeof(NetworkRigidbody));
		new GameObject("Startupobjects").transform.parent = car.transform;
		// The car prefab is registered under "Dodge_Challenger", the name the remote car in the
		// driving test is spawned with.
		Resources.Provide("Dodge_Challenger", car);
		Resources.Provide("PlayerName", new GameObject("PlayerName"));
		Resources.Provide("GoalExplosion", new GameObject("GoalExplosion"));
	}

	static PhotonPlayer Join(string name, FootballTeam team)
	{
		var h = new Hashtable();
		// The team is stored as an int, so tests read it back with a cast through int.
		h["FootballTeam"] = (int)team;
		PhotonPlayer p = PhotonNetwork.AddRemotePlayer(name);
		p.SetCustomProperties(h);
		return p;
	}

	// A rank board as the scenes hold it: its total under "Club_Rank", rows of rank, name and goal labels.
	static RankBoard Board(string name)
	{
		var go = new GameObject(name);
		new GameObject("Club_Rank").AddComponent<UILabel>().transform.parent = go.transform;
		var board = go.AddComponent<RankBoard>();
		// Three rows are enough for every row index the tests read, up to rankRows[2].
		board.rankRows = new RankItem[3];
		for (int i = 0; i < 3; i++)
		{
			RankItem row = board.rankRows[i] = new GameObject("row").AddComponent<RankItem>();
			row.transform.parent = board.transform;
			row.rankLabel = row.gameObject.AddComponent<UILabel>();
			row.nameLabel = new GameObject("name").AddComponent<UILabel>();
			row.countLabel = new GameObject("count").AddComponent<UILabel>();
		}
		return board;
	}

	[Fact]
	public void AScoreRowClearedAndSetUpAgainShowsTheAvatarItFetched()
	{
		// A fresh id per run keeps this account and player apart from any other on the server.
		string id = "racer" + Guid.NewGuid().ToString("N");
		// A 4 by 4 PNG is stored, so a texture width of 4 shows that this avatar was the one
		// fetched.
		server.AccountOf(id).Avatar = new Texture2D(4, 4).EncodeToPNG();
		server.PlayerOf(id).Avatar = server.Url + "avatar?id=" + id;
		RankItem row = new GameObject("row").AddComponent<RankItem>();
		(row.rankLabel, row.nameLabel, row.countLabel) = (row.gameObject.AddComponent<UILabel>(), new GameObject("name").AddComponent<UILabel>(), new GameObject("count").AddComponent<UILabel>());
		row.avatar = new GameObject("avatar").AddComponent<UITexture>();
		row.avatar.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		// One frame lets the row run its start-up before Setup.
		Host.Frame();
		var racer = new PhotonPlayer(false, 2, "racer");
		racer.customProperties["ID"] = id;
		row.Setup(racer, 1);
		// The first Setup fetches the avatar asynchronously, so the test waits for the texture.
		Assert.True(Host.RunUntil(() => row.avatar.material.mainTexture != null));
		row.Clear();
		// No frame passes between Clear and this Setup, so the width check passes only if Setup
		// applies the texture again at once.
		row.Setup(racer, 1);
		Assert.Equal(4, row.avatar.material.mainTexture?.width);
	}

	[Fact]
	public void TheTeamPickerOffersOnlyTeamsWithASeatAndShowsTheTeams()
	{
		GameSession session = Soccer();
		// Three players join the blue team before the picker wakes.
		foreach (string n in new[] { "b1", "b2", "b3" })
			Join(n, FootballTeam.Blue);
		var picker = new GameObject("TeamSelection");
		// The picker stays inactive until its boards, labels and buttons are assigned.
		picker.SetActive(false);
		var teams = picker.AddComponent<TeamSelection>();
		teams.rankBoardRed = Board("red");
		teams.rankBoardBlue = Board("blue");
		teams.backButton = new GameObject("back");
		teams.progress = new GameObject("progress");
		teams.timeToJoinLabel = new GameObject("time").AddComponent<UILabel>();
		foreach (string team in new[] { "Blue", "Red" })
		{
			var button = new GameObject(team, typeof(BoxCollider)).AddComponent<UIButtonMessage>();
			button.target = picker;
			// Each button sends JoinBlueClicked or JoinRedClicked to the picker, the same wiring
			// UIButtonMessage gets from the scene.
			button.functionName = "Join" + team + "Clicked";
			if (team == "Blue") teams.blueTeamButton = button.gameObject; else teams.redTeamButton = button.gameObject;
		}
		picker.SetActive(true);
		Host.Run(1f);
		// With three blue players the blue button is hidden, the third blue name is in row 2 and
		// the empty red board is hidden.
		Assert.False(teams.blueTeamButton.activeSelf);
		Assert.Equal("b3", teams.rankBoardBlue.rankRows[2].nameLabel.text);
		Assert.False(teams.rankBoardRed.gameObject.activeSelf);
		UICamera.Click(teams.redTeamButton);
		Host.Run(1f);
		// Clicking red sets the local player's FootballTeam to Red and closes the picker.
		Assert.Equal(FootballTeam.Red, (FootballTeam)(int)PhotonNetwork.player.customProperties["FootballTeam"]);
		Assert.False(picker.activeSelf);
	}

	[Fact]
	public void ASupplyPickupIsSpawnedOverTheNetworkAndDestroyedWhenACarTakesIt()
	{
		SupplyPoint().Spawn();
		var item = UnityEngine.Object.FindObjectOfType<SupplySupportItem>();
		// The pickup is created over the network by the master of the room SupplyPoint made, so
		// its view belongs to this client.
		Assert.True(item.GetComponent<PhotonView>().isMine);
		var car = new GameObject("car", typeof(Rigidbody), typeof(BoxCollider), typeof(CarControl));
		// Only an object with CarControl counts as a car that takes the pickup.
		item.SendMessage("OnCollisionEnter", new Collision(car.GetComponent<BoxCollider>(), Vector3.zero));
		Host.Frame();
		// Unity's == treats a destroyed object as null, which is how the removal is checked.
		Assert.True(item == null);
	}

	[Fact]
	public void EachTimedSupplyPickupIsRemovedWhenItsOwnTimeIsUp()
	{
		SupplySpawnPoint point = SupplyPoint();
		// Each pickup lives 2 s. The first spawns at 0 s and the second at 1 s; at 2.5 s the first
		// is 2.5 s old and gone, while the second is 1.5 s old and still there.
		point.destroyAfter = 2;
		point.Spawn();
		var first = UnityEngine.Object.FindObjectOfType<SupplySupportItem>();
		Host.Run(1f);
		point.Spawn();
		// The second pickup is whichever SupplySupportItem isn't the first.
		var second = Array.Find(UnityEngine.Object.FindObjectsOfType<SupplySupportItem>(), s => s != first);
		Host.Run(1.5f);
		Assert.True(first == null && second != null);
	}

	// A room of mine and a spawn point for the network's supply pickup.
	static SupplySpawnPoint SupplyPoint()
	{
		// The room is created with this client as master, so pickups it spawns belong to this
		// client.
		NetworkLobby.Connect();
		PhotonNetwork.CreateRoom("match", Race(NetworkLobby.version, true), null);
		var supply = new GameObject("Nos", typeof(PhotonView), typeof(BoxCollider));
		supply.AddComponent<SupplySupportItem>();
		Resources.Provide("Supply", supply);
		var point = new GameObject("point").AddComponent<SupplySpawnPoint>();
		point.prefab = "Supply";
		return point;
	}

	[Fact]
	public void BallsComeOverTheNetworkAndTheOwnersStateReachesItsCopy()
	{
		GameSession session = Soccer();
		PhotonPlayer pal = PhotonNetwork.AddRemotePlayer("pal");
		BallPrefab();
		// The spot is placed at (3, 0, 4), so the local ball spawns there and its copy must end up
		// there too.
		new GameObject("spot").AddComponent<BallSpawnPoint>().transform.position = new Vector3(3, 0, 4);
		UnityEngine.Object.FindObjectOfType<BallSpawnPoint>().Spawn();
		// The id follows Photon's rule of player id times MAX_VIEW_IDS plus a number, so the view
		// belongs to pal and the ball counts as pal's copy.
		session.InstantiateBallRpc(pal, pal.ID * PhotonNetwork.MAX_VIEW_IDS + 1);
		NetworkBall[] balls = UnityEngine.Object.FindObjectsOfType<NetworkBall>();
		NetworkBall mine = Array.Find(balls, b => b.photonView.isMine), copy = Array.Find(balls, b => b.photonView.owner == pal);
		Assert.Equal(2, balls.Length);
		// Only the owner's ball shows the wind effect.
		Assert.False(copy.Wind.activeSelf);
		mine.rigidbody.velocity = new Vector3(0, 0, 9);
		// Serializing from the owner's view into the copy's carries position and velocity, which
		// the two asserts check.
		PhotonNetwork.SerializeViewTo(mine.photonView, copy.photonView);
		Assert.Equal(new Vector3(3, 0, 4), copy.transform.position);
		Assert.Equal(new Vector3(0, 0, 9), copy.rigidbody.velocity);
	}

	// The soccer match started with me on the red team: my ball and my car are made by the match script.
	static GameSession StartMatch(bool soccer = true)
	{
		// Match builds the scene, then the team is set to Red, and the test waits until the match
		// script has made this player's car.
		Match(soccer);
		var h = new Hashtable();
		h["FootballTeam"] = (int)FootballTeam.Red;
		PhotonNetwork.player.SetCustomProperties(h);
		GameSession session = GameSession.Instance;
		Assert.True(Host.RunUntil(() => session.PlayerCar != null));
		Host.Run(1.5f);
		return session;
	}

	[Fact]
	public void CarsComeOverTheNetworkAndTheOwnersDrivingReachesItsCopy()
	{
		GameSession session = StartMatch();
		var mine = session.PlayerCar.GetComponent<NetworkRigidbody>();
		Assert.True(mine.photonView.isMine);
		Assert.Equal(FootballTeam.Red, mine.footballTeam);
		PhotonPlayer pal = Join("pal", FootballTeam.Blue);
		// The coroutine spawns pal's blue car from the "Dodge_Challenger" prefab with an id in
		// pal's view range, like a remote client's call.
		session.StartCoroutine(session.InstantiateRpc(pal, "Pal", "AE", pal.ID * PhotonNetwork.MAX_VIEW_IDS + 1, "Dodge_Challenger", new Vector3(5, 0, 5), Quaternion.identity, "", "", "", "Blue", "Dodge_Challenger", "", ""));
		Host.Run(0.5f);
		NetworkRigidbody copy = NetworkRigidbody.Get(pal);
		Assert.False(copy.photonView.isMine);
		Assert.Equal(FootballTeam.Blue, copy.footballTeam);
		// rankObject is the board built as "blueRanks", and pal, who is blue, fills its first row.
		Assert.Equal("pal", session.rankObject.GetComponent<RankBoard>().rankRows[0].nameLabel.text);
		session.PlayerCar.GetComponent<CarControl>().steerInput = 0.5f;
		PhotonNetwork.SerializeViewTo(mine.photonView, copy.photonView);
		// Steering input crosses the network the same way position and velocity do for balls.
		Assert.Equal(0.5f, copy.GetComponent<CarControl>().steerInput);
	}

	[Fact]
	public void AGoalIsCountedForTheScorersTeamOnEveryBoard()
	{
		GameSession session = StartMatch();
		// My car drives into my ball, which then rolls into the blue goal.
		NetworkBall ball = UnityEngine.Object.FindObjectOfType<NetworkBall>();
		// The car's velocity and the collision make this player's car the last one to touch the
		// ball, so the goal is credited to it.
		session.PlayerCar.rigidbody.velocity = new Vector3(0, 0, 10);
		ball.SendMessage("OnCollisionEnter", new Collision(session.PlayerCar.collider, new Vector3(0, 0, 10), new ContactPoint()));
		FootballGoal.BlueGoal.SendMessage("OnTriggerEnter", ball.collider);
		// The goal counts once for the red team in the room properties and once in the scorer's
		// score.
		Assert.Equal(1, PhotonNetwork.room.customProperties["RedTeamScore"]);
		Assert.Equal(1, PhotonNetwork.player.customProperties["score"]);
		Host.Run(1f);
		// rankObject2 is the board built as "redRanks", so the red total shows there after the
		// boards update.
		Assert.Equal("1", session.rankObject2.GetComponent<RankBoard>().clubScore.text);
		ScoreCard.Instance.Show();
		Assert.Equal("1", ScoreCard.Instance.rankBoardRed.clubScore.text);
		Assert.Equal("1", ScoreCard.Instance.goal.text);
	}

	// The match's HUD: the mode switch on MAIN, the GUI, the intro camera and the countdown's proxy.
	static void Hud(GameObject main)
	{
		// SetGameMode and PlayMakerProxy sit where the HUD code looks for them: one on MAIN, the
		// other pointing at MAIN.
		Wire(main.AddComponent<SetGameMode>());
		var gui = Wire(new GameObject("GUI").AddComponent<GUIManager>());
		gui.restoreObjects = new[] { new GameObject("Anchor - Bottom Left - CarControls"), new GameObject("Anchor - Bottom Right - CarControls") };
		gui.ChangeTargetButton = new GameObject("ChangeTarget").AddComponent<ChangeTarget>();
		// The intro object is a child of a camera with Animation and FlareLayer, where
		// IntroductionCamera runs.
		new GameObject("intro").transform.parent = new GameObject("IntroCamera", typeof(Camera), typeof(Animation), typeof(FlareLayer)).transform;
		GameObject.Find("intro").AddComponent<IntroductionCamera>();
		Wire(new GameObject("PlayMaker").AddComponent<PlayMakerProxy>()).MAIN = main;
	}

	// The goal replay's part of the scene: the HUD, both cameras, the shutter and replay prefabs.
	static void ReplayScene(GameSession session)
	{
		Hud(session.gameObject);
		// mainCamera is the GameObject Wire gave the session; it needs a Camera so the replay can
		// switch it off and back on.
		session.mainCamera.AddComponent<Camera>();
		// These two markers set the replay's bounds, from (-50, 0, -50) to (50, 20, 50).
		new GameObject("MinObj_Replay").transform.position = new Vector3(-50, 0, -50);
		new GameObject("MaxObj_Replay").transform.position = new Vector3(50, 20, 50);
		session.replayCamera = new GameObject("ReplayCamera", typeof(Camera)).AddComponent<ReplayCamera>();
		// The replay camera starts off, so the asserts can see the replay turn it on and then off
		// again.
		session.replayCamera.camera.enabled = false;
		// After the replay this player's car is put back at this spawn, as the replay test's last
		// assert checks.
		new GameObject("RedTeamSpawn1").transform.position = new Vector3(0, 0, -30);
		Resources.Provide("prefs/UI Root (2D) (Shutter_Replay)", Wire(new GameObject("Shutter").AddComponent<ReplayShutterAnimationEvent>()).gameObject);
		var copy = new GameObject("ReplaySession", typeof(CarMain));
		// The replay session stays inactive until IsReplay and its GUI are set, then is registered
		// as the "ReplaySession" prefab.
		copy.SetActive(false);
		copy.AddComponent<GameSession>().IsReplay = true;
		Wire(copy.AddComponent<ReplayGUI>()).playerImage.material = new Material((Shader)null);
		Resources.Provide("ReplaySession", copy);
		copy.SetActive(true);
	}

	[Fact]
	public void AGoalIsReplayedFromTheRecordThenControlReturns()
	{
		GameSession session = StartMatch();
		ReplayScene(session);
		// My car drives 12 m into my ball, which then rolls into the blue goal.
		NetworkBall ball = UnityEngine.Object.FindObjectOfType<NetworkBall>();
		Transform car = session.PlayerCar.transform;
		Vector3 start = car.position;
		// Sixty frames at 0.2 m each move the car 12 m along z, so there is a recorded path to
		// replay.
		for (int i = 1; i <= 60; i++)
		{
			car.position = start + new Vector3(0, 0, i * 0.2f);
			Host.Frame();
		}
		ball.SendMessage("OnCollisionEnter", new Collision(session.PlayerCar.collider, new Vector3(0, 0, 10), new ContactPoint()));
		FootballGoal.BlueGoal.SendMessage("OnTriggerEnter", ball.collider);
		// The shutter's animation events switch the cameras.
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<ReplayShutterAnimationEvent>() != null));
		// Sending the shutter's two animation events by hand hands the view from the main camera
		// to the replay camera.
		UnityEngine.Object.FindObjectOfType<ReplayShutterAnimationEvent>().SendMessage("disableMainCamera");
		UnityEngine.Object.FindObjectOfType<ReplayShutterAnimationEvent>().SendMessage("enableReplayCamera");
		// Two NetworkRigidbody objects mean the replay copy of the car now exists next to this
		// player's car.
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<NetworkRigidbody>().Length == 2));
		Host.Frame();
		NetworkRigidbody copy = Array.Find(UnityEngine.Object.FindObjectsOfType<NetworkRigidbody>(), c => c.transform != car);
		Assert.True(session.IsReplayPlaying && session.replayCamera.camera.enabled && !session.mainCamera.camera.enabled);
		// The copy is put back where my car was and drives its recorded way again.
		float back = float.MaxValue, last = 0;
		// Each step records the copy's lowest z and its latest z until control returns; the copy
		// != null check skips steps after it is destroyed.
		Assert.True(Host.RunUntil(() => { if (copy != null) back = Math.Min(back, last = copy.transform.position.z); return session.carIsReady; }, 30f));
		// A lowest z within 1 m of the start and a last z more than 5 m past it show that the copy
		// began where the car was and drove forward along the record.
		Assert.True(copy == null && back < start.z + 1 && last > start.z + 5);
		Assert.True(session.mainCamera.camera.enabled && !session.replayCamera.camera.enabled && !session.IsReplayPlaying);
		Assert.True(GUIManager.instance.restoreObjects[0].activeSelf);
		Assert.Equal(Vector3.zero, ball.transform.position);
		// After the replay the ball is back at the origin and the car at RedTeamSpawn1, (0, 0,
		// -30).
		Assert.Equal(new Vector3(0, 0, -30), car.position);
	}

	[Fact]
	public void AReplayReachingTwentySecondsBackShowsTheRecordedSteering()
	{
		GameSession session = StartMatch();
		ReplayScene(session);
		// Setting both limits to 30 s makes the replay start further back than the 20 s the test
		// title names.
		session.replayTimeBeforeGoalMin = session.replayTimeBeforeGoalMax = 30f;
		NetworkBall ball = UnityEngine.Object.FindObjectOfType<NetworkBall>();
		Transform car = session.PlayerCar.transform;
		CarControl control = session.PlayerCar.GetComponent<CarControl>();
		// My car drives 21 s steering right, into my ball, which then rolls into the blue goal.
		Vector3 start = car.position;
		for (int i = 1; i <= 1260; i++)
		{
			car.position = start + new Vector3(0, 0, i * 0.01f);
			// The steering is set on every frame, so the whole record holds 0.5.
			control.steerInput = 0.5f;
			Host.Frame();
		}
		ball.SendMessage("OnCollisionEnter", new Collision(session.PlayerCar.collider, new Vector3(0, 0, 10), new ContactPoint()));
		FootballGoal.BlueGoal.SendMessage("OnTriggerEnter", ball.collider);
		// Steering is zeroed after the goal, so the copy's 0.5 can only come from the record.
		control.steerInput = 0f;
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<ReplayShutterAnimationEvent>() != null));
		UnityEngine.Object.FindObjectOfType<ReplayShutterAnimationEvent>().SendMessage("disableMainCamera");
		UnityEngine.Object.FindObjectOfType<ReplayShutterAnimationEvent>().SendMessage("enableReplayCamera");
		Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<NetworkRigidbody>().Length == 2));
		NetworkRigidbody copy = Array.Find(UnityEngine.Object.FindObjectsOfType<NetworkRigidbody>(), c => c.transform != car);
		// The replay copy steers as my car did then, not as it does now.
		Host.Run(1f);
		Assert.Equal(0.5f, copy.GetComponent<CarControl>().steerInput);
	}

	[Fact]
	public void ConesTakenInATimeTrialRoomCountForTheTakerWhoWinsTheRound()
	{
		new GameObject("RedTeamSpawn1");
		new GameObject("Main Camera");
		PlayerPrefsWrapper.SetInt("TutorialMulti", 1);
		GameSession session = StartMatch(false);
		// The style label is given a TimedObject, which the cone pickup uses.
		session.styleGui = new GameObject("Style", typeof(UILabel), typeof(UITextureDynamic)).AddComponent<TimedObject>();
		var mode = InitializeMultiplayerTimeTrialMode.instance;
		var loaded = new Hashtable();
		loaded["levelIsLoaded"] = true;
		// Pal reports the level as loaded, which the countdown waits for before the first cone.
		Join("pal", FootballTeam.Blue).SetCustomProperties(loaded);
		// After the countdown I, the master, put out the first cone; my car drives through it and the next one comes out.
		Assert.True(Host.RunUntil(() => mode.nextCone != null && mode.nextCone.collider.enabled, 20f));
		// The cone's trigger takes this player's car, which scores one point and brings out the
		// next cone.
		mode.nextCone.SendMessage("OnTriggerEnter", session.PlayerCar.collider);
		Assert.Equal(1, PhotonNetwork.player.customProperties["score"]);
		Assert.Equal(" : 1", mode.countLabel.text);
		Assert.True(Host.RunUntil(() => mode.nextCone != null && mode.nextCone.collider.enabled, 5f));
		Assert.Equal("Me", session.rankObject.GetComponent<RankBoard>().rankRows[0].nameLabel.text);
		Assert.Equal("5:0", mode.timeLeftLabel.text);
		// At the end of the clock a level round gets two minutes more once, then the top scorer wins.
		session.TimeLeft = 1;
		// After the first expiry TimeLeft must jump above 100 and the room must record that extra
		// time was added once; the second expiry ends the round with a winner.
		Assert.True(Host.RunUntil(() => session.TimeLeft > 100, 5f));
		Assert.Equal(1, PhotonNetwork.room.customProperties["extraTimeAdded"]);
		session.TimeLeft = 1;
		Assert.True(Host.RunUntil(() => mode.winnerLabel.gameObject.activeSelf, 5f));
		Assert.Equal("Me WINS!!!", mode.winnerLabel.text);
	}

	[Fact]
	public void TheSpectatorCameraTurnsToTheNextTargetItCyclesTo()
	{
		new GameObject("RedTeamSpawn1");
		PlayerPrefsWrapper.SetInt("TutorialMulti", 1);
		GameSession session = StartMatch(false);
		// The main camera is put under a rig, and the spectator moves that rig toward its target.
		RelayGUIInput.instance.mainCamera.transform.parent = new GameObject("CameraRig").transform;
		Scene.Child(session.PlayerCar, "HelmetLookat").transform.position = new Vector3(0, 1, 0);
		var cone = InitializeMultiplayerTimeTrialMode.instance.nextCone;
		// The cone sits at (30, 0, 0), well away from the helmet point at (0, 1, 0), so facing one
		// differs clearly from facing the other.
		cone.transform.position = new Vector3(30, 0, 0);
		var watcher = Wire(new GameObject("Watcher").AddComponent<WatcherGui>());
		watcher.Target = session.PlayerCar;
		Host.Frame();
		// My car is the last in the list, so the next target is the cone.
		watcher.TogglePlayPause();
		// A dot product above 0.99 means the stick points within about 8 degrees of the cone.
		Host.Run(0.2f);
		Transform stick = GameObject.Find("SelfieStickObject").transform;
		Assert.Same(cone, watcher.Target);
		Assert.True(Vector3.Dot(stick.forward, (cone.transform.position - stick.position).normalized) > 0.99f);
	}

	/// <summary>
	/// A second chat client in the room's channel; it keeps only the last message of each batch so
	/// tests can check the latest one.
	/// </summary>
	class Friend : IChatClientListener
	{
		public ChatClient client;
		public object last;
		public void OnConnected() { }
		public void OnDisconnected() { }
		public void OnChatStateChange(ChatState state) { }
		/// <summary>
		/// Only the final message of each delivered batch is kept in last.
		/// </summary>
		public void OnGetMessages(string channelName, string[] senders, object[] messages) { last = messages[messages.Length - 1]; }
		public void OnPrivateMessage(string sender, object message, string channelName) { }
		public void OnSubscribed(string[] channels, bool[] results) { }
		public void OnUnsubscribed(string[] channels) { }
		public void OnStatusUpdate(string user, int status, bool gotMessage, object message) { }
	}

	[Fact]
	public void RoomChatCarriesMessagesBothWays()
	{
		NetworkLobby.Connect();
		PhotonNetwork.CreateRoom("match", Race(NetworkLobby.version, true), null);
		var friend = new Friend();
		friend.client = new ChatClient(friend);
		friend.client.Connect("app", "1", new AuthenticationValues("friend"));
		// The channel is named after the room "match", which is the channel a Game chat room
		// joins.
		friend.client.Subscribe(new[] { "match" });
		new GameObject("chat").AddComponent<ChatManager>();
		var panel = new GameObject("panel");
		// The panel stays inactive while its input, send button and view are wired, and one frame
		// passes before it is turned on, so ChatManager starts first.
		panel.SetActive(false);
		var room = panel.AddComponent<ChatRoom>();
		room.roomType = ChatRoom.RoomType.Game;
		room.userInput = new GameObject("input").AddComponent<UIInput>();
		room.userInput.maxChars = 100;
		room.sendButton = new GameObject("send").AddComponent<UIButtonMessageParam>();
		room.sendButton.gameObject.AddComponent<BoxCollider>();
		new GameObject("texture").AddComponent<UITextureDynamic>().transform.parent = room.sendButton.transform;
		room.chatView = new GameObject("view").AddComponent<ChatView>();
		Host.Frame();
		panel.SetActive(true);
		Assert.True(Host.RunUntil(() => ChatManager.Instance.JoinedChannels.Contains("match")));
		// Joining posts a green notice, which the friend receives.
		Assert.Equal("[00FF00]has joined the room!", ((ChatMessage)friend.last).Message);
		// The input holds leading and trailing spaces and a newline, which go out as "hello
		// there".
		room.userInput.text = "  hello\nthere ";
		panel.SendMessage("DoSend");
		Assert.Equal("hello there", ((ChatMessage)friend.last).Message);
		Assert.Equal("Me", ((ChatMessage)friend.last).SenderName);
		// The friend's message reaches the chat view with no frames run in between.
		friend.client.PublishMessage("match", new ChatMessage("friend", "Pal", "gg"));
		Assert.Equal("gg", room.chatView.lines[room.chatView.lines.Count - 1].Message);
	}
}
