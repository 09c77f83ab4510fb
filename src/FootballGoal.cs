/*
 * Acts as the goal trigger for one team's net. Awake publishes it as the static red or blue goal.
 * When the local session ball enters the trigger, it reports the goal to GameSession, after a
 * 5-second gap since the session's last goal time; in multiplayer only the master client reports.
 * The other methods handle what follows a goal: cheer animations, the goal and explosion effects,
 * style bonuses in checkGoalStates, and unfreez_ball. unfreez_ball puts the balls and the local
 * car back at the centre spawn and runs the Go counter. A board reschedules itself every 3
 * seconds, switching between the other team's score and its last scorer's name.
 */
using UnityEngine;
using System.Collections;

public class FootballGoal : MonoBehaviour {
    public FootballTeam Team;
    public GameObject goalEffect,
							selfGoalEffect;
	public float disableGoalEffectAfter;
	public GameObject teamFans;
	MeshAnimator[] meshAnimators;
    
    /// <summary>
    /// Set in Awake by Team; if two goals share a team, whichever Awake runs last is kept.
    /// </summary>
    public static FootballGoal RedGoal;
    public static FootballGoal BlueGoal;
	
	GameSession session;
	
	public Transform freezBallPos;
	public UILabel Board;
	
	internal static GameObject explosionObj;
	
	/// <summary>
	/// Flipped on each boardShow call, so the board alternates between score and scorer name; the
	/// first call shows the name.
	/// </summary>
	bool showScore = false;
	
    // Use this for initialization
    void Awake() {
		if(Team == FootballTeam.Red){
			RedGoal = this;
		}
		if(Team == FootballTeam.Blue){
			BlueGoal = this;
		}
    }
    
	// Use this for initialization
	void Start () {
		if(teamFans != null){
			meshAnimators = teamFans.GetComponentsInChildren<MeshAnimator>();
		}
		session = GameSession.Instance;
		gameObject.layer = LayerMask.NameToLayer("goal");
		// A zero delay schedules the first boardShow, which then reschedules itself every 3
		// seconds for as long as this component runs.
		Invoke("boardShow",0f);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Ball hit the collision box
		if(session.myBall == null){
			Debug.LogError("my ball is null ????");
			return;
		}
		
		// Only the local session ball counts; any other collider, including balls in
		// session.allBalls, is ignored.
		if(other.transform != session.myBall.transform){
			return;
		}
		
		if(session.mode == GameSession.Mode.Multiplayer){
			// Only the master client judges goals in multiplayer, so each goal is reported once;
			// other clients return without updating lastGoalTime.
			if(PhotonNetwork.isMasterClient){
				float currentTime = Time.timeSinceLevelLoad;
				float timeDiff = currentTime - session.lastGoalTime;

				// Entries less than 5 seconds after the last accepted goal are dropped: last goal
				// at 40.0 and entry at 43.2 gives 3.2 and is ignored, while entry at 45.1 is
				// accepted and lastGoalTime becomes 45.1.
				if(timeDiff < 5f){
					return;
				}
				session.lastGoalTime = Time.timeSinceLevelLoad;
				
	            session.GotFootballGoal(this);
			}
		}else{
	        float currentTime = Time.timeSinceLevelLoad;
			float timeDiff = currentTime - session.lastGoalTime;

			if(timeDiff < 5f){
				return;
			}
			Debug.Log("Goal accepted..." + timeDiff);
			session.lastGoalTime = Time.timeSinceLevelLoad;

            session.GotFootballGoal(this);
		}
	}
	
	/// <summary>
	/// Re-runs the enter logic for a ball that stays in the trigger, but only once 25 seconds have
	/// passed since the last goal; OnTriggerEnter's own 5-second check still applies.
	/// </summary>
	void OnTriggerStay(Collider collision)
	{
		//TriggerEnter messed up while multiPleBall game
		float currentTime = Time.timeSinceLevelLoad;
		float timeDiff = currentTime - session.lastGoalTime;
		
		if(timeDiff < 25f){
			return;
		}
		OnTriggerEnter(collision);
	}
	
