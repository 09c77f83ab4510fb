using System.Collections.Generic;
using UnityEngine;

// An AI racer in the cone trial: drives its car at the current cone and is ranked against the player.
public class FollowCone : MonoBehaviour
{
	public class AIPlayerInfo
	{
		public string name;
		public int score;
	}

	public string aiName = "AI";
	public int conesCollected;
	public float arriveDistance = 2f;

	private CarControl control;
	private NetworkRigidbody rigid;

	public int Score
	{
		get { return rigid != null ? rigid.ConeCollected : conesCollected; }
	}

	void Start()
	{
		control = GetComponent<CarControl>();
		rigid = GetComponent<NetworkRigidbody>();
	}

	void Update()
	{
		InitializeTimeTrialMode mode = InitializeTimeTrialMode.instance;
		if (control == null || mode == null || mode.nextCone == null)
			return;
		Vector3 toCone = mode.nextCone.transform.position - transform.position;
		float angle = MathHelper.GetAngle(transform.forward, toCone.normalized, transform.up);
		control.gearInput = 1;
		control.steerInput = Mathf.Clamp(angle / control.steerMax, -1f, 1f);
		control.motorInput = toCone.magnitude > arriveDistance ? Mathf.Clamp(1f - Mathf.Abs(angle) / 180f, 0.4f, 1f) : 0f;
		control.brakeInput = 0f;
	}

	public static AIPlayerInfo[] GetRanking(string playerName, int playerScore)
	{
		List<AIPlayerInfo> list = new List<AIPlayerInfo>();
		list.Add(new AIPlayerInfo { name = playerName, score = playerScore });
		foreach (FollowCone ai in FindObjectsOfType<FollowCone>())
			list.Add(new AIPlayerInfo { name = ai.aiName, score = ai.Score });
		// Lowest first: RankBoard fills its rows from the end of the list.
		list.Sort((a, b) => a.score.CompareTo(b.score));
		return list.ToArray();
	}
}
