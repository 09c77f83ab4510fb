/*
 * Shows the score card by filling the red and blue rank boards through GameSession and turning the
 * session's point totals into counts per scoring event with ScoreConfig values. The single card is
 * reached through Instance. Show activates and refreshes it, while Hide is refused once the game
 * is over. At game over the card marks the winning team and disables its collider and the HUD
 * menu.
 */
using UnityEngine;
using LitJson;

public class ScoreCard : MonoBehaviour {
	
	public GameObject gui;	
	public GameObject gui_back_camera;
	public Collider collider;
	
	public RankBoard rankBoardRed;
	public RankBoard rankBoardBlue;

	/// <summary>
	/// The goal.
	/// </summary>
	public UILabel goal;
	public UILabel win;
	public UILabel lose;
	public UILabel draw;
	public UILabel high;
	public UILabel hattrick;
	public UILabel saved;
	public UILabel shame;
	public UILabel pool;
	public UILabel overtime;
	public UILabel longGoal;
	public UILabel hitCount;
	public UILabel aerialHitCount;

	public UILabel goalOutOf;
	public UILabel hattrickOutOf;
	public UILabel savedOutOf;
	public UILabel shameOutOf;
	public UILabel poolOutOf;
	public UILabel overtimeOutOf;
	public UILabel longGoalOutOf;
	public UILabel hitCountOutOf;
	public UILabel aerialHitCountOutOf;
	public UIImageButton restartButton;
	public UIImageButton exitButton;
	public UIImageButton freeNosButton;

	private static ScoreCard _instance = null;
    /// <summary>
    /// Awake sets the instance; before that, or after the card is destroyed, the scene is searched
    /// for the first ScoreCard.
    /// </summary>
    public static ScoreCard Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<ScoreCard>();
            }
            return _instance;
		}
    }

	
	void Awake()
	{
		_instance = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		Refresh();
	}
	
	public void Refresh()
	{
		// Nothing is refreshed while the card is hidden, so Start does nothing for a hidden card,
		// and Show refreshes only after activating it.
		if (!gui.activeInHierarchy)
			return;
		
        GameSession session = GameSession.Instance;
		
        if (session != null)
        {
            if (session.mode == GameSession.Mode.SingleAI)
            {
                session.RefreshRankBoardsSingleAIMode(rankBoardRed, rankBoardBlue);
            }
            else
            {
                session.RefreshRankBoards(rankBoardRed, rankBoardBlue);
            }
			
			// Counts are points divided by the per-event value using integer division, so 45 goal
			// points at 15 each show 3 next to "15x".
			int goalCount = session.GoalPoints / ScoreConfig.Football_Goal_Count;
			goal.text = "" + goalCount;
			goalOutOf.text = "" + ScoreConfig.Football_Goal_Count + "x";
			
			// Win, lose, draw and high score show their points rounded down to a whole multiple of
			// the event value, so 25 win points at 10 show 20.
			int winCount = session.WinPoints / ScoreConfig.Football_Win;
			win.text = "" + (winCount * ScoreConfig.Football_Win);
			
			int loseCount = session.LosePoints / ScoreConfig.Football_Lose;
			lose.text = "" + (loseCount * ScoreConfig.Football_Lose);
			
			int drawCount = session.DrawPoints / ScoreConfig.Football_Draw;
			draw.text = "" + (drawCount * ScoreConfig.Football_Draw);
			
			int scoreCount = session.HighScorePoints / ScoreConfig.Football_Highest_Score;
			high.text = "" + (scoreCount * ScoreConfig.Football_Highest_Score);
			
			int hattrickCount = session.HattrickPoints / ScoreConfig.Football_Hattrick;
			hattrick.text = ""+ hattrickCount;
			hattrickOutOf.text = "" + ScoreConfig.Football_Hattrick + "x";
			
			int savedCount = session.SaveGoalPoints / ScoreConfig.Football_Save_Goal;
			saved.text = "" + savedCount;
			savedOutOf.text = "" + ScoreConfig.Football_Save_Goal + "x";

			int shameCount = session.ShameGoalPoints / ScoreConfig.Football_Shame_Goal;
			shame.text = "" + shameCount;
			shameOutOf.text = "" + ScoreConfig.Football_Shame_Goal + "x";

			int poolCount = session.PoolShotPoints / ScoreConfig.Football_Pool_Shot_Goal;
			pool.text = "" + poolCount;
			poolOutOf.text = "" + ScoreConfig.Football_Pool_Shot_Goal + "x";

			int overtimeCount = session.OvertimeGoalPoints / ScoreConfig.Football_Overtime_Goal;
			overtime.text = "" + overtimeCount;
			overtimeOutOf.text = "" + ScoreConfig.Football_Overtime_Goal + "x";

			int longGoalCount = session.LongGoalPoints / ScoreConfig.Football_Long_Goal;
			longGoal.text = "" + longGoalCount;
			longGoalOutOf.text = "" + ScoreConfig.Football_Long_Goal + "x";

			// Hit counts are shown against a fixed "20x", and only when the session has a local
			// rigidPlayer.
			if (session.rigidPlayer != null) {
				hitCountOutOf.text = "20x";
				aerialHitCountOutOf.text = "20x";

				hitCount.text = "" + session.rigidPlayer.hitBallCount;
				aerialHitCount.text = "" + session.rigidPlayer.aerialHitBallCount;
			}
						
			// if the game is over display who is winner
            if (session.isGameOver)
            {
                // The club scores are parsed back from labels that the rank board refresh filled,
                // so those labels must hold plain integers; on a tie neither win image shows.
                int red = int.Parse(rankBoardRed.clubScore.text);
                int blue = int.Parse(rankBoardBlue.clubScore.text);

                rankBoardRed.winImage.gameObject.SetActive(red > blue);
                rankBoardBlue.winImage.gameObject.SetActive(blue > red);
                
                collider.enabled = false;

                // Hide menu button
                GameObject menu = GameObject.Find("Anchor - HUD Menu");
                if (menu)
                {
                    menu.SetActive(false);
                }
            }
        }
	}
	
	public void Show()
	{
		gui.SetActive(true);
		gui_back_camera.SetActive(true);
		Refresh();
	}
	
	public void Hide()
	{
        // Once the game is over the card stays visible.
        if (GameSession.Instance != null && GameSession.Instance.isGameOver)
			return;
		
		gui.SetActive(false);
		gui_back_camera.SetActive(false);
	}

	private void FreeNosAd()
	{
        AdManager.ShowNosRewardAd();
	}

	private void sendRestartGameRPC()
	{
		// Forwards the restart request by message to the object named MAIN, which must exist in
		// the scene.
		GameObject.Find("MAIN").SendMessage("sendRestartGameRPC");
	}  
}    
