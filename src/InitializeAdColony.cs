/*
 * On start, registers itself as Instance and configures the AdColony SDK with the app and zone ids
 * read from ConfigFile. It uses the user id with colons removed as the custom id, and only logs an
 * error if either id is empty.
 */
using System;
using UnityEngine;

public class InitializeAdColony : MonoBehaviour
{
    public static string AppId
    {
        get
        {
            return ConfigFile.AdColonyAppId;
        }
    }

    public static string ZoneId
    {
        get
        {
            return ConfigFile.AdColonyZoneId;
        }
    }
    public static InitializeAdColony Instance = null;
	// Use this for initialization
	void Start () {
	    Instance = this;
        // Instance is set even when configuration is skipped.
        if (!string.IsNullOrEmpty(AppId) && !string.IsNullOrEmpty(ZoneId))
        {
            Debug.Log("Configuring AdColony with AppId : " + AppId + " and zoneId : " + ZoneId);
            AdColony.SetCustomID(ConfigFile.UserId.Replace(":", string.Empty));
            AdColony.Configure("1.0", AppId, ZoneId);  
        }else
        {
            Debug.LogError("Adcolony appid or zone id empty");
        }
	}

	
}
