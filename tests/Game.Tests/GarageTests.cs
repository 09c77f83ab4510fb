/*
 * Engine-level tests of the main-menu garage: car locks, in-app purchases checked by the server,
 * ads, login rewards, paint, number plates, decals and avatars. Each test instance starts its own
 * local game server, resets the fake store and sign-in, registers the message dialogs the flows
 * open and loads the garage level; Dispose clears the static hooks and stops the server. Most
 * tests call Garage to build the car list, grid, camera and unlock hub and wait for the start-up
 * sync. They then pick cars through Select and assert on PlayerPrefsWrapper keys, visible objects
 * and what the store and server report.
 */
using System;
using System.IO;
using Prime31;
using UnityEngine;
using Xunit;
using static Scene;

[Collection("engine")]
public class GarageTests : IDisposable
{
	/// <summary>
	/// Field initializers run before the constructor body, so the server is running and its URL is
	/// ready when the constructor sets the environment.
	/// </summary>
	readonly GameServer.Server server = new GameServer.Server().Start();
	GameObject root, lockBg, gift;
	UIGridSelected grid;
	ToggleUnlockButton unlock;
	CameraRotate cam;

	public GarageTests()
	{
		Host.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests");
		PlayerPrefs.DeleteAll();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		GoogleIAB.ResetForTest();
		Social.SignInForTest("Me", "p1");
		ConfigFile.UserId = "p1";
		// Each message these flows may open is registered as a dialog under Messages/, so the
		// flows have a dialog to show, including the refusal that Refused looks for.
		foreach (string d in new[] { "OKMessage", "ConnectingToServer", "FetchingData", "PreparingToPurchase", "PurchaseSuccessful",
			"AntiOfflineHackPurchase", "NoAdAvailable", "CongratulationsYouOwn", "CongratulationsYouUnlocked", "YouGotNosFromVideoAd" })
			Dialog("Messages/" + d, 2, false, 2);
		Application.LoadLevel("MainmenuGarage");
		Host.Frame();
	}

