/*
 * Controls a shutter overlay tied to a goal and its replay. It shows a happy or sad face for the
 * local player's team, can turn off the main camera and can aim the replay camera. The object
 * destroys itself when OnShutterAnimationEvent runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ReplayShutterAnimationEvent : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		session = GameSession.Instance;
	}

	/// <summary>
	/// myTeam comes from the local player's FootballTeam property, or None when that is absent.
	/// isGoal is true when the goal belongs to that team, so Red with goal.Team Red shows only
	/// redSad. A player with no team shows no face.
	/// </summary>
	public void Init(FootballGoal goal, FootballTeam byTeam)
	{
		FootballTeam myTeam = FootballTeam.None;
		if(PhotonNetwork.player.customProperties.ContainsKey("FootballTeam"))
		{
			myTeam = (FootballTeam)PhotonNetwork.player.customProperties["FootballTeam"];
		}
		
		bool isGoal = goal.Team == myTeam;
				
		redHappy.SetActive(myTeam == FootballTeam.Red && isGoal == false);
		redSad.SetActive(myTeam == FootballTeam.Red && isGoal == true);
		
		blueHappy.SetActive(myTeam == FootballTeam.Blue && isGoal == false);
		blueSad.SetActive(myTeam == FootballTeam.Blue && isGoal == true);
		
		happy.SetActive(myTeam == FootballTeam.Green && isGoal == false);
		sad.SetActive(myTeam == FootballTeam.Green && isGoal == true);
	}

	public GameObject sad;
	public GameObject happy;
	public GameObject redHappy;
	public GameObject redSad;
	public GameObject blueHappy;
	public GameObject blueSad;
		
	
	public void OnShutterAnimationEvent()
	{
		Destroy(gameObject);
	}
	
	public void disableMainCamera()
	{
        GameSession.Instance.mainCamera.camera.enabled = false;
	}

	public bool callEvent = true;
	GameSession session;
	/// <summary>
	/// Must run as a coroutine. It waits for the session's replay and its ball, then places the
	/// ball at the first recorded BallStateAction position, or the origin if there is none. The
	/// camera aims at the car whose sessionId matches the last hit's CarId, otherwise at the ball.
	/// </summary>
	public IEnumerator enableReplayCamera()
	{
        session.replayCamera.camera.enabled = true;

        while (session.replay == null) yield return null;
        session.replay.enabled = true;

        Vector3 ballPos = Vector3.zero;
		var node = session.replay.actions.First;
		while(node != null)
		{
			BallStateAction state = node.Value as BallStateAction;
			if(state != null)
			{
				ballPos = state.Position;
                break;
			}
			node = node.Next;
		}

        while (session.replay.myBall == null) yield return null;
        
		session.replay.myBall.transform.transform.position = ballPos;
        
        NetworkRigidbody car = null;
        if(session.replay.lastBallHit != null)
        {
        	car = session.replay.cars.Find(x => x.sessionId == session.replay.lastBallHit.CarId);	
        }
        
        if(car == null) session.replayCamera.target = session.replay.myBall.transform;
        else session.replayCamera.target = car.transform;
        	
        session.replayCamera.Prepare();
	}

    public void OnBlockerClicked()
    {
        Debug.Log(" OnBlockerClicked ===================================");
    }

}