	internal void doNormalAnimation(){
		if(meshAnimators == null)
			return;
		foreach(MeshAnimator meshAnimator in meshAnimators){
			meshAnimator.Play("SoccerCheer");
		}
	}
	
	internal void doCheerAnimation(){
		if(meshAnimators == null)
			return;
		// Cancelling the pending revert first means a repeated cheer restarts the full
		// disableGoalEffectAfter period instead of being cut short by an older timer.
		CancelInvoke("doNormalAnimation");
		foreach(MeshAnimator meshAnimator in meshAnimators){
			meshAnimator.Play("SoccerCheerStanding");
		}
		Invoke("doNormalAnimation",disableGoalEffectAfter);
	}
	
	/// <summary>
	/// Lets callers yield until the session's goal coroutine finishes, with this goal passed in.
	/// </summary>
	public IEnumerator GotFootballGoal(PhotonPlayer byPlayer, bool showStyle, int serverTime, float lastBallHitTimeDiff, int extraTimeAdded){
		yield return StartCoroutine(GameSession.Instance.GotFootballGoal(this,byPlayer,showStyle,serverTime,lastBallHitTimeDiff,extraTimeAdded));
	}
	
	/// <summary>
	/// Does nothing without a local car, and a null scorer falls back to the local car. If the
	/// local player scored, shame, long and overtime bonuses are checked in that order, each
	/// followed by a 1-second pause so the style messages show one after another. Otherwise a pool
	/// shot bonus is checked.
	/// </summary>
	public IEnumerator checkGoalStates(NetworkRigidbody byPlayer, bool selfGoal,int extraTimeAdded){
		if(session.rigidPlayer == null)
			yield break;
		
		if(byPlayer == null){
			byPlayer = session.rigidPlayer;
		}
		
		// Records the goal against the scorer's session id before any bonus is judged.
		session.GotGoal(Team,byPlayer.sessionId);
		
		if(session.rigidPlayer == byPlayer){
			bool doWait = false;
			if(selfGoal){
				GameData.ShameGoal();
				GameSession.Instance.styleGui.Set("Shame Goal","shamegoal");
				InitializeMultiplayerTimeTrialMode.AddMyStatsScore(ScoreConfig.Football_Shame_Goal);
				doWait = true;
				if(GameSession.Instance!=null) GameSession.Instance.ShameGoalPoints += ScoreConfig.Football_Shame_Goal;
			}
			
			if(doWait){
				yield return new WaitForSeconds(1f);
				doWait = false;
			}
			
			if(!selfGoal){
				// The goal-to-centre distance serves as half the pitch: with the goal 50 units
				// from the centre spawn and the last ball hit 62 units away, it counts as a long
				// goal.
				float half_court_length = (this.transform.position - FootballGameController.Instance.CenterSpawn.gameObject.transform.position).magnitude;
				float goal_length = (this.transform.position - NetworkBall.lastBallHitPos).magnitude;
				if(goal_length > half_court_length){
					doWait = true;
					Debug.Log("================== goal_length  : " + goal_length + " half court length : " + half_court_length);
					GameData.LongGoal(NetworkBall.lastBallHitPos);
					GameSession.Instance.styleGui.Set("Long Goal","longgoal");
					InitializeMultiplayerTimeTrialMode.AddMyStatsScore(ScoreConfig.Football_Long_Goal);
					if(GameSession.Instance!=null) GameSession.Instance.LongGoalPoints += ScoreConfig.Football_Long_Goal;
				}
			}
			
			if(doWait){
				yield return new WaitForSeconds(1f);
				doWait = false;
			}
			
			if(extraTimeAdded>0){
				doWait = true;
				GameData.OvertimeGoal();
				GameSession.Instance.styleGui.Set("Over Time Goal","overtimegoal");
				InitializeMultiplayerTimeTrialMode.AddMyStatsScore(ScoreConfig.Football_Overtime_Goal);
				if(GameSession.Instance!=null) GameSession.Instance.OvertimeGoalPoints += ScoreConfig.Football_Overtime_Goal;
			}
			
			if(doWait){
				yield return new WaitForSeconds(1f);
				doWait = false;
			}
			
			if(InitializeMultiplayerTimeTrialMode.instance != null)
				InitializeMultiplayerTimeTrialMode.instance.checkHattrick(byPlayer.footballTeam);
		}else{
			Debug.Log("================================== goal for player " + byPlayer);
			// Uses the hit returned for the scorer's last ball-touch time. If its car is the
			// scorer and it came less than 2 seconds earlier (hit at 10.5, touch at 12.0 gives
			// 1.5), the local player gets the pool shot bonus.
			NetworkRigidbody.CarHit hit = session.rigidPlayer.getLastCarHitBefore(byPlayer.lastBallHitTime);
			if(hit != null){
				float timeDiff = byPlayer.lastBallHitTime - hit.time;
				Debug.Log("=========================== check pool shot timediff " + timeDiff + " car " + byPlayer);
				if(hit.car == byPlayer && timeDiff < 2){
					GameData.PoolShotGoal(hit.time,byPlayer.lastBallHitTime);
					GameSession.Instance.styleGui.Set("Pool Shot","poolshot");
					InitializeMultiplayerTimeTrialMode.AddMyStatsScore(ScoreConfig.Football_Pool_Shot_Goal);
					if(GameSession.Instance!=null) GameSession.Instance.PoolShotPoints += ScoreConfig.Football_Pool_Shot_Goal;
				}
			}
		}
	}
	