	public void Dispose()
	{
		Resources.ClearProvided();
		Social.SignOutForTest();
		// Static hooks outlive the instance, so they are cleared here to keep the next test from
		// getting this test's ad outcome or delegate.
		AdsForTest.SetForTest(null);
		ToggleUnlockButton.OnInAppVerificationComplete = null;
		server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	// The garage scene: the car list (InstantiateCars' prefab), its grid, the camera and the unlock hub, once its start-up sync with the
	// server (products, then verification, each with an unlock pass) is over, so that no late pass lands among the test's own.
	void Garage()
	{
		// The root stays inactive until every field is wired; it is switched on further down.
		root = new GameObject("_Inst_GarageScene");
		root.SetActive(false);
		var prefab = new GameObject("Cars");
		prefab.SetActive(false);
		// Three cars are made, each one unit further along x. Only "free" is unlocked at start,
		// and each name is the upper-case id plus " car", for example "GT2 car".
		string[] ids = { "tls_jetfire", "gt2", "free" };
		for (int i = 0; i < ids.Length; i++)
		{
			var c = Child(prefab, ids[i]).AddComponent<CarInformations>();
			c.transform.localPosition = new Vector3(i, 0, 0);
			c.carID = ids[i];
			c.carName = ids[i].ToUpper() + " car";
			c.carModelHIAsset = c.carModelLOWAsset = ids[i] + "_model";
			c.handling = 60;
			c.allBodyTexturesNames = new string[0];
			c.HideGuiObjectsIfLocked = new GameObject[0];
			c.unlockAtStart = ids[i] == "free";
			string model = "InGarage/" + c.carModelHIAsset;
			// A model is provided only if none loads yet. This lets the decal tests provide their
			// own free_model with a TextureProjector before calling Garage.
			if (Resources.Load(model) == null) Resources.Provide(model, new GameObject(c.carModelHIAsset));
		}
		Resources.Provide("CarsPrefab", prefab);

		var view = Child(root, "carView");
		grid = Child(view, "camera").AddComponent<UIGridSelected>();
		cam = Child(root, "CameraPivot").AddComponent<CameraRotate>();
		cam.focuserObject = Child(cam.gameObject, "focus").AddComponent<DrawFocuseArea>();
		unlock = Child(root, "unlock").AddComponent<ToggleUnlockButton>();
		lockBg = unlock.unlockBackground = Child(root, "lock");
		gift = unlock.GiftButton = Child(root, "gift");
		unlock.watchCarAds = Child(root, "ads");
		unlock.rewardButton = Child(root, "reward");
		unlock.garageButton = Child(root, "garage");
		unlock.airplaneButton = Child(root, "airplane");
		unlock.soccerButton = Child(root, "soccer");
		unlock.messageLabel = Child(root, "message").AddComponent<UILabel>();
		unlock.cameraRotate = cam;
		var next = Child(root, "next").AddComponent<scrollerNextButton>();
		next.grid = grid;
		unlock.scrollNextCarButton = next.gameObject;
		var inst = Child(root, "InstantiateCars").AddComponent<InstantiateCars>();
		inst.Prefab = prefab;
		inst.camera = grid;
		inst.unlockButton = unlock;
		inst.HideGuiObjects = new GameObject[0];
		// The unlock hub receives grid selections. The lock test replaces this list to add the
		// info panel.
		grid.receivers = new[] { unlock.gameObject };
		Child(root, "iap").AddComponent<GoogleInAppManager>();
		bool synced = false;
		// Set before activation, so the flag also catches a verification that finishes during the
		// first frame.
		ToggleUnlockButton.OnInAppVerificationComplete = () => synced = true;
		root.SetActive(true);
		Host.Frame();
		// The first child under InstantiateCars is switched on after one frame.
		inst.transform.GetChild(0).gameObject.SetActive(true);
		// Waits for all three: verification done, three cars registered, and the product list
		// fetched.
		Assert.True(Host.RunUntil(() => synced && CarInformations.all.Count == 3 && GoogleInAppManager.Instance._products != null));
	}

	/// <summary>
	/// True while any open Message's first caption contains "not paid".
	/// </summary>
	static bool Refused() { return Array.Exists(UnityEngine.Object.FindObjectsOfType<Message>(), m => m.Captions[0].Text.Contains("not paid")); }

	// The store's refusal reaches the player as a message, read for a second (the garage skips unlock passes within one) and closed.
	static void WaitForRefusal()
	{
		Assert.True(Host.RunUntil(Refused));
		// Old refusals are destroyed so a later Refused check only sees new ones.
		foreach (Message m in UnityEngine.Object.FindObjectsOfType<Message>()) UnityEngine.Object.Destroy(m.gameObject);
		Host.Run(1f);
	}

	/// <summary>
	/// A car counts as unlocked only when "&lt;ID upper-cased&gt; car_locked_status" holds "false";
	/// a missing key reads as "true". For example, gt2 is read from "GT2 car_locked_status".
	/// </summary>
	static bool Unlocked(string id) { return PlayerPrefsWrapper.GetString(id.ToUpper() + " car_locked_status", "true") == "false"; }

	void Select(string id)
	{
		// Each call adds a new button named after the car. The 0.3 s wait lets the selection reach
		// the grid's receivers.
		var button = Child(root, "pick " + id).AddComponent<CarButton>();
		button.grid = grid;
		button.CarId = id;
		UICamera.Click(button.gameObject);
		Host.Run(0.3f);
	}

	[Fact]
	public void CarsShowTheirLockAndACarUnlocksOnlyOncePaid()
	{
		Garage();
		var info = Child(root, "info").AddComponent<CarInformationSetter>();
		info.name = Child(root, "name").AddComponent<UILabel>();
		info.handling = Child(root, "h").AddComponent<progressBarGUI>();
		info.topSpeed = Child(root, "t").AddComponent<progressBarGUI>();
		info.acceleration = Child(root, "a").AddComponent<progressBarGUI>();
		grid.receivers = new[] { unlock.gameObject, info.gameObject };

		Select("free");
		Assert.False(lockBg.activeSelf);
		Assert.Equal("FREE car", info.name.text);
		Select("tls_jetfire");
		Assert.Equal("TLS_JETFIRE car", info.name.text);
		Assert.Equal(60, info.handling.progress);
		// A locked car shows the lock background and turns camera focus off.
		Assert.True(lockBg.activeSelf);
		Assert.False(cam.focuserObject.focusEnabled);

		unlock.OnBuy();
		WaitForRefusal();
		// A refused purchase leaves both the stored lock and the lock background in place.
		Assert.False(Unlocked("tls_jetfire"));
		Assert.True(lockBg.activeSelf);

		GoogleIAB.MarkPaidForTest("tls_jetfire");
		unlock.OnBuy();
		Assert.True(Host.RunUntil(() => Unlocked("tls_jetfire") && !lockBg.activeSelf));
	}

	// A buy button (named as its car's lock is stored), tapped once the start-up's unlock pass is a second old, goes when its car is
	// bought; one for a car already owned never shows.
	[Fact]
	public void TheBuyButtonGoesOnceItsCarIsBought()
	{
		Garage();
		var rewards = Child(root, "rewards").AddComponent<RewardsChecker>();
		rewards.carsGrid = grid;
		rewards.checkRewardsButton = Child(root, "check");
		// The button's Car value is the car's name, the same string that starts its lock key.
		var buy = Child(root, "buy").AddComponent<BuyCarButton>();
		buy.Car = "TLS_JETFIRE car";
		Select("tls_jetfire");
		Host.Run(1f);
		GoogleIAB.MarkPaidForTest("tls_jetfire");
		UICamera.Click(buy.gameObject);
		Assert.True(Host.RunUntil(() => Unlocked("tls_jetfire") && !buy.gameObject.activeSelf));
		var owned = Child(root, "buy again").AddComponent<BuyCarButton>();
		owned.Car = buy.Car;
		Host.Frame();
		// A new button for a car already owned hides itself after one frame.
		Assert.False(owned.gameObject.activeSelf);
	}

	// On a phone a chosen car is saved under its LOW model's name; the multiplayer menus find it by that name.
	[Fact]
	public void OnAPhoneTheChosenCarIsFoundByTheNameItIsSavedUnder()
	{
		Garage();
		CarInformations.all.Find(c => c.carID == "free").carModelLOWAsset = "free_low";
		Application.platform = RuntimePlatform.Android;
		try
		{
			Select("free");
			Assert.Equal("free_low", PlayerPrefsWrapper.GetString("car_body_model"));
			Assert.Equal("free", CarInformations.GetSelectedCarID());
		}
		finally { Application.platform = RuntimePlatform.LinuxPlayer; }
	}

	[Fact]
	public void OnlyPaidNosAndSubscriptionCountOnceTheServerVerifiedThem()
	{
		Garage();
		unlock.OnNosBuy(InAppProducts.NosInApp25);
		WaitForRefusal();
		// The refused NOS pack adds nothing; once marked paid the same pack adds 25.
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("NOS"));

		GoogleIAB.MarkPaidForTest(InAppProducts.NosInApp25);
		unlock.OnNosBuy(InAppProducts.NosInApp25);
		Assert.True(Host.RunUntil(() => PlayerPrefsWrapper.GetInt("NOS") == 25));

		Assert.False(ToggleUnlockButton.Subscribed);
		unlock.OnSubscription(InAppProducts.Subscription3Months);
		WaitForRefusal();
		Assert.False(ToggleUnlockButton.Subscribed);
		GoogleIAB.MarkPaidForTest(InAppProducts.Subscription3Months);
		unlock.OnSubscription(InAppProducts.Subscription3Months);
		Assert.True(Host.RunUntil(() => ToggleUnlockButton.Subscribed));
		// A verified subscription also stores RemoveAds as "true".
		Assert.Equal("true", PlayerPrefsWrapper.GetString("RemoveAds"));
	}

