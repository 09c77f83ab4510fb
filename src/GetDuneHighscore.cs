// Fetches the best dune times from the server once, keeps the leader in the prefs, then destroys itself.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetDuneHighscore : MonoBehaviour
{
	public class GetDuneResult
	{
		public string error;
		public List<GetRaceHighscore.GetScorePlayerDouble> dune_scores;
	}

	void Awake()
	{
		// Kept across scene loads so the request still finishes if the scene changes before the
		// reply.
		DontDestroyOnLoad(gameObject);
	}

	IEnumerator Start()
	{
		WWWForm form = new WWWForm();
		form.AddField("bundle", GameConfig.bundleIdentifier);
		form.AddField("version", 2);
		WWW www = new WWW(ConfigFile.SERVER_URL + "get_score_dune.jsp", form);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			// Only the reply's first line is parsed as JSON.
			GetDuneResult reply = LitJson.JsonMapper.ToObject<GetDuneResult>(www.text.Split('\n')[0]);
			// The first entry is taken as the leader, and its score is stored as text.
			if (string.IsNullOrEmpty(reply.error) && reply.dune_scores != null && reply.dune_scores.Count > 0)
			{
				PlayerPrefsWrapper.SetString("DuneTopPlayer", reply.dune_scores[0].name);
				PlayerPrefsWrapper.SetString("DuneTopScore", reply.dune_scores[0].score.ToString());
			}
		}
		else
			Debug.LogError(www.error);
		// Runs after success and failure alike, so each object asks only once.
		Destroy(gameObject);
	}
}
