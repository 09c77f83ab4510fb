using UnityEngine;

// The soccer arena: its centre spot, both goals, the team scores and the scoreboard that shows them.
public class FootballGameController : MonoBehaviour
{
	public static FootballGameController Instance;
	public Transform CenterSpawn;
	public FootballGoal blueGoal;
	public FootballGoal redGoal;
	public UILabel blueScoreLabel;
	public UILabel redScoreLabel;
	public int blueTeamScore;
	public int redTeamScore;

	void Awake()
	{
		Instance = this;
		if (CenterSpawn == null) CenterSpawn = transform;
	}

	void Start()
	{
		if (blueGoal == null) blueGoal = FootballGoal.BlueGoal;
		if (redGoal == null) redGoal = FootballGoal.RedGoal;
	}

	void OnDestroy()
	{
		if (Instance == this) Instance = null;
	}

	public void UpdateScoreBoard(int blueScore, int redScore)
	{
		if (blueScoreLabel != null) blueScoreLabel.text = blueScore.ToString();
		if (redScoreLabel != null) redScoreLabel.text = redScore.ToString();
	}
}
