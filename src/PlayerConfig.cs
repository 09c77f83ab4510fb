/*
 * Fetches a player's ban status and display name from two server endpoints. GetPlayerConfig makes
 * a persistent GameObject to host the coroutine. The coroutine first posts the player id and
 * bundle to the ban endpoint and fills the static ban fields, retrying in a new coroutine after 3
 * s on failure. It then asks for the player's name and stores it as playerName, or the signed-in
 * social user's name if the server gives none. timeLeft and timeLeftDetail turn the remaining ban
 * milliseconds into text, counting down from when the reply arrived.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Mapped by LitJson from the ban reply; timeRemain is a string of milliseconds parsed into
/// timeRemaining.
/// </summary>
public class PlayerConfigReply
{
    public bool banned;
    public string message;
    public string timeRemain;
}

public class PlayerConfig : MonoBehaviour
{
    public static bool isBanned = false;
    public static string message;
    public static long timeRemaining = 0;
    /// <summary>
    /// Local time the ban reply was received; time elapsed since then is subtracted from
    /// timeRemaining.
    /// </summary>
    public static DateTime startTime;
    public static string timeLeft
    {
        get
        {
            var nowTime = DateTime.Now;
            var delta = timeRemaining - (nowTime - startTime).TotalMilliseconds;
            // Reports only the largest whole unit: 90,000,000 ms is 25 hours, giving "1 day(s)";
            // 5,400,000 ms gives "1 hour(s)". Once the ban has run out it returns an empty string.
            var days = (int)TimeSpan.FromMilliseconds(delta).TotalDays;
            
            if (days > 0)
            {
                return days.ToString() + " day(s)";
            }
            var hours = (int)TimeSpan.FromMilliseconds(delta).TotalHours;
            if (hours > 0)
            {
                return hours.ToString() + " hour(s)";
            }
            var minutes = (int)TimeSpan.FromMilliseconds(delta).TotalMinutes;
            if (minutes > 0)
            {
                return minutes.ToString() + " min(s)";
            }
            var seconds = (int)TimeSpan.FromMilliseconds(delta).TotalSeconds;
            if (seconds > 0)
            {
                return seconds.ToString() + " sec(s)";
            }
            return string.Empty;
        }
    }

    public static string timeLeftDetail
    {
        get
        {
            var nowTime = DateTime.Now;
            var delta = timeRemaining - (nowTime - startTime).TotalMilliseconds;
            var hours = TimeSpan.FromMilliseconds(delta).TotalHours;
            var days = hours / 24.0;

            // With 25.5 hours left, days is 1, dayMod 1.5 and hourMod 30 (the hour fraction in
            // minutes), giving "1 day(s)1 hour(s)30 min(s)". Minutes are appended even when zero.
            var dayMod = hours % 24;
            var hourMod = dayMod * 60.0 % 60;
            var result = string.Empty;
            if ((int)days > 0)
            {
                result += ((int)days).ToString() + " day(s)";
            }
            if ((int)dayMod > 0)
            {
                result += ((int)dayMod).ToString() + " hour(s)";
            }
            result += ((int)hourMod).ToString() + " min(s)";
            return result;
        }
    }

    public static void GetPlayerConfig(string playerId)
    {
        Debug.Log("Starting to get player configs...");
        var pName = new GameObject("PlayerConfig");
        var playerConfig = pName.AddComponent<PlayerConfig>();
        // The host object survives scene loads so the requests can finish; the coroutine destroys
        // it once the ban check has succeeded.
        DontDestroyOnLoad(pName);
        playerConfig.StartCoroutine(playerConfig._GetPlayerConfig(playerId));
    }

    IEnumerator _GetPlayerConfig(string playerId)
    {
        bool banChecked = false;
        var form = new WWWForm();
        form.AddField("userID",playerId);
        form.AddField("bundle",GameConfig.bundleIdentifier);
        
        var www = new WWW(ConfigFile.IM_URL + "get_ban_info.jsp",form);
        
        yield return www;

        if (www.error == null)
        {
            Debug.Log(string.Format("PlayerConfig {0} : {1}",playerId,www.text));
            var pf = LitJson.JsonMapper.ToObject<PlayerConfigReply>(www.text);
            if (pf != null)
            {
                isBanned = pf.banned;
                message = pf.message;
                timeRemaining = Int64.Parse(pf.timeRemain);
                startTime = DateTime.Now;
                Debug.Log("timeRemaining : " + timeLeft);
                banChecked = true;
            }else
            {
                // A null parse result triggers the same 3-second retry as a network error.
                yield return new WaitForSeconds(3f);
                StopCoroutine(_GetPlayerConfig(playerId));
                // The new run starts on this same component. This run still goes on to the name
                // lookup below and, with banChecked false, does not destroy the object.
                StartCoroutine(_GetPlayerConfig(playerId));
            }
        }
        else
        {
            Debug.LogError(string.Format("PlayerConfig {0} : {1}", playerId, www.error));
            yield return new WaitForSeconds(3f);
            StopCoroutine(_GetPlayerConfig(playerId));
            StartCoroutine(_GetPlayerConfig(playerId));
        }

        form = new WWWForm();
        
        // The name lookup uses a different id: the player id joined to the bundle identifier with
        // "_#$_".
        playerId = playerId + "_#$_" + GameConfig.bundleIdentifier;
        form.AddField("userID", playerId);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        www = new WWW(ConfigFile.SERVER_URL + "get_player_info.jsp",form);
        yield return www;
        
        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log(string.Format("get_player_info {0}", www.text));
            var reply = LitJson.JsonMapper.ToObject<PlayerInfoReply>(www.text);
            if (string.IsNullOrEmpty(reply.error) && !string.IsNullOrEmpty(reply.name) )
            {
                PlayerPrefsWrapper.SetString("playerName", reply.name);
            }
            else
            {
                // Fallback when the server reports an error or an empty name: use the social
                // platform's name if the user is signed in and has one.
                if (Social.localUser.authenticated)
                {
                    if (!string.IsNullOrEmpty(Social.localUser.userName))
                    {
                        PlayerPrefsWrapper.SetString("playerName", Social.localUser.userName);
                    }
                }
                Debug.LogError(reply.error);
            }
        }else
        {
            if (Social.localUser.authenticated)
            {
                if (!string.IsNullOrEmpty(Social.localUser.userName))
                {
                    PlayerPrefsWrapper.SetString("playerName", Social.localUser.userName);
                }
            }
            Debug.LogError(www.error);
        }
        // Destroyed only after the name lookup: a destroyed object's coroutine would never see the reply.
        if (banChecked)
            Destroy(gameObject);
    }
}
