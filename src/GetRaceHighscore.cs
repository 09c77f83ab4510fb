/*
 * Fetches race leaderboards once at startup and caches the top entry's name and score for each of
 * two races in player prefs. The object then destroys itself. A transport error is logged. A
 * server-side error in the JSON leaves the prefs unchanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GetRaceHighscore : MonoBehaviour
{	
	public class GetRaceResult
	{
		public string error;
		public List<GetScorePlayerDouble> race_scores;
		public List<GetScorePlayerDouble> race2_scores;
	}
		
	public class GetScorePlayerDouble
	{
		public string name;
		public double score;
		public string guid;
		public string country_code;
	}
	
	// Use this for initialization
	void Awake () {
		// Keeping the object across scene loads lets the request finish even if the scene changes
		// first.
		DontDestroyOnLoad(gameObject);
	}
	
	IEnumerator Start () {
		WWWForm form = new WWWForm();
		form.AddField("bundle", GameConfig.bundleIdentifier);     
		form.AddField("version", 2);
		WWW www = new WWW(ConfigFile.SERVER_URL+"get_score_race.jsp", form);
		yield return www;
		if(www != null && www.isDone && string.IsNullOrEmpty(www.error))
		{
			string[] lines = www.text.Split('\n');
			GetRaceResult replayTemp = LitJson.JsonMapper.ToObject<GetRaceResult>(lines[0]);
		   
			// race_scores is read without a null check, while race2_scores is checked before use.
			if(string.IsNullOrEmpty(replayTemp.error))
			{
				if(replayTemp.race_scores.Count > 0) {
					PlayerPrefsWrapper.SetString("RaceTopPlayer", replayTemp.race_scores[0].name);
					// The double score is stored as its string form.
					PlayerPrefsWrapper.SetString("RaceTopScore", replayTemp.race_scores[0].score.ToString());
					Debug.Log("Race Score Updated");
				}
				if(replayTemp.race2_scores != null && replayTemp.race2_scores.Count > 0) {
					PlayerPrefsWrapper.SetString("Race2TopPlayer", replayTemp.race2_scores[0].name);
					PlayerPrefsWrapper.SetString("Race2TopScore", replayTemp.race2_scores[0].score.ToString());
					Debug.Log("Race 2 Score Updated");
				}
			}
		}
		else if(www != null)
			Debug.LogError(www.error);
		// Runs on every path, so the object lives only for this one request.
		Destroy(gameObject);
	}                                                       
}