	/// <summary>
	/// Resets the local ball to the centre spawn, visible, with zero velocity and a fixed
	/// orientation. Every ball in allBalls is also moved there, but their velocity is kept. The
	/// local car is teleported if a position is returned. Only the Go step of the counter runs.
	/// </summary>
	public void unfreez_ball() {	
		NetworkBall ball = session.myBall;

		if(ball == null){
			Debug.LogError("ball is null");
			return;
		}
		
		ball.SetVisible(true);
		
		ball.transform.position = FootballGameController.Instance.CenterSpawn.position;
		
		ball.rigidbody.velocity = Vector3.zero;
		ball.rigidbody.angularVelocity = Vector3.zero;
		
		ball.transform.eulerAngles = new Vector3(0, 270, 270);
		
		ball.teamName1.text = "Go";
        ball.teamName2.text = "Go";
        
        // Casting to bool uses Unity's object check, so a destroyed marker counts as absent.
        if((bool)GoalMarker.instance){
			GoalMarker.instance.gameObject.SetActive(true);
		}
		//land other peers' balls
		for(int i = 0; i < session.allBalls.Count; i++){
			ball = session.allBalls[i];
			ball.transform.position = FootballGameController.Instance.CenterSpawn.position;
			
			ball.transform.eulerAngles = new Vector3(0, 270, 270);
		}
		
		
		Vector3 p; Quaternion r;
		if(session.GetFootballCarPos(out p, out r))
		{
			session.rigidPlayer.Teleport(p, r);
		}
		
		StartCoroutine(ShowGo());
	}
	
	
#region show 3 2 1 Go
	/// <summary>
	/// The 3, 2, 1 and Go steps each show for one second and then start the next. StopAllCoroutines
	/// before each step also ends any other coroutine on this component. In multiplayer, a game
	/// that is over hides the counters and ends the chain.
	/// </summary>
	IEnumerator Show3(){
		if(session.mode == GameSession.Mode.Multiplayer && session.isGameOver){
			PlayMakerProxy.Instance.HideCounters();
			yield break;
		}
		
		PlayMakerProxy.Instance.ShowCounter3();
	 
	    yield return new WaitForSeconds(1.0f);

	    StopAllCoroutines();

	    yield return StartCoroutine(Show2());
	}
	
