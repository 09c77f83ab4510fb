/*
 * Drives the game's social screens end to end against an in-process GameServer: the player's own
 * inbox connection, other players as raw WebSocket peers, and UI scenes wired by reflection from
 * the scripts' public fields. The constructor points the game at the server, signs Alice in and
 * clears the inbox manager's static callbacks. Each test then builds a scene, acts through taps
 * and peer messages, and pumps engine frames with Host.RunUntil until the expected state appears.
 * Server state is read under its lock because the server changes it on its own threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;
using Xunit;
using static Scene;

[Collection("engine")]
public class SocialTests : IDisposable
{
	/// <summary>
	/// Started per test instance, so every test gets a fresh server with no players, messages or
	/// news.
	/// </summary>
	readonly GameServer.Server server = new GameServer.Server().Start();
	readonly List<Peer> peers = new List<Peer>();

	// Another player's inbox connection, talking the inbox server's protocol.
	class Peer
	{
		readonly ClientWebSocket ws = new ClientWebSocket();
		readonly List<string> got = new List<string>();

		public Peer(string url, string id, string name)
		{
			// Connects synchronously and logs in before the receive loop starts, so the server
			// knows the peer by the time the constructor returns.
			ws.ConnectAsync(new Uri(url), CancellationToken.None).Wait();
			Send("IMLogin", new { userID = id, name });
			Task.Run(async () =>
			{
				var buffer = new byte[65536];
				while (ws.State == WebSocketState.Open)
				{
					WebSocketReceiveResult r = await ws.ReceiveAsync(buffer, CancellationToken.None);
					// Each completed receive is stored as its own string; the lock is needed
					// because Got reads the list from the test thread while this task appends to
					// it.
					lock (got) got.Add(Encoding.UTF8.GetString(buffer, 0, r.Count));
				}
			});
		}

		public void Send(string command, object data)
		{
			// Sends one complete text frame of the form command:json and blocks until it has gone
			// out.
			ws.SendAsync(Encoding.UTF8.GetBytes(command + ":" + JsonMapper.ToJson(data)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
		}

		/// <summary>
		/// Matches by substring, so a test can look for a fragment such as a quoted JSON field or a
		/// message text.
		/// </summary>
		public bool Got(string text) { lock (got) return got.Any(g => g.Contains(text)); }
		public void Close() { ws.Dispose(); }
	}

	public SocialTests()
	{
		// Clears frames and engine objects left by an earlier test before this one sets up its own
		// state.
		Host.Reset();
		// The game reads the server address from this variable, so every request in the test goes
		// to the local server.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "social-tests");
		PlayerPrefs.DeleteAll();
		PlayerPrefsWrapper.SetString("playerName", "Alice");
		Social.SignInForTest("Alice", "alice");
		ConfigFile.UserId = "alice";
		InboxUIHandler.isVisible = false;
		// These callbacks are static, so handlers left by a previous test's scene would otherwise
		// still fire.
		InboxManager.OnReceiveIMFriends = null;
		InboxManager.OnReceiveIMFriendOnline = null;
		InboxManager.OnReceiveIMNews = null;
		InboxManager.OnReceiveIMMessage = null;
		InboxManager.OnReceiveIMUserSearch = null;
		InboxManager.OnNewNotification = null;
	}

	public void Dispose()
	{
		// Engine objects go first, so the game's own inbox socket starts closing before the peers
		// close.
		Host.Reset();
		peers.ForEach(p => p.Close());
		// The game's inbox socket closes on a task: stop the server once it has seen every player leave.
		Assert.True(SpinWait.SpinUntil(() => Locked(() => !server.Players.Keys.Any(server.Online)), 5000));
		server.Stop();
		Resources.ClearProvided();
		Social.SignOutForTest();
		ConfigFile.UserId = ConfigFile.UserToken = "";
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	/// <summary>
	/// Every read of server.Players, InboxMessages or News goes through this, because server
	/// threads mutate them.
	/// </summary>
	T Locked<T>(Func<T> read) { lock (server.Lock) return read(); }

	// The player's inbox connection, logged in; then other players who are online.
	void Inbox(params string[] others)
	{
		// Adding the component opens the game's inbox connection; the frames pumped next let it
		// connect and log in as alice.
		new GameObject("InboxManager").AddComponent<InboxManager>();
		Assert.True(Host.RunUntil(() => Locked(() => server.Players.ContainsKey("alice"))));
		// The inbox URL is the server's URL with http replaced by ws, plus im/inbox; the display
		// name capitalises the id, so bob becomes Bob.
		foreach (string o in others) peers.Add(new Peer(server.Url.Replace("http", "ws") + "im/inbox", o, char.ToUpper(o[0]) + o.Substring(1)));
		// Waits until the server has every peer registered, so later messages to or from them are
		// routed.
		Assert.True(Host.RunUntil(() => Locked(() => others.All(server.Players.ContainsKey))));
	}

	// What the scene gives a script: its labels, textures, inputs and objects, as children named after the fields.
	static void Fill(object c, GameObject at)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			object v = f.GetValue(c);
			// Plain data holders from the game's assembly are filled recursively, so their widget
			// fields land under the same object.
			if (v != null && t.Assembly == typeof(InboxItem).Assembly && !typeof(UnityEngine.Object).IsAssignableFrom(t)) Fill(v, at);
			// Fields the script already set, or that were just recursed into, are left alone; only
			// null fields get a new child.
			if (v != null) continue;
			if (t == typeof(GameObject)) f.SetValue(c, Child(at, f.Name));
			else if (typeof(UIWidget).IsAssignableFrom(t) || typeof(UIInput).IsAssignableFrom(t))
			{
				Component w = Child(at, f.Name).AddComponent(t);
				// The texture gets a material so the code under test can assign a mainTexture to
				// it, as the news test later reads back.
				if (w is UITexture tex) tex.material = new Material(Shader.Find("Unlit/Transparent Colored"));
				f.SetValue(c, w);
			}
		}
	}

	static T Ui<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = Child(parent, name);
		// Added while inactive, so the component doesn't start until Fill has given it its
		// children.
		go.SetActive(false);
		T c = go.AddComponent<T>();
		Fill(c, go);
		go.SetActive(true);
		return c;
	}

	// A list page: a BetterList of rows that asks the page to fill them.
	static P Page<P, R>(GameObject parent, string name) where P : Component where R : Component
	{
		GameObject go = Child(parent, name);
		go.SetActive(false);
		// The list calls back UpdateItemsTarget to fill rows, so it is pointed at the page object,
		// whose page component is added below.
		BetterList list = Child(go, "list").AddComponent<BetterList>();
		list.UpdateItemsTarget = go;
		list.cellSize = new Vector2(0, 50);
		// Four prebuilt rows are what the list reuses for its entries; each row is filled before
		// the page exists.
		for (int i = 0; i < 4; i++) Ui<R>(list.gameObject, "row" + i);
		P page = go.AddComponent<P>();
		Fill(page, go);
		// Fill only supplies GameObject, widget and input fields, so the list is set by name
		// through reflection.
		page.GetType().GetField("betterList").SetValue(page, list);
		// Returned inactive; the screen's tab logic or the caller decides whether the page shows.
		return page;
	}

	static R Row<R>(Component page, Func<R, bool> which) where R : Component
	{
		// Returns null when no active row matches yet, which is why the tests poll it inside
		// RunUntil.
		return page.GetComponentsInChildren<R>().FirstOrDefault(which);
	}

	// A tap on a button that sends fn to the target, as the scene's buttons do.
	static void Tap(Component target, string fn)
	{
		var b = Child(target.gameObject, fn).AddComponent<UIButtonMessage>();
		b.target = target.gameObject;
		b.functionName = fn;
		// Click returns whether the tap was handled; asserting it makes a missing handler fail at
		// the tap.
		Assert.True(UICamera.Click(b.gameObject));
	}

	// The inbox screen as the scene holds it: tabs, pages, chat room, news details.
	InboxUIHandler InboxScreen()
	{
		GameObject root = new GameObject("InboxRoot");
		// Everything is wired while the root is inactive, so no handler starts against half-built
		// fields.
		root.SetActive(false);
		var ui = root.AddComponent<InboxUIHandler>();
		ui.inbox = Page<InboxPage, InboxItem>(root, "inbox");
		ui.friends = Page<FriendsPage, InboxItem>(root, "friends");
		ui.news = Page<NewsPage, NewsItem>(root, "news");
		ui.chatRoom = Ui<InboxChatRoom>(root, "chat");
		ui.settings = Ui<SettingsPage>(root, "settings");
		ui.settings.blockList = Page<BlockListPage, BlockInboxItem>(ui.settings.gameObject, "blocks").gameObject;
		GameObject details = Child(root, "details");
		details.SetActive(false);
		var camera = Child(details, "camera").AddComponent<UIDraggableCamera>();
		camera.gameObject.AddComponent<CreditScrollUp>();
		ui.newsDetails = details.AddComponent<NewsDetails>();
		// Set before Fill, so Fill doesn't create a second object for this field.
		ui.newsDetails.viewCamera = camera;
		Fill(ui.newsDetails, details);
		GameObject tabs = Child(root, "tabs");
		ui.tabs = tabs.transform;
		Fill(ui, root);
		// The requests page has no field on the handler; the screen reaches it only through its
		// tab.
		var requests = Page<FriendRequestsPage, FriendRequestInboxItem>(root, "requests");
		foreach (var (field, page) in new[] { ("globalChatButton", ui.globalChatRoom), ("inboxButton", ui.inbox.gameObject),
			("friendsReqButton", requests.gameObject), ("newsButton", ui.news.gameObject), ("friendsButton", ui.friends.gameObject), ("settingsButton", ui.settings.gameObject) })
		{
			Tab tab = Child(tabs, field).AddComponent<Tab>();
			tab.page = page;
			tab.handler = root;
			// A button name with no matching public field on the handler is skipped, since
			// GetField returns null for it.
			typeof(InboxUIHandler).GetField(field)?.SetValue(ui, tab.gameObject);
		}
		ui.DisableAll();
		root.SetActive(true);
		// One frame lets the handler start and open a page; the tests then check which page is
		// showing.
		Host.Frame();
		return ui;
	}

	/// <summary>
	/// Tabs are children named after the handler's button fields, as set up in InboxScreen.
	/// </summary>
	static Tab TabOf(InboxUIHandler ui, string name) { return ui.tabs.Find(name).GetComponent<Tab>(); }

	[Fact]
	public void FriendRequestsAreAcceptedOrDeclinedAndFriendsShowOnline()
	{
		Inbox("bob", "carl");
		peers[0].Send("IMFriendRequest", new { friendID = "alice" });
		peers[1].Send("IMFriendRequest", new { friendID = "alice" });
		// Both requests have to reach the game before the screen opens, because the screen's first
		// page depends on them.
		Assert.True(Host.RunUntil(() => InboxManager.instance.totalRequestsCount == 2));
		InboxUIHandler ui = InboxScreen();
		var requests = TabOf(ui, "friendsReqButton").page.GetComponent<FriendRequestsPage>();
		Assert.True(requests.gameObject.activeSelf);
		Assert.True(Host.RunUntil(() => Row<FriendRequestInboxItem>(requests, r => r.name.text == "Carl") != null));
		Tap(Row<FriendRequestInboxItem>(requests, r => r.name.text == "Bob"), "OnAccept");
		Tap(Row<FriendRequestInboxItem>(requests, r => r.name.text == "Carl"), "OnDelete");
		// Carl's connection receiving the status-3 reply shows that the server sent the decline on
		// to the other player.
		Assert.True(Host.RunUntil(() => requests.friends.Count == 0 && peers[1].Got("\"status\":3")));
		Assert.Equal(0, InboxManager.instance.totalRequestsCount);

		UICamera.Click(TabOf(ui, "friendsButton").gameObject);
		Assert.True(Host.RunUntil(() => Row<InboxItem>(ui.friends, r => r.friend != null) != null));
		InboxItem bob = Row<InboxItem>(ui.friends, r => r.friend != null);
		Assert.Equal("Bob", bob.name.text);
		Assert.Single(ui.friends.friends);
		Assert.True(bob.statusON.gameObject.activeSelf);
		peers[0].Close();
		// Closing Bob's socket makes the server report him offline, and his row switches its
		// status marks.
		Assert.True(Host.RunUntil(() => bob.statusOff.gameObject.activeSelf && !bob.statusON.gameObject.activeSelf));
	}

	[Fact]
	public void AFriendsAvatarLookedUpAtGoogleFailsAtOnceWithoutANetwork()
	{
		Inbox("bob");
		var bob = new IMResponeFriend { friendID = "bob", name = "Bob" };
		// A single row under a fresh object, set up directly, without the inbox screen.
		Ui<InboxItem>(new GameObject("friends"), "row").Setup(bob, 0);
		// The server's reply (no avatar url) sends the row to Google in the frame that sets the flag; the next frame has the answer.
		Assert.True(SpinWait.SpinUntil(() => { Host.Frame(); return bob.flagDownloaded; }, 5000));
		// The reply arrives on the frame after the flag is set; imageDownloaded is then true even
		// though no image was loaded.
		Host.Frame();
		Assert.True(bob.imageDownloaded);
	}

	[Fact]
	public void MessagesAreListedReadAnsweredAndBlockedPlayersAreCutOff()
	{
		Inbox("bob");
		peers[0].Send("IMSendMessage", new { to = "alice", message = "hi alice" });
		Assert.True(Host.RunUntil(() => InboxManager.instance.totalUnreadMsgsCount == 1));
		InboxUIHandler ui = InboxScreen();
		Assert.True(ui.inbox.gameObject.activeSelf);
		Assert.True(Host.RunUntil(() => Row<InboxItem>(ui.inbox, r => r.friend != null) != null));
		InboxItem row = Row<InboxItem>(ui.inbox, r => r.friend != null);
		Assert.Equal("hi alice", row.shortMsg.text);
		// The row shows the server-side unread count before the chat is opened.
		Assert.Equal("1", row.unreadCount.text);
		IMResponeFriend bob = row.friend;

		Tap(row, "OnChat");
		Assert.True(ui.chatRoom.gameObject.activeSelf);
		Assert.Equal("Bob: hi alice", ui.chatRoom.history.text);
		Assert.Equal("", row.unreadCount.text);
		// Opening the chat clears the row's count and also tells the server the message was read.
		Assert.True(Host.RunUntil(() => Locked(() => server.InboxMessages[0].Read)));
		ui.chatRoom.input.text = "hello bob";
		Tap(ui.chatRoom, "OnSend");
		Assert.True(Host.RunUntil(() => peers[0].Got("hello bob") && ui.chatRoom.history.text.EndsWith("Me: hello bob")));

		// The block dialog's OK button sends _DoBlockFriendOK to the chat room.
		ui.chatRoom.SendMessage("_DoBlockFriendOK");
		Assert.True(Host.RunUntil(() => bob.isBlocked));
		peers[0].Send("IMSendMessage", new { to = "alice", message = "are you there" });
		// Three messages are stored: the first greeting, Alice's reply and Bob's message sent
		// after the block, so the server still keeps it.
		Assert.True(Host.RunUntil(() => Locked(() => server.InboxMessages.Count == 3)));
		// Leaves the chat room before switching to the settings tab.
		ui.OnBack();
		UICamera.Click(TabOf(ui, "settingsButton").gameObject);
		Tap(ui.settings, "OnBlockList");
		var blocks = ui.settings.blockList.GetComponent<BlockListPage>();
		Assert.True(Host.RunUntil(() => Row<BlockInboxItem>(blocks, r => r.friend != null) != null));
		Tap(Row<BlockInboxItem>(blocks, r => r.friend != null), "OnDelete");
		Assert.True(Host.RunUntil(() => blocks.friends.Count == 0 && !bob.isBlocked));
		// The message Bob sent while blocked never reaches the game's list, even after the block
		// is lifted.
		Assert.DoesNotContain(InboxManager.instance.GetUserMessages("bob"), m => m.message == "are you there");
	}

	[Fact]
	public void ChatRoomButtonsOpenTheFriendDialogsWhoseOkActsOnThePlayer()
	{
		Inbox("bob");
		peers[0].Send("IMFriendRequest", new { friendID = "alice" });
		Assert.True(Host.RunUntil(() => InboxManager.instance.totalRequestsCount == 1));
		InboxUIHandler ui = InboxScreen();
		// Bob is found by id while his request is still pending.
		IMResponeFriend bob = InboxManager.instance.GetFriendById("bob");
		ui.OpenChat(bob, ui.inbox.gameObject);
		foreach (var (button, dialog) in new[] { ("OnAddFriend", "AddFriend"), ("OnDeleteFriend", "DeleteFriend"), ("OnMute", "MuteFriend"), ("OnBlock", "BlockFriend") })
		{
			// Each dialog prefab is provided before its button is tapped; caption 1 is where the
			// dialog puts the friend's name.
			Dialog("Messages/" + dialog, 2, false, 1);
			Tap(ui.chatRoom, button);
			// The shown copy is named after its resource path, which tells it apart from the
			// prefab made by Dialog.
			Message shown = UnityEngine.Object.FindObjectsOfType<Message>().Single(m => m.name == "Messages/" + dialog);
			Assert.Equal("Bob", shown.Captions[1].Text);
			UICamera.Click(shown.Buttons[0].gameObject);
		}
		// Accepted (Bob had asked), then removed, muted and blocked.
		Assert.True(Host.RunUntil(() => bob.status == 6 && bob.isMute && bob.isBlocked));
	}

	[Fact]
	public void PlayersAreFoundByNameAndMessaged()
	{
		Inbox("bob", "bobby", "carl");
		GameObject root = new GameObject("search");
		var search = Page<SearchPage, SearchItem>(root, "page");
		search.gameObject.SetActive(true);
		search.input.text = "bob";
		Tap(search, "OnSearch");
		// The search for bob matches Bob and Bobby, so two users come back.
		Assert.True(Host.RunUntil(() => search.users.Count == 2 && Row<SearchItem>(search, r => r.name.text == "Bobby") != null));
		Assert.DoesNotContain(search.users, u => u.name == "Carl");
		// The private-message dialog's OK button sends the typed text as OnOK.
		Row<SearchItem>(search, r => r.name.text == "Bob").SendMessage("OnOK", "want to race?");
		Assert.True(Host.RunUntil(() => peers[0].Got("want to race?")));
		// Only the chosen row's player receives the message, not the other match.
		Assert.False(peers[1].Got("want to race?"));
	}

	[Fact]
	public void NewsPostIsListedOpenedWithItsImageAndLinkAndMarkedRead()
	{
		var form = new MultipartFormDataContent
		{
			{ new StringContent("Cup final"), "header" }, { new StringContent("Tonight at eight."), "detail" },
			{ new StringContent("https://example.com/cup"), "link" }, { new StringContent("Watch"), "linkLabel" },
			{ new ByteArrayContent(new Texture2D(4, 2).EncodeToPNG()), "image", "cup.png" },
		};
		// The news is posted before the inbox connects, so it arrives as unread news on login.
		using (var http = new HttpClient()) Assert.True(http.PostAsync(server.Url + "PostNews", form).Result.IsSuccessStatusCode);
		Inbox();
		Assert.True(Host.RunUntil(() => InboxManager.instance.totalUnreadNewsCount == 1));
		InboxUIHandler ui = InboxScreen();
		Assert.True(ui.news.gameObject.activeSelf);
		// Added after the screen is built and given its pages by hand; the frame below lets it
		// start.
		var newsUi = ui.gameObject.AddComponent<NewsUIHandler>();
		newsUi.news = ui.news;
		newsUi.newsDetails = ui.newsDetails;
		Host.Frame();
		Assert.True(Host.RunUntil(() => Row<NewsItem>(ui.news, r => r.news != null) != null));
		NewsItem item = Row<NewsItem>(ui.news, r => r.news != null);
		Assert.Equal("Cup final", item.subject.text);
		Assert.True(item.unreadBg.gameObject.activeSelf);

		Tap(item, "OnView");
		NewsDetails details = ui.newsDetails;
		// Opening an item hides the list and shows the details page.
		Assert.False(ui.news.gameObject.activeSelf);
		Assert.Equal("Tonight at eight.", details.details.text);
		Assert.Equal("Watch", details.linkLabel.text);
		Assert.True(details.button.activeSelf);
		Assert.True(Host.RunUntil(() => details.image.gameObject.activeSelf));
		// The 4-pixel width matches the PNG posted above, which proves the image was downloaded
		// and decoded.
		Assert.Equal(4, details.image.material.mainTexture.width);
		Tap(details, "OnView");
		Assert.Equal("https://example.com/cup", Application.lastOpenedURL);
		Assert.Equal(0, InboxManager.instance.totalUnreadNewsCount);
		// Viewing clears the local unread count, and the server records alice as having read the
		// post.
		Assert.True(Host.RunUntil(() => Locked(() => server.News[0].ReadBy.Contains("alice"))));
	}

	[Fact]
	public void LeaderboardsShowRanksFromTheServerAndKeepTheReply()
	{
		// Players are seeded under the lock, because the server's threads read the same
		// dictionary.
		lock (server.Lock)
		{
			foreach (var (id, xp, easy, race) in new[] { ("alice", 400, 0, 0.0), ("bob", 300, 7, 42.5), ("carl", 500, 2, 40.25) })
			{
				GameServer.Player p = server.PlayerOf(id);
				p.Name = char.ToUpper(id[0]) + id.Substring(1);
				p.XP = xp;
				p.Counts["easy_cones"] = easy;
				p.Times["race"] = race;
			}
		}
		new GameObject("chat").AddComponent<ChatManager>();
		GameObject root = new GameObject("board");
		root.SetActive(false);
		var view = root.AddComponent<LeaderBoardView2>();
		Fill(view, root);
		// Set before activation, because the view starts when the root is activated below.
		view.ingame = true;
		view.difficultyButtons = new[] { LeaderBoardView2.LeaderboardType.Overall, LeaderBoardView2.LeaderboardType.Easy }.Select(t =>
		{
			var b = Ui<leaderBoardDifficultyButton2>(root, t.ToString());
			b.lType = t;
			for (int i = 0; i < 3; i++)
			{
				// Each table has three rows under its offset, each with the three labels and the
				// flag texture that the view looks up by name.
				var row = Ui<LeaderBoardItemIcon>(b.offset, "row" + i);
				foreach (string label in new[] { "scoreLabel", "playerlabel", "idLabel" }) Child(row.gameObject, label).AddComponent<UILabel>();
				Ui<UITexture>(row.gameObject, "flag").material = new Material(Shader.Find("Unlit/Transparent Colored"));
			}
			return b;
		}).ToArray();
		root.SetActive(true);

		string Cell(int table, int row, string label) { return utiles.findChildByName<UILabel>(view.difficultyButtons[table].offset.transform.GetChild(row).gameObject, label).text; }
		// XP orders the overall table as Carl 500, Alice 400, Bob 300, so Bob in the third row
		// means the table has been filled.
		Assert.True(Host.RunUntil(() => Cell(0, 2, "playerlabel") == "Bob"));
		Assert.Equal(new[] { "Carl", "Alice" }, new[] { Cell(0, 0, "playerlabel"), Cell(0, 1, "playerlabel") });
		Assert.Equal(new[] { "500", "2" }, new[] { Cell(0, 0, "scoreLabel"), Cell(0, 1, "idLabel") });
		// The easy table is ordered by cone count, with Bob's 7 first.
		Assert.Equal(new[] { "Bob", "7", "-" }, new[] { Cell(1, 0, "playerlabel"), Cell(1, 0, "scoreLabel"), Cell(1, 2, "idLabel") });
		// The rank label shows the signed-in player's rank, Alice's 2 overall, and switches to "-"
		// on the easy table.
		Assert.Equal("2", view.rankLabel.TextKey);
		// The downloaded reply is kept in prefs under DownloadedScoresText.
		Assert.Contains("\"Carl\"", PlayerPrefsWrapper.GetString("DownloadedScoresText"));
		UICamera.Click(view.difficultyButtons[1].gameObject);
		Assert.Equal(LeaderBoardView2.LeaderboardType.Easy, view.LType);
		Assert.Equal("-", view.rankLabel.TextKey);

		new GameObject("race").AddComponent<GetRaceHighscore>();
		// Carl's 40.25 wins over Bob's 42.5, and Alice's 0.0 isn't taken as the top time.
		Assert.True(Host.RunUntil(() => PlayerPrefsWrapper.GetString("RaceTopPlayer") == "Carl"));
		Assert.Equal(40.25, double.Parse(PlayerPrefsWrapper.GetString("RaceTopScore")));
	}

	[Fact]
	public void AchievementsOpenOnlyForASignedInPlayer()
	{
		var logged = new List<string>();
		Action<string, string> log = (kind, text) => logged.Add(text);
		// Debug.Logged is static, so the handler is removed in finally even when an assertion
		// fails.
		Debug.Logged += log;
		var dialog = new GameObject("YouMustSignIn", typeof(Message));
		Child(dialog, "ok").AddComponent<MessageButton>();
		Resources.Provide("Messages/YouMustSignIn", dialog);
		try
		{
			Social.SignOutForTest();
			ConfigFile.UserId = "";
			var button = new GameObject("achievements").AddComponent<ShowAchievements>();
			UICamera.Click(button.gameObject);
			Assert.DoesNotContain("Showing Achievement", logged);
			// The player signs in on the platform's prompt, then taps the dialog's button.
			Social.SignInForTest("Alice", "alice");
			// Only the shown dialog's button has a Receiver set; the prefab's button doesn't.
			UICamera.Click(UnityEngine.Object.FindObjectsOfType<MessageButton>().Single(b => b.Receiver != null).gameObject);
			// After the dialog, the game has taken the platform's sign-in as its own user id.
			Assert.Equal("alice", ConfigFile.UserId);
			UICamera.Click(button.gameObject);
			Assert.Contains("Showing Achievement", logged);
		}
		finally
		{
			Debug.Logged -= log;
			Resources.ClearProvided();
		}
	}

	[Fact]
	public void SupportChatSendsAndPollsAndTheIconCountsUnreadReplies()
	{
		GameObject icon = new GameObject("icon");
		icon.SetActive(false);
		Fill(icon.AddComponent<SupportChatIcon>(), icon);
		// The icon prefab's back image needs a widget for the bubbles made from it.
		icon.GetComponent<SupportChatIcon>().backImage.AddComponent<UIWidget>();
		GameObject root = new GameObject("support");
		root.SetActive(false);
		var view = root.AddComponent<SupportChatView>();
		view.iconPrefab = icon;
		Fill(view, root);
		root.SetActive(true);
		view.userInput.text = "my car is stuck";
		Tap(view, "DoSend");
		Assert.True(Host.RunUntil(() => view.children.Any(c => c.LeftToRight.messageText.text == "my car is stuck")));
		// The input is cleared once the message has been sent.
		Assert.Equal("", view.userInput.text);

		void Answer(string text)
		{
			var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["userID"] = "alice", ["adminName"] = "Sam", ["message"] = text });
			using (var http = new HttpClient()) Assert.True(http.PostAsync(server.Url + "info/AnswerSupport", form).Result.IsSuccessStatusCode);
		}
		Answer("try the reset button");
		// The admin's answer shows as an incoming bubble, with messageIn active.
		Assert.True(Host.RunUntil(() => view.children.Any(c => c.LeftToRight.messageText.text == "try the reset button" && c.LeftToRight.messageIn.activeSelf)));

		// The chat view is destroyed first, so the next answer stays unread and only the badge can
		// count it.
		UnityEngine.Object.Destroy(root);
		Answer("did it work?");
		GameObject badge = new GameObject("badge");
		badge.SetActive(false);
		var checker = badge.AddComponent<SupportChatChecker>();
		Fill(checker, badge);
		badge.SetActive(true);
		Assert.True(Host.RunUntil(() => checker.guiObject.activeSelf));
		// Only the answer sent after the view closed counts as unread.
		Assert.Equal("1", checker.chatCountLabel.text);
	}

	[Fact]
	public void SupportChatBubblesEachShowTheirOwnMessage()
	{
		// Three messages are seeded before the view exists, so the first poll brings them all.
		server.Support["alice"] = new[] { "one", "two", "three" }
			.Select(m => new GameServer.SupportMessage { Message = m, AdminName = "", Time = 1000 }).ToList();
		GameObject icon = new GameObject("icon");
		icon.SetActive(false);
		Fill(icon.AddComponent<SupportChatIcon>(), icon);
		icon.GetComponent<SupportChatIcon>().backImage.AddComponent<UIWidget>();
		SupportChatView view = Ui<SupportChatView>(new GameObject("chat"), "support");
		view.iconPrefab = icon;
		Assert.True(Host.RunUntil(() => view.realCount == 3));
		// Each message has to appear in some bubble; repeated text in every bubble would fail this
		// check.
		Assert.All(new[] { "one", "two", "three" }, m => Assert.Contains(view.children, c => c.LeftToRight.messageText.text == m));
	}
}
