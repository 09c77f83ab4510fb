/*
 * Drives the menu, language, settings and HUD scripts through the engine host: each test builds
 * its scene from new game objects, registers prefabs with Resources.Provide, clicks buttons or
 * presses keys, advances frames, and checks screens, prefs and components. The constructor and
 * Dispose reset the host, the provided assets and the sign-in, and Dispose stops a server if a
 * test started one, so no test sees another's state. Static helpers build the pieces several tests
 * need: a GuiManager with its notice label, command and back buttons, language buttons, options
 * controls, push options and a tutorial.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Scene;

/// <summary>
/// xUnit runs no two tests of the same collection in parallel, which these need since the engine's
/// statics are shared.
/// </summary>
[Collection("engine")]
public class MenusTests : IDisposable
{
	/// <summary>
	/// Receiver for calls sent by name: `got` records save and discard calls in order, `picked`
	/// holds the last node a grid selected.
	/// </summary>
	public class Sender : MonoBehaviour
	{
		public string got = "";
		public GameObject picked;
		void OnSelectItem(GameObject node) { picked = node; }
		void OnMessageSave() { got += "save;"; }
		void OnMessageDiscard() { got += "discard;"; }
	}

	public MenusTests()
	{
		Host.Reset();
		Resources.ClearProvided();
		// Files the game saves under persistentDataPath go to a fixed folder in the temp
		// directory.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests");
		PlayerPrefs.DeleteAll();
		// Cleared so a test starts with no screens left from another.
		GuiManager.gui_stack.Clear();
	}

	/// <summary>
	/// Set only by tests that start a server; Dispose stops it when set.
	/// </summary>
	GameServer.Server server;

	public void Dispose()
	{
		Host.Reset();
		server?.Stop();
		Social.SignOutForTest();
		ConfigFile.UserId = "";
		Resources.ClearProvided();
		// Tests that point the game at their own server set this; clearing it keeps later tests
		// from reaching a stopped one.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	/// <summary>
	/// Creates a game object with the given components and registers it under `path`, named after
	/// the last segment, e.g. 'Messages/Connecting' gives 'Connecting'; Provide marks it as an
	/// asset, so it is out of the scene until loaded.
	/// </summary>
	static GameObject Prefab(string path, params Type[] parts)
	{
		var go = new GameObject(Path.GetFileName(path), parts);
		Resources.Provide(path, go);
		return go;
	}

	/// <summary>
	/// Finds a named descendant under a root that is itself found by name in the scene.
	/// </summary>
	static GameObject Find(string root, string child)
	{
		return utiles.findChildByName(GameObject.Find(root), child);
	}

	// GuiManager keeps its notice label three levels under the UI camera; the scene sets it before Awake.
	static GuiManager GuiManagerInScene()
	{
		GameObject cam = new GameObject("UI Camera", typeof(Camera));
		GameObject label = Child(Child(Child(cam, "anchor"), "panel"), "message", typeof(UILabelDynamic));
		GameObject go = new GameObject("GuiManager");
		go.SetActive(false);
		GuiManager gm = go.AddComponent<GuiManager>();
		gm.message = label.GetComponent<UILabelDynamic>();
		go.SetActive(true);
		return gm;
	}

	[Fact]
	public void CommandButtonPushesAScreenAndBackUndoesIt()
	{
		GuiManager gm = GuiManagerInScene();
		Manager manager = new GameObject("Manager").AddComponent<Manager>();
		// functionName 'Do' routes the button's click to the Command added next.
		GameObject play = Child(Prefab("main_menu"), "play", typeof(UIButtonMessage));
		play.GetComponent<UIButtonMessage>().functionName = "Do";
		Command push = play.AddComponent<Command>();
		push.gui = "options";
		push.prefKey = "gameType";
		push.prefValue = "single player";
		Sender sender = new GameObject("sender").AddComponent<Sender>();
		(push.target, push.functionName, push.undoFunctionName) = (sender.gameObject, "OnMessageSave", "OnMessageDiscard");
		Child(Prefab("options"), "back", typeof(PopLastCommand));
		// main_menu is the first screen; the click then pushes options, giving two stack entries
		// and one command.
		GuiManager.SetGui("main_menu");

		UICamera.Click(Find("main_menu", "play"));
		Assert.True(GameObject.Find("options") != null && GameObject.Find("main_menu") == null);
		Assert.Equal((2, 1, "single player"), (GuiManager.ElementsCount, manager.GetStackCommandsCount(), PlayerPrefsWrapper.GetString("gameType")));

		UICamera.Click(Find("options", "back"));
		Assert.True(GameObject.Find("main_menu") != null && GameObject.Find("options") == null);
		// Back undoes the command: the pref set by the push is empty again, the command moves to
		// history, and the sender got the do call then the undo call.
		Assert.Equal((1, 0, "", 1, "save;discard;"), (GuiManager.ElementsCount, manager.GetStackCommandsCount(), PlayerPrefsWrapper.GetString("gameType"), manager.history.Count, sender.got));

		Prefab("Messages/Connecting", typeof(Message));
		manager.ShowLoading("ping master server");
		manager.ShowLoading("Testing MasterServer");
		// Hiding one of the two open reasons keeps Progress; hiding the last removes it after a
		// frame.
		manager.HideLoading("ping master server");
		Host.Frame();
		Assert.NotNull(GameObject.Find("Progress"));
		manager.HideLoading("Testing MasterServer");
		Host.Frame();
		Assert.Null(GameObject.Find("Progress"));
		// The notice label starts hidden, so the camera of the label messages beside it stays on.
		Assert.True(!gm.message.enabled && gm.message.transform.root.camera.enabled);
	}

	[Fact]
	public void AnUnknownScreenIsNotFoundAndTheShownScreenStays()
	{
		GuiManagerInScene();
		Prefab("main_menu");
		GuiManager.SetGui("main_menu");
		string logged = "";
		Action<string, string> log = (kind, text) => logged += text + ";";
		// Debug.Logged is watched only around the bad SetGui call, so no other log line is caught.
		Debug.Logged += log;
		GuiManager.SetGui("no_such_screen");
		Debug.Logged -= log;
		Assert.StartsWith("Can not find prefab no_such_screen;", logged);
		// The failed push leaves the stack at its one main_menu entry.
		Assert.Equal(("main_menu", 1), (GuiManager.gui_stack.Peek().name, GuiManager.gui_stack.Count));
		Assert.NotNull(GameObject.Find("main_menu"));
	}

	[Fact]
	public void DialogAnswersReachTheSender()
	{
		Dialog("Messages/Captcha", 2, true, 2);
		Dialog("Messages/SaveConfirmation", 1, false, 2);
		Captcha captcha = new GameObject("captcha").AddComponent<Captcha>();
		bool? passed = null;
		captcha.Show(ok => passed = ok);
		// Captcha shows its challenge in the second caption, five characters long here.
		Message msg = UnityEngine.Object.FindObjectOfType<Message>();
		string shown = msg.Captions[1].GetComponent<UILabel>().text;
		Assert.Equal(5, shown.Length);

		msg.Inputs[0].GetComponent<UIInput>().text = "wrong";
		UICamera.Click(msg.Buttons[0].gameObject);
		// After a wrong answer the callback stays unset; 1.1 s passes before the dialog is looked
		// up again.
		Host.Run(1.1f);
		Assert.Null(passed);
		msg = UnityEngine.Object.FindObjectOfType<Message>();
		msg.Inputs[0].GetComponent<UIInput>().text = shown;
		UICamera.Click(msg.Buttons[0].gameObject);
		Assert.True(passed);

		Sender sender = new GameObject("sender").AddComponent<Sender>();
		GameObject save = GuiManager.ShowSaveConfirmation(sender.gameObject);
		// Button 1 of the save confirmation is the discard choice: the sender records only
		// 'discard;' and the dialog is gone a frame later.
		UICamera.Click(save.GetComponent<Message>().Buttons[1].gameObject);
		Host.Frame();
		Assert.Equal("discard;", sender.got);
		// A destroyed engine object compares equal to null with ==, which is how the closed dialog
		// is detected.
		Assert.True(save == null);
	}

	[Fact]
	public void AnsweringACommandButtonsDialogShowsTheScreenThatOpenedIt()
	{
		Dialog("Messages/ResetProgress", 1, false, 2);
		GameObject reset = Child(Prefab("options_screen"), "reset", typeof(UIButtonMessage));
		reset.GetComponent<UIButtonMessage>().functionName = "Do";
		Command ask = reset.AddComponent<ShowOk_Cancel_MessageCommand>();
		Sender sender = new GameObject("sender").AddComponent<Sender>();
		(ask.gui, ask.target, ask.buttonActions) = ("Messages/ResetProgress", sender.gameObject, new[] { "OnMessageSave", "OnMessageDiscard" });
		// options_screen is opened through a command button first, so it is on the stack when the
		// dialog command runs.
		UICamera.Click(CommandButton("options_screen"));
		UICamera.Click(Find("options_screen", "reset"));
		// Button 0 maps to buttonActions[0], OnMessageSave; afterwards the dialog closes and the
		// screen that opened it shows again.
		UICamera.Click(UnityEngine.Object.FindObjectOfType<Message>().Buttons[0].gameObject);
		Host.Frame();
		Assert.Equal("save;", sender.got);
		Assert.True(GameObject.Find("options_screen") != null && UnityEngine.Object.FindObjectOfType<Message>() == null);
	}

	/// <summary>
	/// Adds a language button under the picker with its 'selected' marker child and registers it in
	/// picker.buttons.
	/// </summary>
	static LanguageButton Language(SelectLanguageGui picker, LanguageCode code)
	{
		LanguageButton b = Child(picker.gameObject, code.ToString(), typeof(LanguageButton)).GetComponent<LanguageButton>();
		b.language = code;
		b.selected = Child(b.gameObject, "selected");
		picker.buttons.Add(b);
		return b;
	}

	[Fact]
	public void ChosenLanguageTranslatesLabelsAndTextures()
	{
		// Rows are separated by '_n_' and cells by '_,_', the key first; after the AR click 'Back'
		// reads 'Rujoo', the third cell.
		Resources.Provide("Translations", new TextAsset("Play_,_Play_,_Yalla_,_Jugar_n_Back_,_Back_,_Rujoo_,_Atras"));
		Translations.Initialize();
		// With an English system language, EN is the starting choice, so the first frame shows the
		// English label and texture.
		Application.systemLanguage = SystemLanguage.English;
		SelectLanguageGui picker = new GameObject("picker").AddComponent<SelectLanguageGui>();
		LanguageButton en = Language(picker, LanguageCode.EN), ar = Language(picker, LanguageCode.AR);
		UILabelDynamic label = new GameObject("label").AddComponent<UILabelDynamic>();
		label.TextKey = "Play";
		TextureLocalizeContainer logo = new GameObject("logo", typeof(UITextureDynamic)).AddComponent<TextureLocalizeContainer>();
		logo.containers = new System.Collections.Generic.List<TextureContainer>
		{
			new TextureContainer { languageCode = LanguageCode.EN, file = "logo_en", scale = Vector3.one, color = Color.white },
			new TextureContainer { languageCode = LanguageCode.AR, file = "logo_ar", scale = Vector3.one, color = Color.white },
		};
		Host.Frame();
		Assert.Equal(("Play", "logo_en"), (label.text, logo.GetComponent<UITextureDynamic>().File));

		// A click applies the language at once to labels and textures, saves it under 'Language'
		// and moves the selected marker.
		UICamera.Click(ar.gameObject);
		Host.Frame();
		Assert.Equal(("Yalla", "logo_ar", "Rujoo"), (label.text, logo.GetComponent<UITextureDynamic>().File, Translations.Get("Back")));
		Assert.Equal((int)LanguageCode.AR, PlayerPrefs.GetInt("Language"));
		Assert.True(ar.selected.activeSelf && !en.selected.activeSelf);
		Assert.False(LanguageManager.isEnglish);

		// Continue loads SplashScene and records, under a key holding the bundle version, that a
		// language was picked.
		picker.SendMessage("OnContinueClicked");
		Host.Frame();
		Assert.Equal(("SplashScene", 1), (Application.loadedLevelName, PlayerPrefs.GetInt("LanguageSelected" + GameConfig.bundleVersion)));
	}

	[Fact]
	public void RussianLabelsShowTheRussianColumn()
	{
		Resources.Provide("Translations", new TextAsset("Play_,_Play_,_Yalla_,_Igrat"));
		Translations.Initialize();
		SelectLanguageGui picker = new GameObject("picker").AddComponent<SelectLanguageGui>();
		LanguageButton ru = Language(picker, LanguageCode.RU);
		UILabelDynamic label = new GameObject("label").AddComponent<UILabelDynamic>();
		label.TextKey = "Play";
		// For RU the label takes the fourth cell of the row.
		UICamera.Click(ru.gameObject);
		Host.Frame();
		Assert.Equal("Igrat", label.text);
	}

	[Fact]
	public void TheSavedLanguageTranslatesKeysAndSentencesInOrder()
	{
		Resources.Provide("Translations", new TextAsset("Play_,_Play_,_Yalla_,_Igrat_n_Back_,_Back_,_Rujoo_,_Nazad"));
		Translations.Initialize();
		// A launch that has not read the language yet, with Russian saved.
		Translations.CurrentLanguage = LanguageCode.N;
		PlayerPrefs.SetInt("Language", (int)LanguageCode.RU);
		Assert.Equal("Igrat", Translations.Get("Play"));
		// Translate maps text from another column back to EN: 'Nazad' gives 'Back'.
		Assert.Equal("Back", Translations.Translate("Nazad", LanguageCode.EN));
		// The text after a no-translate block keeps its place before the next block.
		Assert.Equal("Play 7 Back Play", Translations.Get("_t Play _s 7 s_ Back t_ Play", LanguageCode.EN));
		// CurrentLanguage is static, so it is set back to EN before the next test.
		Translations.CurrentLanguage = LanguageCode.EN;
	}

	/// <summary>
	/// Adds a slider or checkbox named after its handler and points it at the screen: fn is both
	/// the child name and the function it calls, and checkboxes also use fn as their checkKey.
	/// </summary>
	static T Control<T>(GameObject screen, string fn) where T : Component
	{
		T c = Child(screen, fn, typeof(T)).GetComponent<T>();
		if (c is UISlider s) { s.eventReceiver = screen; s.functionName = fn; }
		if (c is UICheckboxDynamic b) { b.target = screen; b.functionName = fn; b.checkKey = fn; }
		return c;
	}

	[Fact]
	public void SettingsFollowTheDeviceAndTheOptionsScreen()
	{
		server = new GameServer.Server().Start();
		// The server answers this device model with quality 120, which QualityManager stores under
		// DeviceQuality.
		server.DeviceQuality[SystemInfo.deviceModel] = 120;
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		new GameObject("QualityManager").AddComponent<QualityManager>();
		Assert.True(Host.RunUntil(() => EncryptedPlayerPrefs.GetInt("DeviceQuality") == 120));
		Assert.True(MobileSettings.isMotionBlur);
		SetQuality2 quality = new GameObject("quality").AddComponent<SetQuality2>();
		quality.Ranges = new System.Collections.Generic.List<QualityRange>();
		// Ranges at 0, 50 and 100; with quality 120 the 100 range's object is active after a frame
		// and the 50 one's is not.
		foreach (int q in new[] { 0, 50, 100 }) quality.Ranges.Add(new QualityRange { Quality = q, Objects = new[] { new GameObject("q" + q) } });
		Host.Frame();
		Assert.Equal((false, true), (quality.Ranges[1].Objects[0].activeSelf, quality.Ranges[2].Objects[0].activeSelf));

		GameObject music = new GameObject("music", typeof(AudioSource));
		music.AddComponent<ControlAudioVolume>().audioType = ControlAudioVolume.AudioType.Music;
		GameObject cam = new GameObject("camera") { tag = "MainCamera" };
		CamSmoothFollow follow = cam.AddComponent<CamSmoothFollow>();
		GameObject screen = new GameObject("options");
		// Inactive while its controls are wired, so the options script sees all of them when it
		// first runs.
		screen.SetActive(false);
		var options = screen.AddComponent<telvabex_controllerDetector>();
		options.autoAccelerate = Control<UICheckboxDynamic>(screen, "OnAutoAccelerate");
		options.autoVibration = Control<UICheckboxDynamic>(screen, "OnVibration");
		options.flipControl = Control<UICheckboxDynamic>(screen, "OnFlipControl");
		options.stableControl = Control<UICheckboxDynamic>(screen, "ToggleStability");
		options.steeringSensitivity = Control<UISlider>(screen, "OnSteeringSensitivityChange");
		options.tiltSensitivity = Control<UISlider>(screen, "OnTiltSensitivityChange");
		options.joypadSensitivity = Control<UISlider>(screen, "OnJoypadSensitivityChange");
		options.stableSlider = Control<UISlider>(screen, "OnStabilityChange");
		options.musicVolume = Control<UISlider>(screen, "OnMusicVolumeChange");
		options.sfxVolume = Control<UISlider>(screen, "OnSFXVolumeChange");
		options.voiceVolume = Control<UISlider>(screen, "OnVoiceVolumeChange");
		options.camHeightSlider = Control<UISlider>(screen, "OnCameraHeightChange");
		options.camDistanceSlider = Control<UISlider>(screen, "OnCameraDistanceChange");
		screen.SetActive(true);
		Host.Frame();

		options.musicVolume.sliderValue = 0.2f;
		Assert.Equal(0.2f, music.GetComponent<AudioSource>().volume);
		options.camHeightSlider.sliderValue = 1f;
		UICamera.Click(options.flipControl.gameObject);
		screen.SetActive(false);
		// A volume sent to the static handler while the screen is hidden does not stick: on
		// reopening, slider and setting are still 0.2.
		telvabex_controllerDetector._OnMusicVolumeChange(0.9f);
		screen.SetActive(true);
		Assert.Equal((0.2f, 0.2f), (options.musicVolume.sliderValue, Settings.MusicVolume));
		// The height slider at 1 gives the camera its maximum height; the flip click saves 'true'
		// and checks the box.
		Assert.Equal((follow.maxHeight, "true", true), (follow.height, PlayerPrefsWrapper.GetString("ControlFlip"), options.flipControl.isChecked));

		Tips tips = new GameObject("tips").AddComponent<Tips>();
		tips.enabled = false;
		tips.tips = new System.Collections.Generic.List<UILabel> { new GameObject("a").AddComponent<UILabel>(), new GameObject("b").AddComponent<UILabel>() };
		tips.enabled = true;
		tips.enabled = false;
		// After two enables with the list set, the second tip shows and the first is hidden.
		tips.enabled = true;
		Assert.Equal((false, true), (tips.tips[0].enabled, tips.tips[1].enabled));
	}

	[Fact]
	public void SavedVolumesAreUsedAfterARestart()
	{
		PlayerPrefsWrapper.SetFloat("MusicVolume", 0.25f);
		PlayerPrefsWrapper.SetFloat("SFXVolume", 0.7f);
		// The game starts again: its code loads anew, with fresh statics, over the same engine and prefs.
		Type volume = new System.Runtime.Loader.AssemblyLoadContext("restart").LoadFromAssemblyPath(typeof(Settings).Assembly.Location).GetType("ControlAudioVolume");
		// Components of the reloaded type are added by Type, since the ControlAudioVolume known to
		// this test belongs to the first load.
		GameObject music = new GameObject("music", typeof(AudioSource)), sfx = new GameObject("sfx", typeof(AudioSource), volume);
		// The music object stays inactive while audioType is set by reflection, using the enum of
		// the reloaded assembly, so the value is in place when it starts.
		music.SetActive(false);
		volume.GetField("audioType").SetValue(music.AddComponent(volume), Enum.Parse(volume.GetField("audioType").FieldType, "Music"));
		music.SetActive(true);
		// Both take the saved volumes: 0.25 for music, and 0.7 for the sfx object, whose audioType
		// was left at its default.
		Assert.Equal((0.25f, 0.7f), (music.GetComponent<AudioSource>().volume, sfx.GetComponent<AudioSource>().volume));
	}

	/// <summary>
	/// After the level load and one frame, a new GuiManager is built, and a new back button with
	/// PopLastCommand is returned in that scene.
	/// </summary>
	static GameObject Load(string scene)
	{
		Application.LoadLevel(scene);
		Host.Frame();
		GuiManagerInScene();
		return new GameObject("back", typeof(PopLastCommand));
	}

	/// <summary>
	/// A button that pushes `gui` through a Command when clicked, like the play button of the first
	/// test.
	/// </summary>
	static GameObject CommandButton(string gui)
	{
		GameObject b = new GameObject(gui + " button", typeof(UIButtonMessage));
		b.GetComponent<UIButtonMessage>().functionName = "Do";
		b.AddComponent<Command>().gui = gui;
		return b;
	}

	[Fact]
	public void BackWithNothingToUndoLeavesTheTrackThenAsksToQuit()
	{
		new GameObject("Manager").AddComponent<Manager>();
		Dialog("Messages/ApplicationQuitConfirmation", 0, false, 2);
		Prefab("single_player_gui");
		Prefab("select_mode_gui");
		// Back on a track with nothing to undo loads NetworkChecker.sceneToLoad.
		UICamera.Click(Load("Track1"));
		Host.Frame();
		Assert.Equal(NetworkChecker.sceneToLoad, Application.loadedLevelName);

		GameObject back = Load(NetworkChecker.sceneToLoad);
		GuiManager.SetGui("single_player_gui");
		GuiManager.PushGui("select_mode_gui", "single_player_gui");
		// Escape held for one frame closes both screens.
		Input.SetKey(KeyCode.Escape, true);
		Host.Frame();
		Input.SetKey(KeyCode.Escape, false);
		Assert.Equal(0, GuiManager.ElementsCount);
		// With the stack empty, back opens the quit confirmation, and its first button quits.
		UICamera.Click(back);
		UICamera.Click(UnityEngine.Object.FindObjectOfType<Message>().Buttons[0].gameObject);
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void EscapeOnTheModeScreenAlsoClosesTheScreenBeneathIt()
	{
		Prefab("single_player_gui");
		Prefab("select_track_gui");
		Prefab("select_mode_gui");
		GuiManager.SetGui("single_player_gui");
		GuiManager.PushGui("select_track_gui", "single_player_gui");
		GuiManager.PushGui("select_mode_gui", "single_player_gui");
		// Both pushed screens name single_player_gui as their parent; one escape empties all three
		// entries.
		GuiManager.OnEscape();
		Assert.Equal(0, GuiManager.ElementsCount);
		Assert.Null(GameObject.Find("select_track_gui"));
	}

	[Fact]
	public void CommandsOfALeftSceneCanBeDroppedAndCloseNothingOfTheNewScene()
	{
		Manager manager = new GameObject("Manager").AddComponent<Manager>();
		Prefab("a");
		Prefab("b");
		Load("MainMenuBurjAlArab");
		UICamera.Click(CommandButton("a"));
		GameObject back = Load("Track1");
		UICamera.Click(CommandButton("b"));
		UICamera.Click(CommandButton("a"));
		// Three commands were pushed, one before Track1 loaded and two after; dropping those made
		// in Track1 leaves 1.
		manager.RemoveAllCommandsAfterScene("Track1");
		Assert.Equal(1, manager.GetStackCommandsCount());
		GuiManager.SetGui("b");
		// Back then pops that remaining command but leaves b, the new scene's screen, open.
		UICamera.Click(back);
		Assert.Equal((0, 1), (manager.GetStackCommandsCount(), GuiManager.ElementsCount));
		Assert.NotNull(GameObject.Find("b"));
	}

	[Fact]
	public void LoadingScreenLoadsTheLevelBehindTheShutter()
	{
		// The shutter prefab carries a one-second 'close' clip; the level is not loaded until the
		// shutter reaches position 1.
		GameObject closing = Prefab("prefs/UI Root (2D) (Shutter2)", typeof(Animation));
		closing.GetComponent<Animation>().clip = new AnimationClip("close", 1f);
		closing.AddComponent<ShutterClass>();
		Prefab("prefs/progressBarMeshed", typeof(ProgressLoadingLevel));
		ProgressLoadingLevel.loadLevel("Track2", false);
		ShutterClass shutter = UnityEngine.Object.FindObjectOfType<ShutterClass>();
		Host.Run(0.5f);
		Assert.NotEqual("Track2", Application.loadedLevelName);
		shutter.position = 1f;
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Track2"));
		Host.Frame();
		Assert.True(shutter.animFinished == false && !shutter.back_Anim);
		// Position 0 opens the shutter again, and two frames later it is destroyed.
		shutter.position = 0f;
		Host.Frame();
		Host.Frame();
		Assert.True(shutter == null);
	}

	[Fact]
	public void GridSelectionTellsTheNodesTheReceiversAndThePageTabs()
	{
		GameObject tab = Prefab("tab", typeof(PaggingButtonClick));
		Child(tab, "icon");
		Child(tab, "icon_d");
		GameObject camera = new GameObject("camera");
		camera.SetActive(false);
		UIGridSelected grid = camera.AddComponent<UIGridSelected>();
		Sender listener = new GameObject("listener").AddComponent<Sender>();
		grid.receivers = new[] { listener.gameObject };
		for (int i = 0; i < 3; i++)
		{
			GameObject node = Child(camera, "node" + i, typeof(UISprite), typeof(RotateOnSelect));
			// Nodes are placed at x = 2, 1, 0, so child 2 is leftmost and becomes the first
			// selection.
			node.transform.localPosition = new Vector3(2 - i, 0, 0);
			node.GetComponent<RotateOnSelect>().grid = grid;
		}
		UIGridPaging paging = new GameObject("paging").AddComponent<UIGridPaging>();
		paging.grid = grid;
		paging.tabPrefab = tab;
		// Three nodes at two per page give two tabs.
		paging.itemsPerPage = 2;
		camera.SetActive(true);
		Host.Frame();
		GameObject first = camera.transform.GetChild(2).gameObject, last = camera.transform.GetChild(0).gameObject;
		Assert.Equal((first, first), (grid.Selected, listener.picked));

		UICamera.Click(last);
		Host.Frame();
		Assert.Equal((last, last), (grid.Selected, listener.picked));
		// The unselected node is dimmed to alpha 0.2; the selected one is fully opaque.
		Assert.Equal((0.2f, 1f), (first.GetComponent<UISprite>().color.a, last.GetComponent<UISprite>().color.a));
		Transform tabs = paging.transform;
		// The selection is the rightmost node, on page 2, so the second tab's icon_d shows and the
		// first's is hidden.
		Assert.Equal((2, true, false), (tabs.childCount, utiles.findChildByName(tabs.GetChild(1).gameObject, "icon_d").activeSelf,
			utiles.findChildByName(tabs.GetChild(0).gameObject, "icon_d").activeSelf));
	}

	// A track list: only a track that is unlocked (here from the start) is saved as the chosen arena, and its lock label hides.
	[Fact]
	public void OnlyAnUnlockedTrackIsSavedAsTheChosenArena()
	{
		GameObject camera = new GameObject("tracks");
		camera.SetActive(false);
		UIGridSelected grid = camera.AddComponent<UIGridSelected>();
		grid.receivers = new[] { new GameObject("arena", typeof(telvabex_arenaSetter)) };
		LevelInformation canyon = Child(camera, "canyon").AddComponent<LevelInformation>();
		canyon.name = "Canyon";
		LevelInformation desert = Child(camera, "desert").AddComponent<LevelInformation>();
		desert.name = "Desert";
		desert.unlockAtStart = true;
		// Desert sits right of Canyon at x = 1, so Canyon is selected first, and being locked it
		// saves no scene.
		desert.transform.localPosition = new Vector3(1, 0, 0);
		GameObject label = Child(desert.gameObject, "LockLabel");
		camera.SetActive(true);
		Host.Frame();
		Assert.Equal(canyon.gameObject, grid.Selected);
		Assert.Equal("", PlayerPrefsWrapper.GetString("scene"));

		grid.Selected = desert.gameObject;
		Assert.Equal("Desert", PlayerPrefsWrapper.GetString("scene"));
		Assert.False(label.activeSelf);
	}

	/// <summary>
	/// Builds a push-notification screen: three options with states 0, 1 and 2 left to right in a
	/// grid, the screen as receiver, activated last so PushNotificationSettings starts with all its
	/// parts set.
	/// </summary>
	static GameObject[] PushOptions()
	{
		GameObject screen = new GameObject("push");
		screen.SetActive(false);
		PushNotificationSettings push = screen.AddComponent<PushNotificationSettings>();
		GameObject table = Child(screen, "table", typeof(UITable));
		push.offset = table.GetComponent<UITable>();
		push.gridCamera = table.AddComponent<UIGridSelected>();
		push.gridCamera.receivers = new[] { screen };
		GameObject[] options = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			options[i] = Child(table, "option" + i, typeof(PushState), typeof(RotateOnSelect));
			options[i].GetComponent<PushState>().state = (PushNotificationState)i;
			options[i].GetComponent<RotateOnSelect>().grid = push.gridCamera;
			options[i].transform.localPosition = new Vector3(i, 0, 0);
		}
		screen.SetActive(true);
		return options;
	}

	[Fact]
	public void PushChoiceIsKeptByTheInboxServerAndShownOnTheNextLogin()
	{
		server = new GameServer.Server().Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		Social.SignInForTest("Alice", "alice");
		ConfigFile.UserId = "alice";
		GameObject inbox = new GameObject("InboxManager", typeof(InboxManager));
		// Logged in: the server knows the player.
		Assert.True(Host.RunUntil(() => { lock (server.Lock) return server.Players.ContainsKey("alice"); }));
		GameObject[] options = PushOptions();
		// Before any choice the first option, state 0, is selected.
		Host.Run(0.2f);
		Assert.Equal(options[0], options[0].transform.parent.GetComponent<UIGridSelected>().Selected);
		// Picking option 2 sends its state to the server; destroying InboxManager afterwards ends
		// the first login.
		UICamera.Click(options[2]);
		Host.Run(0.2f);
		UnityEngine.Object.Destroy(inbox);
		Host.Frame();

		new GameObject("InboxManager", typeof(InboxManager));
		// A new InboxManager fetches the saved state, which equals None, the state that option 2
		// carries.
		Assert.True(Host.RunUntil(() => InboxManager.instance.pushState == (int)PushNotificationState.None));
		options = PushOptions();
		Host.Run(0.2f);
		Assert.Equal(options[2], options[2].transform.parent.GetComponent<UIGridSelected>().Selected);
	}

	/// <summary>
	/// Builds a three-page tutorial with pages linked left and right and a hidden continue button,
	/// starts it with no delay and runs 0.1 s.
	/// </summary>
	static ShowTutorial Tutorial()
	{
		GameObject go = new GameObject("tutorial");
		go.SetActive(false);
		ShowTutorial t = go.AddComponent<ShowTutorial>();
		t.delay = 0;
		t.tutorialPanel = Child(go, "panel");
		t.grid = t.tutorialPanel.AddComponent<UIGridSelected>();
		t.Pages = new EventListener[3];
		for (int i = 0; i < 3; i++)
		{
			t.Pages[i] = Child(t.tutorialPanel, "page" + i, typeof(EventListener)).GetComponent<EventListener>();
			t.Pages[i].transform.localPosition = new Vector3(i, 0, 0);
			// Links page i to the page before it: page i's left is page i-1 and page i-1's right
			// is page i.
			if (i > 0) (t.Pages[i].left, t.Pages[i - 1].right) = (t.Pages[i - 1], t.Pages[i]);
		}
		t.continueButton = Child(t.tutorialPanel, "continue", typeof(EventListener)).GetComponent<EventListener>();
		t.continueButton.gameObject.SetActive(false);
		go.SetActive(true);
		Host.Run(0.1f);
		return t;
	}

	/// <summary>
	/// Holds the key for one frame and releases it on the next, so a key-down is seen once.
	/// </summary>
	static void Key(KeyCode key)
	{
		Input.SetKey(key, true);
		Host.Frame();
		Input.SetKey(key, false);
		Host.Frame();
	}

	[Fact]
	public void TutorialStaysUntilEveryPageIsSeenAndThenNotAgainInThisVersion()
	{
		ShowTutorial t = Tutorial();
		Assert.True(ShowTutorial.IsVisible && t.tutorialPanel.activeSelf);
		// D moves one page right; after the first move continue is still hidden, and after the
		// second, on the last page, it shows.
		Key(KeyCode.D);
		Assert.False(t.continueButton.gameObject.activeSelf);
		Key(KeyCode.D);
		Assert.True(t.continueButton.gameObject.activeSelf);
		UICamera.Click(t.continueButton.gameObject);
		Host.Frame();
		Assert.True(t == null && !ShowTutorial.IsVisible);

		// A second tutorial in the same version is destroyed at once and never shows.
		t = Tutorial();
		Assert.True(t == null && !ShowTutorial.IsVisible);
	}

	[Fact]
	public void PauseHidesTheHudAndResumeBringsBackWhatWasShown()
	{
		GameObject session = new GameObject("session");
		session.SetActive(false);
		GameSession.Instance = session.AddComponent<GameSession>();
		new GameObject("MAIN");
		GuiManagerInScene();
		GameObject hud = new GameObject("hud"), speedometer = Child(hud, "Speedometer"), pause = Child(Child(hud, "top"), "pause");
		GameObject[] controls = { Child(hud, "Anchor - Bottom Left - CarControls"), Child(hud, "Anchor - Bottom Right - CarControls") };
		// The speedometer starts hidden, so resuming must keep it hidden instead of showing every
		// restore object.
		speedometer.SetActive(false);
		GameObject go = new GameObject("GUIManager");
		go.SetActive(false);
		GUIManager gm = go.AddComponent<GUIManager>();
		gm.restoreObjects = new[] { controls[0], controls[1], speedometer, pause };
		gm.teamButton = Child(go, "team");
		Child(gm.teamButton, "Label", typeof(UILabel));
		(gm.hangoutChat, gm.spectatorChat, gm.raceTimerButton) = (Child(go, "hangout"), Child(go, "spectator"), Child(go, "timer"));
		go.SetActive(true);
		Host.Frame();

		GUIManager.instance.ShowHidePauseMenu(true);
		Assert.DoesNotContain(gm.restoreObjects, o => o.activeSelf);
		GameObject pauseMenu = new GameObject("Anchor - Pause Menu");
		Prefab("Settings_ingame", typeof(SettingsInGame));
		gm.ShowSettings();
		Host.Frame();
		// Settings hide the pause menu; escape closes the settings and shows the menu again.
		Assert.False(pauseMenu.activeSelf);
		Key(KeyCode.Escape);
		Assert.True(pauseMenu.activeSelf && GameObject.Find("Settings_ingame") == null);

		gm.ShowHidePauseMenu(false);
		Assert.Equal((true, true, false), (controls[0].activeSelf, controls[1].activeSelf, speedometer.activeSelf));
		// A replay hides the controls and the top bar, and its end shows them again.
		gm.OnReplayStarted();
		Assert.False(controls[0].activeSelf || controls[1].activeSelf || pause.transform.parent.gameObject.activeSelf);
		gm.OnReplayEnded();
		Assert.True(controls[0].activeSelf && controls[1].activeSelf && pause.transform.parent.gameObject.activeSelf);
	}
}
