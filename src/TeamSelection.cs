/*
 * Team-picking panel for multiplayer football. Every 0.5 s, Update reads the player's FootballTeam
 * custom property and team counts. When the property matches a pressed button, it hides the panel
 * and resumes the game. While waiting, it shows progress and hides the buttons. Otherwise, it
 * shows join buttons only for teams with fewer than 3 players. It also refreshes the rank boards
 * every 0.2 s and counts TimeToJoin down, joining the smaller team once the count passes zero.
 */
using UnityEngine;

public class TeamSelection : MonoBehaviour
{
	public static TeamSelection Instance;

	public int TimeToJoin = 15;

	public RankBoard rankBoardRed;

	public RankBoard rankBoardBlue;

	public GameObject blueTeamButton;

	public GameObject redTeamButton;

	public GameObject backButton;

	public GameObject progress;

	public UILabel timeToJoinLabel;

	private GameSession session;

	private bool joinBluePressed = false;

	private bool joinRedPressed = false;

	private float checkElapsed = 0f;

	private float refreshElapsed = 0f;

	private float timeToJoinElapsed = 0f;

	private bool autoJoinDone = false;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		session = GameSession.Instance;
		Refresh();
		// A player who already has a team closes the panel at once.
		if (PhotonNetwork.player.customProperties.ContainsKey("FootballTeam"))
		{
			Debug.Log("Already has team " + PhotonNetwork.player.customProperties["FootballTeam"]);
			base.gameObject.SetActive(false);
		}
	}

	private void OnEnable()
	{
		Refresh();
		backButton.SetActive(false);
		if (session != null)
		{
			// The back button is offered only when the session already has a team for this player.
			backButton.SetActive(session.myTeam != FootballTeam.None);
		}
	}

	public void Refresh()
	{
		rankBoardRed.gameObject.SetActive(true);
		rankBoardBlue.gameObject.SetActive(true);
		if (session != null)
		{
			session.RefreshRankBoards(rankBoardRed, rankBoardBlue);
		}
	}

	public void JoinRedClicked()
	{
		Debug.Log("JoinRedClicked");
		session.SetMyTeam(FootballTeam.Red);
		joinRedPressed = true;
		// Setting checkElapsed to 100 makes the next Update run the team check immediately instead
		// of waiting up to 0.5 s.
		checkElapsed = 100f;
		// Stops the join countdown.
		autoJoinDone = true;
		timeToJoinLabel.enabled = false;
	}

	public void JoinBlueClicked()
	{
		Debug.Log("JoinBlueClicked");
		session.SetMyTeam(FootballTeam.Blue);
		joinBluePressed = true;
		checkElapsed = 100f;
		autoJoinDone = true;
		timeToJoinLabel.enabled = false;
	}

	public void BackButtonClicked()
	{
		Debug.Log("BackButtonClicked");
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (session.mode != GameSession.Mode.Multiplayer)
		{
			base.gameObject.SetActive(false);
			Debug.Log("========================== Not multiplayer ");
			return;
		}
		checkElapsed += Time.deltaTime;
		if (checkElapsed > 0.5f)
		{
			checkElapsed = 0f;
			int redNumber;
			int blueNumber;
			// Counts come back in blue, red order.
			session.GetTeamCount(out blueNumber, out redNumber);
			FootballTeam curTeam = FootballTeam.None;
			if (PhotonNetwork.player.customProperties.ContainsKey("FootballTeam"))
			{
				// The property is stored as an int and cast to the enum.
				curTeam = (FootballTeam)(int)PhotonNetwork.player.customProperties["FootballTeam"];
			}
			if (joinBluePressed && curTeam == FootballTeam.Blue)
			{
				joinBluePressed = false;
				checkElapsed = 100f;
				base.gameObject.SetActive(false);
				resume();
			}
			else if (joinRedPressed && curTeam == FootballTeam.Red)
			{
				joinRedPressed = false;
				checkElapsed = 100f;
				base.gameObject.SetActive(false);
				resume();
			}
			else if (joinBluePressed || joinRedPressed)
			{
				if (!progress.activeInHierarchy)
				{
					progress.SetActive(true);
				}
				if (blueTeamButton.activeInHierarchy)
				{
					blueTeamButton.SetActive(false);
				}
				if (redTeamButton.activeInHierarchy)
				{
					redTeamButton.SetActive(false);
				}
				// If the chosen team reaches 3 while waiting, the pressed flag drops, and the next
				// check returns to the button view.
				if (joinBluePressed && blueNumber >= 3)
				{
					joinBluePressed = false;
				}
				if (joinRedPressed && redNumber >= 3)
				{
					joinRedPressed = false;
				}
			}
			else
			{
				if (progress.activeInHierarchy)
				{
					progress.SetActive(false);
				}
				// The button for the player's current team is always hidden; the other team's
				// button depends on whether that team has room.
				if (curTeam == FootballTeam.Blue)
				{
					if (blueTeamButton.activeInHierarchy)
					{
						blueTeamButton.SetActive(false);
					}
				}
				else if (blueTeamButton.activeInHierarchy && blueNumber >= 3)
				{
					blueTeamButton.SetActive(false);
				}
				else if (!blueTeamButton.activeInHierarchy && blueNumber < 3)
				{
					blueTeamButton.SetActive(true);
				}
				if (curTeam == FootballTeam.Red)
				{
					if (redTeamButton.activeInHierarchy)
					{
						redTeamButton.SetActive(false);
					}
				}
				else if (redTeamButton.activeInHierarchy && redNumber >= 3)
				{
					redTeamButton.SetActive(false);
				}
				else if (!redTeamButton.activeInHierarchy && redNumber < 3)
				{
					redTeamButton.SetActive(true);
				}
			}
		}
		refreshElapsed += Time.deltaTime;
		if (refreshElapsed > 0.2f)
		{
			Refresh();
			refreshElapsed = 0f;
		}
		if (!autoJoinDone)
		{
			timeToJoinElapsed += Time.deltaTime;
			// Each full second lowers TimeToJoin: from 15, the label shows 14 down to 0, and in
			// the sixteenth second it reaches -1 and triggers an auto-join.
			if (timeToJoinElapsed >= 1f)
			{
				TimeToJoin--;
				if (TimeToJoin < 0)
				{
					// joinLessTeam ends in a Join*Clicked call, which sets autoJoinDone and stops
					// this countdown.
					joinLessTeam();
				}
				else
				{
					timeToJoinLabel.text = TimeToJoin.ToString();
				}
				timeToJoinElapsed = 0f;
			}
		}
	}

	private void resume()
	{
		if (session.carMain.gamePaused)
		{
			GUIManager.instance.Resume();
		}
	}

	private void joinLessTeam()
	{
		int redNumber;
		int blueNumber;
		session.GetTeamCount(out blueNumber, out redNumber);
		// Ties go to Red.
		if (blueNumber < redNumber)
		{
			JoinBlueClicked();
		}
		else
		{
			JoinRedClicked();
		}
	}
}