	[Fact]
	public void AReceiptAnotherPlayerUsedIsRefused()
	{
		// No garage is built here: the receipt manager is driven directly through save, verify and
		// consume.
		var receipts = InAppRecieptManager.Instance;
		string json = "{\"orderId\":\"o-1\",\"productId\":\"tls_nos_75\",\"purchaseState\":0}";
		receipts.SavePurchasedReciepts(new InAppReciepts { Reciepts = new() { new InAppReciept { ProductID = "tls_nos_75", Reciept = json } } });
		bool done = false;
		InAppRecieptManager.setVerficationCompletedDelegate(() => done = true);
		receipts.StartCoroutine(receipts.VerifyRecieptsToServer());
		Assert.True(Host.RunUntil(() => done));
		// The first player's receipt is verified with status 1.
		Assert.Equal(1, receipts.GetPurchasedItemByKey("tls_nos_75").Status);

		// The same receipt JSON is saved again as player p2, with prefs cleared. It comes back
		// with status 2, and claiming consumables then gives no NOS.
		ConfigFile.UserId = "p2";
		PlayerPrefs.DeleteAll();
		receipts.SavePurchasedReciepts(new InAppReciepts { Reciepts = new() { new InAppReciept { ProductID = "tls_nos_75", Reciept = json } } });
		done = false;
		receipts.StartCoroutine(receipts.VerifyRecieptsToServer());
		Assert.True(Host.RunUntil(() => done));
		Assert.Equal(2, receipts.GetPurchasedItemByKey("tls_nos_75").Status);
		receipts.StartCoroutine(receipts.GetConsumable());
		Host.Run(1f);
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("NOS"));
	}

	[Fact]
	public void PaintPlatesAndFlagsAreSavedAndShownOnTheCar()
	{
		Garage();
		Select("free");
		CarInformations car = unlock.currentCar;
		car.bodyMesh = Child(car.carInstance, "body");
		car.bodyMesh.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
		var shopGo = Child(root, "paint");
		shopGo.SetActive(false);
		var shop = shopGo.AddComponent<PaintShop>();
		var body = Child(shopGo, "primary");
		var rims = Child(shopGo, "secondary");
		shop.primaryPaint = body;
		shop.secondaryPaint = rims;
		var red = Child(body, "red").AddComponent<PaintButton>();
		// Buttons hold indexes into the shared palette, so each colour's index is looked up there.
		red.colorIndex = PaintPalette.instance.colors.IndexOf(Color.red);
		var blue = Child(rims, "blue").AddComponent<PaintButton>();
		blue.colorIndex = PaintPalette.instance.colors.IndexOf(Color.blue);
		blue.secondary = true;
		shopGo.SetActive(true);
		UICamera.Click(shopGo);
		UICamera.Click(red.gameObject);
		UICamera.Click(blue.gameObject);
		// Red is applied to the body material; the secondary blue is stored under "<car
		// name>_color_secondary" as a value the palette reads back.
		Assert.Equal(Color.red, car.bodyMesh.renderer.materials[0].GetColor("_Color"));
		Assert.Equal(Color.blue, PaintPalette.instance.GetColor(PlayerPrefsWrapper.GetString(car.GetCarName() + "_color_secondary")));
		Assert.True(red.selected && blue.selected);

		var plates = Child(root, "plates").AddComponent<NumbersPlatesPrefabs>();
		var plate = new GameObject("plate");
		Child(plate, "label(code)").AddComponent<UILabel>();
		Child(plate, "label(number)").AddComponent<UILabel>();
		plates.NumbersPlates = new[] { new NumbersPlatesPrefabs.NPPrefab { cityName = "Dubai", WideNP = plate, countryCode = "ae" } };
		Child(car.carInstance, "NumplateFW");
		// A focus area under the car model. Clicking it while focus is enabled opens the plate
		// editor assigned to the camera.
		var area = Child(Child(car.carInstance, "plateArea"), "focus").AddComponent<FocusAreaClass>();
		var editor = Child(root, "plateEditor");
		editor.SetActive(false);
		var setter = editor.AddComponent<NumberPlateSetter>();
		setter.codeInput = Child(editor, "code").AddComponent<UIInput>();
		setter.numberInput = Child(editor, "number").AddComponent<UIInput>();
		cam.numberPlateGUI = editor;
		var flag = Child(root, "flag").AddComponent<GarageFlag>();
		cam.focuserObject.EnableFocus();
		UICamera.Click(area.gameObject);
		Assert.True(editor.activeSelf);
		setter.codeInput.text = "a";
		setter.numberInput.text = "12345";
		editor.SendMessage("OnOK");
		Assert.False(editor.activeSelf);
		// OnOK closes the editor, keeps the number and writes it on the car's plate label. The
		// flag shows the country code of the one plate prefab.
		Assert.Equal("12345", NumberPlateSetter.player_number_plate);
		Assert.Equal("12345", utiles.findChildByName<UILabel>(car.carInstance, "label(number)").text);
		Assert.Equal("ae", flag.shownFlag);
	}

	// The paint shop's editor as the garage scene holds it: panels, toggles and buttons by field, their animations, cameras.
	ProjectorNGUI DecalEditor()
	{
		var go = Child(root, "projector");
		go.SetActive(false);
		var p = go.AddComponent<ProjectorNGUI>();
		// Every public GameObject or Component field still null gets a child named after it; there
		// is no recursion, unlike DrivingTests' Fill.
		foreach (var f in typeof(ProjectorNGUI).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
			if (f.GetValue(p) == null && (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType)))
			{
				GameObject c = Child(go, f.Name);
				f.SetValue(p, f.FieldType == typeof(GameObject) ? c : f.FieldType == typeof(Transform) ? c.transform : c.AddComponent(f.FieldType));
			}
		// The template's own image fields are not reached by the loop above, so they are set here.
		p.CreatedDecalButtonTemplate.background = Child(p.CreatedDecalButtonTemplate.gameObject, "bg").AddComponent<UITextureDynamic>();
		p.CreatedDecalButtonTemplate.image = Child(p.CreatedDecalButtonTemplate.gameObject, "image").AddComponent<UITextureDynamic>();
		p.GizmoCamera.orthographic = true;
		p.createdDecalCam.AddComponent<UITable>();
		var gui = new GameObject("GuiCamera");
		gui.AddComponent<Camera>();
		new GameObject("GuiManager").AddComponent<GuiManager>().message = Child(Child(Child(gui, "anchor"), "panel"), "message").AddComponent<UILabelDynamic>();
		new GameObject("Garage_Scene").AddComponent<Animator>();
		new GameObject("MainCamera").AddComponent<Camera>().transform.position = new Vector3(0, 1, -5);
		new GameObject("camPoses");
		// Each panel gets a 0.1 s clip under the name the editor plays.
		foreach (var (a, clip) in new[] { (Child(go, "DecalsPanel"), "ProjectorDecal"), (p.BodyPaintPanel, "ProjectorBodyPaint"),
			(Child(go, "Pane(Buttons)"), "ProjectorButtons"), (p.RimPanel, "ProjectorRim"), (gui, "MainMenuExit") })
			a.AddComponent<Animation>().AddClip(new AnimationClip(clip, 0.1f), clip);
		go.SetActive(true);
		Host.Frame();
		return p;
	}

	[Fact]
	public void DecalsArePlacedColouredAndMovedAndTheSavedOnesComeBackWithTheCar()
	{
		// The model with its projector is provided before Garage, so Garage's load finds it and
		// keeps it. Two body-type entries are supplied.
		var model = new GameObject("free_model");
		var tp = model.AddComponent<TextureProjector>();
		tp.Decals = new System.Collections.Generic.List<TextureDecal>();
		tp.BodyTypeParameteres = new System.Collections.Generic.List<TextureProjector.BodyTypeParameter> { new(), new() };
		Resources.Provide("InGarage/free_model", model);
		Resources.Provide("Messages/SaveDecal", new GameObject("SaveDecal"));
		Resources.Provide("Messages/DeleteDecal", new GameObject("DeleteDecal"));
		Garage();
		Select("free");
		ProjectorNGUI editor = DecalEditor();
		editor.CustomizeClicked();
		Host.Run(0.5f);
		editor.ToggleDecalPaint();
		Host.Run(0.5f);
		TextureProjector projector = TextureProjector.Instance;

		var image = Child(root, "decal star").AddComponent<DecalImageNGUI>();
		Child(image.gameObject, "icon").AddComponent<UITextureDynamic>().File = "star";
		UICamera.Click(image.gameObject);
		// Clicking an image places exactly one decal with that file, and the counter shows 1 of
		// 50.
		TextureDecal decal = Assert.Single(projector.Decals);
		Assert.Equal("star", decal.imageFile);
		Assert.Equal("1/50", editor.createdDecalsCountLabel.text);

		var green = Child(root, "green").AddComponent<DecalColorButton>();
		green.icon = Child(green.gameObject, "icon").AddComponent<UITextureDynamic>();
		green.icon.TextureColor = Color.green;
		green.Selector = Child(root, "selector").AddComponent<MoveSelectionGUI>();
		green.Selector.selectionUI = Child(root, "marker");
		UICamera.Click(green.gameObject);
		Assert.Equal(Color.green, decal.color);

		Host.Frame();
		Vector3 placed = decal.position;
		var gizmo = editor.Gizmo.gameObject.AddComponent<DecalGizmo>();
		Assert.True(UICamera.Drag(gizmo.gameObject, new Vector2(400, 200)));
		Host.Frame();
		Assert.NotEqual(placed, decal.position);
		// The moved decal is saved before it is released, and that saved state is what comes back
		// below.
		editor.Save();

		// Released where no cast finds the car's body (none can without physics), the decal is deleted.
		UICamera.Press(gizmo.gameObject, false);
		Assert.Empty(projector.Decals);

		// Leaving the car and selecting it again loads a new projector, which holds the saved
		// decal with its colour and moved position.
		Select("gt2");
		Select("free");
		TextureDecal loaded = Assert.Single(TextureProjector.Instance.Decals);
		Assert.NotSame(projector, TextureProjector.Instance);
		Assert.Equal(("star", Color.green), (loaded.imageFile, loaded.color));
		Assert.Equal(decal.position, loaded.position);
	}

	// Two fingers dragged side by side over the paint shop keep their gap, so the view does not zoom.
	[Fact]
	public void ATwoFingerDragThatKeepsItsGapDoesNotZoom()
	{
		var tp = new GameObject("free_model").AddComponent<TextureProjector>();
		(tp.Decals, tp.BodyTypeParameteres) = (new(), new() { new(), new() });
		Resources.Provide("InGarage/free_model", tp.gameObject);
		Garage();
		Select("free");
		ProjectorNGUI editor = DecalEditor();
		editor.CustomizeClicked();
		Host.Run(3f);
		new GameObject("fingers").AddComponent<FingerGestures>();
		Camera view = GameObject.Find("MainCamera").camera;
		float fov = view.fieldOfView;
		// Two fingers 100 apart both move +10 along x. Their gap stays at 100, so the field of
		// view must not change.
		for (int i = 0; i < 2; i++)
			FingerGestures.Touches.Add(new FingerGestures.Finger { Phase = FingerGestures.FingerPhase.Moved, PreviousPosition = new Vector2(100 * i, 100),
				Position = new Vector2(100 * i + 10, 100), DeltaPosition = new Vector2(10, 0) });
		try { Host.Run(0.5f); }
		finally { FingerGestures.Touches.Clear(); }
		Assert.Equal(fov, view.fieldOfView);
	}

	// A tap on the watch button plays the first network in the server's order that has an ad: not Unity Ads (off in this build),
	// AdColony, which reports finished or skipped as told (Chartboost, next, would close at once: a skip). Only a finished ad rewards.
	[Fact]
	public void AdsFollowTheServersOrderAndOnlyAFinishedVideoUnlocksTheCar()
	{
		server.AdPriority[GameConfig.bundleIdentifier] = new System.Collections.Generic.List<string> { "UnityAds", "AdColony", "Chartboost" };
		// The server tells the game that gt2 is unlocked by one ad.
		server.ProductAdCounts["gt2"] = 1;
		Garage();
		var ads = new GameObject("AdManager").AddComponent<AdManager>();
		// The ad order and gt2's product settings must both have arrived before the watch button
		// is tapped.
		Assert.True(Host.RunUntil(() => ads.adList != null && NetworkChecker.Instance.GetProductConfigById("gt2") != null));
		Select("gt2");
		var watch = unlock.watchCarAds.AddComponent<VideoCarsButton>();

		AdsForTest.SetForTest(false);
		UICamera.Click(watch.gameObject);
		Host.Run(1f);
		// A skipped ad leaves gt2 locked; a finished ad unlocks it and hides the watch button.
		Assert.False(Unlocked("gt2"));

		AdsForTest.SetForTest(true);
		UICamera.Click(watch.gameObject);
		Assert.True(Host.RunUntil(() => Unlocked("gt2") && !watch.gameObject.activeSelf));
	}

	// Before the server's ad order has come back no ad is ready: the player is told so, for a car's ad and for the nos ad alike.
	[Fact]
	public void AnAdAskedForBeforeTheServersAdOrderArrivesShowsTheNoAdMessage()
	{
		new GameObject("AdManager").AddComponent<AdManager>();
		AdManager.ShowAdPlaylist("gt2");
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Message>());
		AdManager.ShowNosRewardAd();
		Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Message>());
	}

	[Fact]
	public void ALoginStreakWinsSmokeWeeklyAndTheMonthlyCarToClaim()
	{
		server.DailyRewardCars.Add("gt2");
		DateTime day = new DateTime(2026, 3, 1);
		// The server's clock is replaced with a fixed day, then moved one day forward for each of
		// 28 runs of the reward check.
		server.Clock = () => day;
		Garage();
		var checker = Child(root, "rewards").AddComponent<RewardsChecker>();
		checker.carsGrid = grid;
		checker.unlockToggleButton = unlock;
		checker.checkRewardsButton = Child(root, "check");
		var claim = new GameObject("claim_reward");
		claim.AddComponent<RewardClaimGui>().CompetitionImage = Child(claim, "image").AddComponent<UITexture>();
		Resources.Provide("claim_reward", claim);
		var meter = Child(root, "meter").AddComponent<RewardMeter>();
		meter.daysLabel = Child(root, "days").AddComponent<UILabel>();
		for (int i = 0; i < 28; i++)
		{
			DateTime today = day.AddDays(i);
			server.Clock = () => today;
			// Coroutines left over from the previous day are stopped, so each day's check runs by
			// itself. Then signals when that check has finished.
			checker.StopAllCoroutines();
			bool done = false;
			checker.StartCoroutine(Then(checker, checker.getMyRewards(false), () => done = true));
			Assert.True(Host.RunUntil(() => done));
		}
		// After 28 days in a row the meter shows a full week and the claim GUI is open.
		Assert.Equal("7/7", meter.daysLabel.text);
		Assert.Equal(28, PlayerPrefsWrapper.GetInt("ConsecutiveDays"));
		RewardClaimGui shown = UnityEngine.Object.FindObjectOfType<RewardClaimGui>();
		Assert.NotNull(shown);

		unlock.GetCarsFromServer();
		// Fetching cars from the server unlocks gt2 and brings smoke to 40.
		Assert.True(Host.RunUntil(() => Unlocked("gt2") && PlayerPrefsWrapper.GetInt("SMOKE") == 40));
		// OnClaim is sent once for each reward in the claim GUI.
		for (int n = shown.Rewards.Count; n > 0; n--) shown.SendMessage("OnClaim");
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("gt2_Claim"));

		var monthly = Child(root, "monthly").AddComponent<GetMonthlyReturnCars>();
		var slot = Child(monthly.gameObject, "slot").AddComponent<CarButton1>();
		slot.nameLabel = Child(slot.gameObject, "label").AddComponent<UILabel>();
		monthly.cars.Add(slot);
		monthly.cars.Add(Child(monthly.gameObject, "slot2").AddComponent<CarButton1>());
		// The first slot of the monthly list is filled with gt2 and shows its name.
		Assert.True(Host.RunUntil(() => slot.CarId == "gt2"));
		Assert.Equal("GT2 car", slot.nameLabel.text);
	}

	/// <summary>
	/// Runs work as a nested coroutine on owner and calls done only after it ends, so a test can
	/// wait for a coroutine to finish.
	/// </summary>
	static System.Collections.IEnumerator Then(MonoBehaviour owner, System.Collections.IEnumerator work, Action done)
	{
		yield return owner.StartCoroutine(work);
		done();
	}

	[Fact]
	public void AnUploadedAvatarBecomesThePlayersAvatarAndIsDownloadedAgain()
	{
		var avatars = new GameObject("avatars").AddComponent<AvatarManager>();
		var tex = new Texture2D(4, 4);
		// Zero is not a callback value here, so the wait below ends only when the upload reports
		// back.
		AvatarManager.CallBacks result = 0;
		AvatarManager.UploadImage(tex, r => result = r);
		Assert.True(Host.RunUntil(() => result != 0));
		Assert.Equal(AvatarManager.CallBacks.UploadSuccess, result);
		Assert.Same(tex, AvatarManager.myAvatarLarge);
		Assert.NotEmpty(server.AccountOf("p1").Avatar);

		// A second AvatarManager, as on the next launch, downloads the stored avatar, using the
		// existing DownloadManager or a new one. The 4-pixel width shows the same image came back.
		if (DownloadManager.instance == null) new GameObject("downloads").AddComponent<DownloadManager>();
		new GameObject("next launch").AddComponent<AvatarManager>();
		Assert.True(Host.RunUntil(() => AvatarManager.myAvatarLarge != null));
		Assert.Equal(4, AvatarManager.myAvatarLarge.width);
	}
}
