/*
 * Keeps static quality scores for the running device: CPU, GPU and screen scores chosen by
 * platform, device model and screen width, plus an overall device quality. The static getters
 * compute these lazily through CalculateQuality on first read, and Awake forces that and then sets
 * the LOD bias from the screen score. Start posts device details to an information server and, on
 * a good reply, overwrites the device quality and multiplayer flag and stores them in encrypted
 * prefs. Last, unless the mobile settings are already marked applied, it sets motion blur from the
 * device quality.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class QualityManager : MonoBehaviour
{
    /// <summary>
    /// Set only by CalculateQuality; while false, each quality getter triggers a full recalculation
    /// first.
    /// </summary>
    static bool calculated = false;
	static int deviceQuality;
	static int cpuQuality;
	static int gpuQuality;
	static int screenReselutionQuality;
	static QualityManagerDB db;
	
    /// <summary>
    /// Serves both as the fallback score and as the low/normal dividing line in SaveQuality and
    /// DefaultMobileSettings.
    /// </summary>
    public const int defaulQuality = 50;
	
	public static int DeviceQuality
	{
		get
		{
			if(!calculated)
				CalculateQuality();
			return deviceQuality;
		}
	}
    #region multiplayerfunction

    /// <summary>
    /// Starts true on each launch; only a successful server reply in Start changes it.
    /// </summary>
    static bool allowMultiplayer = true;
    public static bool AllowMultiplayer
    {
        get
        {
            return allowMultiplayer;
        }
    }
    #endregion  // multiplayerfunction
    public static int CPUQuality
	{
		get
		{
			if(!calculated)
				CalculateQuality();
			return cpuQuality;
		}
	}

    public static int GPUQuality
	{
		get
		{
			if(!calculated)
				CalculateQuality();
			return gpuQuality;
		}
	}

	public static int ScreenReselutionQuality
	{
		get
		{
			if(!calculated)
				CalculateQuality ();
			return screenReselutionQuality;
		}
	}

    public static string gui_theme_reselution = "HD";

    public static void CalculateQuality()
	{
        setupCPUQuality ();
        setupGPUQuality ();
        setupScreenReselutionQuality ();
        calculated = true;
        db = new QualityManagerDB ();
		
		// A missing pref returns 50, which matches the default and sends the lookup to the table,
		// and that table also answers 50 for unknown models. A stored value of exactly 50 is
		// looked up again the same way.
		deviceQuality = EncryptedPlayerPrefs.GetInt("DeviceQuality", defaulQuality);
		if(deviceQuality == defaulQuality)
			deviceQuality = db.GetDeviceQuality(SystemInfo.deviceModel);
	}

    public static void SaveQuality()
    {
		// Reads the field directly rather than the property, so it needs CalculateQuality to have
		// run first, as Awake ensures. For example, an Android screen 800 wide scores 40 and gives
		// 0.7, while a desktop scores 100 and gives 0.8.
		if(screenReselutionQuality <= defaulQuality)
            UnityEngine.QualitySettings.lodBias = 0.7f;
        else
            UnityEngine.QualitySettings.lodBias = 0.8f;
    }
	
	static int setupCPUIPhone()
	{
        return defaulQuality;
	}
	
	static int setupGPUIPhone()
	{		
        return defaulQuality;
	}
	
	static int setupScreenIPhone()
	{
        return 100;
	}
	
	
	
	
	/// <summary>
	/// Matches the exact model string; any model not listed scores 100.
	/// </summary>
	static int setupCPUAndroid()
	{
        switch (SystemInfo.deviceModel)
        {
            case "MotorolaXOOM":
                return 30;
            case "SamsungGalaxy S II":
                return 40;
            case "samsung GT-N8013":
                return 60;
            case "HTC HTC One X":
                return 80;
            case "asus Nexus 7":
                return 100;
            case "samsung GT-I9100":
                return 100;
            default:
                return 100;
        }
		

	}
	
	static int setupGPUAndroid()
	{
        switch (SystemInfo.deviceModel)
        {
            case "MotorolaXOOM":
                return 30;
            case "SamsungGalaxy S II":
                return 40;
            case "samsung GT-N8013":
                return 60;
            case "HTC HTC One X":
                return 80;
            case "asus Nexus 7":
                return 100;
            case "samsung GT-I9100":
                return 100;
            default:
                return 100;
        }
		
	}
	
	/// <summary>
	/// Width bands: below 640 scores 5, 640 to 1024 scores 40, and 1025 or more scores 60; a
	/// 1280-wide screen gets 60.
	/// </summary>
	static int setupScreenAndroid()
	{
        if (Screen.width < 640)
            return 5;
        else if (Screen.width < 1025)
            return 40;
        else
            return 60;
    }
	
	/// <summary>
	/// Platforms other than iPhone and Android, such as desktop or editor, get the top score of
	/// 100.
	/// </summary>
	static void setupCPUQuality()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			cpuQuality = setupCPUIPhone();
		else if(Application.platform == RuntimePlatform.Android)
			cpuQuality = setupCPUAndroid();
		else 
			cpuQuality = 100;
	}
	
	static void setupGPUQuality()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			gpuQuality = setupGPUIPhone();
		else if(Application.platform == RuntimePlatform.Android)
			gpuQuality = setupGPUAndroid();
		else 
			gpuQuality = 100;
	}
	
	static void setupScreenReselutionQuality()
	{
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			screenReselutionQuality = setupScreenIPhone();
		else if(Application.platform == RuntimePlatform.Android)
			screenReselutionQuality = setupScreenAndroid();
		else 
			screenReselutionQuality = 100;
	}
	
    void Awake()
    {
        CalculateQuality();
        SaveQuality();
 
    }
	
	private IEnumerator Start()
	{
		WWWForm form = new WWWForm();
		form.AddField("deviceModel", SystemInfo.deviceModel);
		form.AddField("deviceType", SystemInfo.deviceType.ToString());
		form.AddField("bundle", GameConfig.bundleIdentifier);
		form.AddField("version", 2);
		form.AddField("userID", ConfigFile.UserId);
		WWW www = new WWW(ConfigFile.InformationServer + "get_device_info.jsp", form);
		// The coroutine pauses here until the request finishes or fails.
		yield return www;
        
        // Values are changed only when both the transport and the server reply report no error.
        if (string.IsNullOrEmpty (www.error)) {
            DeviceDetails dd = null;

            var reply = JsonMapper.ToObject<QualityReplay>(www.text);
            if (string.IsNullOrEmpty(reply.Error))
            {               
                dd = reply.Details;
                deviceQuality = dd.DeviceQuality;

                // Multiplayer is allowed only when the server sends exactly -1; any other value
                // disables it for this session.
                allowMultiplayer = dd.Multiplayer == -1;

                Debug.Log("Set DeviceQuality to " + deviceQuality);
                EncryptedPlayerPrefs.SetInt("DeviceQuality", deviceQuality);
                Debug.Log("Set AllowMultiplayer to " + allowMultiplayer);
                EncryptedPlayerPrefs.SetInt("AllowMultiplayer", allowMultiplayer ? 1 : 0);
                string multiplayerMessage = reply.MultiplayerMessage;
                // A null message is stored as an empty string.
                if (multiplayerMessage == null)
                {
                    multiplayerMessage = string.Empty;
                }
                EncryptedPlayerPrefs.SetString("MultiplayerMessage", multiplayerMessage);
            }
            else
            {
                Debug.LogError(reply.Error);
            }
        }
        else
        {
            Debug.LogError(www.error);
        }

        // if not yet applied
        if( PlayerPrefsWrapper.GetInt("MobileSettingApply", 0) == 0  )
        {
            DefaultMobileSettings();
        }
    }

    /// <summary>
    /// Scores of 100 or below leave motion blur off; only scores above 100 turn it on, so a server
    /// value of 120 enables it.
    /// </summary>
    private void DefaultMobileSettings()
    {
        if(DeviceQuality <= defaulQuality)
        {
            // low performance device
            MobileSettings.isMotionBlur = false;
        }
        else if (DeviceQuality > defaulQuality && DeviceQuality <= 100)
        {
           // Normal performance device
            MobileSettings.isMotionBlur = false;
        }
        else if (DeviceQuality > 100)
        {
           // High performance device
            MobileSettings.isMotionBlur = true;
        }
    }

    /// <summary>
    /// Filled by JsonMapper from the reply, matching JSON keys to these field names.
    /// </summary>
    public class DeviceDetails
    {
        public int DeviceQuality;
        public int Multiplayer;
    }

    private class QualityReplay
    {
        public QualityManager.DeviceDetails Details;
        public string Error;
        public string MultiplayerMessage;
    }
}
