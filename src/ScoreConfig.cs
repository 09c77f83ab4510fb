/*
 * Holds the point value of each football scoring event in static fields that ScoreCard reads, with
 * built-in defaults that a server reply replaces after start. SConfig is the JSON shape of that
 * reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Field names must match the JSON keys for JsonMapper; football_hot_trick feeds Football_Hattrick.
/// </summary>
public class SConfig
{
	public int football_win;
	public int football_lose;
	public int football_draw;
	public int football_highest_score;
	public int football_hot_trick;
	public int football_save_goal;
	public int football_shame_goal;
	public int football_pool_shot_goal;
	public int football_overtime_goal;
	public int football_long_goal;
	public int football_goal_count;
}

public class ScoreConfig : MonoBehaviour {

	public static int Football_Win = 10;
	public static int Football_Lose = 2;
	public static int Football_Draw = 5;
	public static int Football_Highest_Score = 10;
	public static int Football_Hattrick = 20;
	public static int Football_Save_Goal = 10;
	public static int Football_Shame_Goal = -10;
	public static int Football_Pool_Shot_Goal = 15;
	public static int Football_Overtime_Goal = 20;
	public static int Football_Long_Goal = 15;
	public static int Football_Goal_Count = 15;
	// Use this for initialization
	void Start () {
		StartCoroutine(this.getScoreConfig());

		// The object survives scene loads, so the coroutine started on it keeps running across
		// them.
		DontDestroyOnLoad(this.gameObject);
	}	

	IEnumerator getScoreConfig() 
	{
		string url = ConfigFile.SERVER_URL + "get_football_score_config.jsp";					
	    WWW www = new WWW(url);
	    yield return www;
		
	    // Only a request without an error overwrites the defaults, and then all eleven values are
	    // replaced together.
	    if (www.error == null)
		{
			SConfig config = JsonMapper.ToObject<SConfig>(www.text);

			Football_Win = config.football_win;
			Football_Lose = config.football_lose;
			Football_Draw = config.football_draw;
			Football_Highest_Score = config.football_highest_score;
			Football_Hattrick = config.football_hot_trick;
			Football_Save_Goal = config.football_save_goal;
			Football_Shame_Goal = config.football_shame_goal;
			Football_Pool_Shot_Goal = config.football_pool_shot_goal;
			Football_Overtime_Goal = config.football_overtime_goal;
			Football_Long_Goal = config.football_long_goal;
			Football_Goal_Count = config.football_goal_count;
		}
	    else
		{
			Debug.LogError("getScoreConfig : " + www.error);
	    }
	}

}
