// Sign-in and connection state: signs the player in through Social, fills ConfigFile's user and tells the listeners,
// checks the internet, names the garage and game scenes, and holds the server's product configuration.
using System;
using System.Collections;
using UnityEngine;

public class NetworkChecker : MonoBehaviour
{
	/// <summary>
	/// Raised after every sign-in attempt, whether it succeeded or failed, and again on sign-out,
	/// so listeners re-read ConfigFile's user each time.
	/// </summary>
	public delegate void _SignInCallBack();
	public static event _SignInCallBack SignInCallBack;

	// The garage to go back to from a track.
	public static string sceneToLoad = "MainMenuBurjAlArab";
	// Purchases unlock at once only when the server's config allows it; otherwise they wait for verification.
	public static bool EnableOfflineHack;

	static readonly string[] garages = { "MainMenuBurjAlArab", "MainmenuGarage", "MainmenuAirplane", "MainmenuSoccer" };
	/// <summary>
	/// The empty name counts as a menu, so IsGameScene("") is false.
	/// </summary>
	static readonly string[] menus = { "", "EmptyScene", "SplashScene" };

	static NetworkChecker instance;
	/// <summary>
	/// Creates its own object when none exists; Awake then keeps this one across scene loads.
	/// </summary>
	public static NetworkChecker Instance
	{
		get
		{
			if (instance == null)
				instance = new GameObject("NetworkChecker").AddComponent<NetworkChecker>();
			return instance;
		}
	}

	void Awake()
	{
		// A second copy destroys itself, so only the first survives.
		if (instance != null && instance != this) { Destroy(gameObject); return; }
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator Start()
	{
		// Signs in again when the platform's user differs from the stored one.
		if (Social.localUser.authenticated && ConfigFile.UserId != Social.localUser.id) SignIn();
		WWWForm form = new WWWForm();
		form.AddField("bundle", GameConfig.bundleIdentifier);
		WWW www = new WWW(ConfigFile.SERVER_URL + "get_config.jsp", form);
		yield return www;
		// On a failed request or an error reply, GVariable.reply and EnableOfflineHack keep their
		// earlier values.
		if (!string.IsNullOrEmpty(www.error)) { Debug.LogError(www.error); yield break; }
		ConfigVariableReply reply = LitJson.JsonMapper.ToObject<ConfigVariableReply>(www.text);
		if (!string.IsNullOrEmpty(reply.Error)) { Debug.LogError(reply.Error); yield break; }
		GVariable.reply = reply;
		// Only the exact string "true" switches it on.
		EnableOfflineHack = GVariable.Get("EnableOfflineHack") == "true";
	}

	public static bool CheckInternetConnection()
	{
		return iPhoneSettings.internetReachability != iPhoneNetworkReachability.NotReachable;
	}

	public static bool IsGarage(string scene)
	{
		return Array.IndexOf(garages, scene) >= 0;
	}

	public static bool IsGameScene(string scene)
	{
		// Null is never a game scene. For example, "MainmenuSoccer" and "EmptyScene" give false,
		// and a track's name gives true.
		return scene != null && !IsGarage(scene) && Array.IndexOf(menus, scene) < 0;
	}

	public ProductConfiguration GetProductConfigById(string id)
	{
		if (GVariable.reply == null || GVariable.reply.ProductConfig == null)
			return null;
		// Returns null when no product has this id.
		return GVariable.reply.ProductConfig.Find(p => p.id == id);
	}

	public void AskSignIn()
	{
		GuiManager.ShowYouMustSignIn(gameObject);
	}

	public void SignIn()
	{
		Social.localUser.Authenticate(ok =>
		{
			if (ok)
			{
				ConfigFile.UserId = Social.localUser.id;
				ConfigFile.UserName = Social.localUser.userName;
				// Keeps an existing token; otherwise creates a new one of 32 hex digits (format
				// "N").
				if (string.IsNullOrEmpty(ConfigFile.UserToken))
					ConfigFile.UserToken = Guid.NewGuid().ToString("N");
				PlayerConfig.GetPlayerConfig(ConfigFile.UserId);
			}
			else
				Debug.Log("Sign-in failed");
			// Runs on both outcomes, after ConfigFile is filled on success.
			if (SignInCallBack != null) SignInCallBack();
		});
	}

	public void SignOut()
	{
		ConfigFile.UserId = string.Empty;
		ConfigFile.UserToken = string.Empty;
		ConfigFile.UserName = string.Empty;
		if (SignInCallBack != null) SignInCallBack();
	}
}