	IEnumerator Show2(){
		if(session.mode == GameSession.Mode.Multiplayer && session.isGameOver){
			PlayMakerProxy.Instance.HideCounters();
			yield break;
		}
		
		PlayMakerProxy.Instance.ShowCounter2();
	    
	    yield return new WaitForSeconds(1.0f);

	    StopAllCoroutines();
	    yield return StartCoroutine(Show1());
	}
	
	IEnumerator Show1() {
		if(session.mode == GameSession.Mode.Multiplayer && session.isGameOver){
			PlayMakerProxy.Instance.HideCounters();
			yield break;
		}
		
		PlayMakerProxy.Instance.ShowCounter1();
	   
	    yield return new WaitForSeconds(1.0f);

	    StopAllCoroutines();
	    yield return StartCoroutine(ShowGo());
	}
	
	/// <summary>
	/// Non-coroutine entry point that starts the Go step, skipping 3, 2 and 1.
	/// </summary>
	public void _ShowGo(){
		StartCoroutine(ShowGo());
	}
	
	IEnumerator ShowGo() {
		if(session.mode == GameSession.Mode.Multiplayer && session.isGameOver){
			PlayMakerProxy.Instance.HideCounters();
			yield break;
		}
		
		PlayMakerProxy.Instance.ShowCounterGo();
	    
	    yield return new WaitForSeconds(1.0f);

	    StopAllCoroutines();
	    yield return StartCoroutine(Hide321Go());
	}
	IEnumerator Hide321Go() {
		Debug.Log("Hide321Go");
		PlayMakerProxy.Instance.HideCounters();
	    StopAllCoroutines();
	    yield break;
	}
#endregion
	
	/// <summary>
	/// explosionObj is static and shared by every goal. It is loaded once from Resources; later
	/// calls turn it off and on so its effect restarts. The wait subtracts the load time so it
	/// stays about 3 seconds: a 0.4-second load leaves a 2.6-second wait.
	/// </summary>
	internal IEnumerator ShowExplosion(){
        float loadTime = Time.timeSinceLevelLoad;
	    if(!explosionObj){
            ResourceRequest req = Resources.LoadAsync("GoalExplosion");
            yield return req;
            if(req.asset){
                    explosionObj = (GameObject)GameObject.Instantiate(req.asset);
            }
	    }else{
	    	if(explosionObj.activeSelf)
	    		explosionObj.SetActive(false);
	    	
			explosionObj.SetActive(true);
	    }

        loadTime = Time.timeSinceLevelLoad - loadTime;
	    yield return new WaitForSeconds(3.0f - loadTime);
	    
		explosionObj.SetActive(false);
	}
	
	internal void spawnEffect(){
		StartCoroutine(ShowExplosion ());
		if(goalEffect != null){
			goalEffect.SetActive(true);
			if(session.GoalSound)session.GoalSound.SetActive(true);
			
			// disableEffect later turns off goalEffect and selfGoalEffect; the goal sound is not
			// turned off here.
			Invoke ("disableEffect", disableGoalEffectAfter);
    	}
	}
	
	void spawnSelfGoalEffect(){
		if(selfGoalEffect != null){
			selfGoalEffect.SetActive(true);
			Invoke("disableEffect",disableGoalEffectAfter);
		}
	}
	
	internal void disableEffect(){
		goalEffect.SetActive(false);
        if(selfGoalEffect)
            selfGoalEffect.SetActive(false);
	}
	
	/// <summary>
	/// Each goal's board shows the other team: the red goal shows the blue score or the last blue
	/// scorer's name.
	/// </summary>
	void boardShow () {
		int red, blue;
		session.calculateTeamScores(out red, out blue);
		
		if(showScore){
			Board.text = Team == FootballTeam.Red ? 
						"Blue Team : " + blue
						: "Red Team : " + red;
						
		}else{
			Board.text = Team == FootballTeam.Red ?
						session.lastBlueGoalerName
						: session.lastRedGoalerName;
		}
		showScore = !showScore;
		Invoke("boardShow",3f);
	}
}
