/*
 * Gates play behind a server tester check. When the network sign-in event fires and beta-tester
 * mode is on, an authenticated social user starts a coroutine. It waits for a user ID, posts user,
 * token, bundle, platform and device identity to a verification endpoint, and stores the reply's
 * is_tester flag in the static authorized field. A user who is not logged in, a transport error, a
 * server error or a negative answer each shows a message wired to OnQuit, which exits the
 * application. The MAC helpers try the Android Wi-Fi service first, then scan network interfaces.
 */
using UnityEngine;
using System.Net.NetworkInformation;
using System.Net.Mail;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Security;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public class BetaTesterHandler : MonoBehaviour
{
	/// <summary>
	/// Static so other code can read the result; it stays false until an error-free reply arrives
	/// and then mirrors is_tester.
	/// </summary>
	public static bool authorized = false;
	/// <summary>
	/// Cached Android WifiManager, looked up through the current activity only on first use.
	/// </summary>
	private AndroidJavaObject mWiFiManager;
	
	void Start()
	{
		// Keeps the handler alive across scene loads, so the sign-in subscription and a running
		// check survive.
		DontDestroyOnLoad(gameObject);
	}
	
	void OnEnable()
	{
		// Paired with the removal in OnDisable, so a disabled handler receives no sign-in events.
		NetworkChecker.SignInCallBack += OnSignIn;
	}
	
	void OnDisable()
	{
		NetworkChecker.SignInCallBack -= OnSignIn;
	}
		
	void OnSignIn()
	{
		// With beta testing switched off nothing is checked and authorized stays false.
		if (!ConfigFile.BetaTesters)
			return;
		
		Debug.Log("BetaTesterHandler -> OnSignIn");
		
		if(UnityEngine.Social.localUser.authenticated)
		{
			// This progress display is dismissed by DestroyLastProgress once the request returns.
			GuiManager.ShowConnectingToServer(gameObject);
			StartCoroutine(CheckTester());
		}
		else
		{
			Debug.Log("failed to Authenticate ");
			GuiManager.ShowBetaTestersMessage(gameObject,"Not Logged In", "You must login to play this game","OnQuit","Quit");
		}
	}
	
	IEnumerator CheckTester()
	{
		// Polls every 0.1 s with no timeout, so the request is not sent until an ID is assigned.
		while (!ConfigFile.UserIDAssigned)
			yield return new WaitForSeconds(0.1f);
		
		WWWForm form = new WWWForm();
		form.AddField("userID", ConfigFile.UserId);
		form.AddField("token", ConfigFile.UserToken);
		form.AddField("bundle", GameConfig.bundleIdentifier);
		form.AddField("bundle_version", GameConfig.bundleVersion);
		string platform = string.Empty;
		
		platform = "android";

		form.AddField ("platform", platform);
		form.AddField("deviceID", ConfigFile.deviceUniqueIdentifier);
			
		WWW www = new WWW(ConfigFile.InAppVerificationServer + "check_tester.jsp", form);
		yield return www;
		// Dismissed before branching so the progress display is removed on every outcome.
		GuiManager.DestroyLastProgress();
		if (string.IsNullOrEmpty(www.error))
		{
			// The reply's error field takes precedence over is_tester; authorized is only set when
			// error is empty.
			TesterReply tr = JsonMapper.ToObject<TesterReply>(www.text);
			if (string.IsNullOrEmpty(tr.error))
			{
				authorized = tr.is_tester;
				if (!authorized)
				{
					string title = "Player Not Authorized!";
					string msg = "Please take a screenshot and email it to [fff000]info@studio.example.";
					msg += "[ffffff]\nId : " + ConfigFile.UserId;
					msg += "\nDevice : " + ConfigFile.deviceUniqueIdentifier;
					GuiManager.ShowBetaTestersMessage(gameObject, title, msg, "OnQuit", "Quit");
				}
			}
			else
			{
				GuiManager.ShowBetaTestersMessage(gameObject, ConfigFile.UserId , tr.error , "OnQuit", "Quit");
			}
		}
		else
		{
			GuiManager.ShowBetaTestersMessage(gameObject, ConfigFile.UserId , www.error, "OnQuit", "Quit");
		}
	}
	
	void OnQuit()
	{
		Application.Quit();
	}
	
	/// <summary>
	/// Android lookup first; an empty result falls back to the interface scan, and any exception is
	/// logged and yields an empty string.
	/// </summary>
	private string GetMacAddress() 
	{			
		try{
			string macAdd = ReturnMacAddressAndroid();
			if (string.IsNullOrEmpty(macAdd)) macAdd = ReturnMacAddress();
			return macAdd;
			}catch(System.Exception ex){Debug.LogException(ex);}
			return string.Empty;
	}
	
	private string ReturnMacAddressAndroid()
	{
		string macAddress = string.Empty;
		if (mWiFiManager == null)
		{
		using(var activity=new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
		mWiFiManager = activity.Call<AndroidJavaObject>("getSystemService","wifi");
		}
		macAddress = mWiFiManager.Call<AndroidJavaObject>("getConnectionInfo").Call<string>("getMacAddress");
		return macAddress;
	}
	
	private string ReturnMacAddress()
	{
		string macAddress = string.Empty;
		
		// Returns the first adapter, in enumeration order, whose address string is non-empty, or
		// an empty string if there is none.
		NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
		int i =0;
		foreach (NetworkInterface adapter in nics)
		{
			PhysicalAddress address = adapter.GetPhysicalAddress();
			if (address.ToString() != string.Empty)
			{
				macAddress = address.ToString();
				return macAddress;
			}
		}
		return string.Empty;
	}
}
