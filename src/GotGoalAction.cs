/*
 * Records a goal as a serializable game action. Write and Read carry the scoring car's session id
 * and team. Apply runs as a coroutine against a GameSession: it updates the session's last-goal
 * fields, parks and hides the ball at the goal, and triggers that goal's effect and cheer. In a
 * replay it also points the replay camera at the scorer.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GotGoalAction : GameAction
{
    internal int CarId;
    internal FootballTeam Team;

    public GotGoalAction()
    {
        TypeId = 8;
    }

    public override void Write(BinaryWriter w)
    {
        base.Write(w);

        // Read must consume the fields in this same order: CarId, then Team as an int.
        w.Write(CarId);
        w.Write((int)Team);
    }

    public override void Read(BinaryReader r)
    {
        base.Read(r);

        CarId = r.ReadInt32();
        Team = (FootballTeam)r.ReadInt32();
    }

    public override IEnumerator Apply(GameSession session)
    {
        session.lastGoal = Team;

        // Red maps to the red goal object; every other team value, Blue included, falls to the
        // blue goal.
        var goal = (Team == FootballTeam.Red) ? FootballGoal.RedGoal : FootballGoal.BlueGoal;

        var ball = session.myBall;
        // The ball's position at the moment of scoring is saved before the ball is moved to the
        // goal's freeze point.
        ball.goalHitPos = ball.transform.position;
        ball.transform.position = goal.freezBallPos.position;
        ball.SetVisible(false);

        if (GoalMarker.instance)
            GoalMarker.instance.gameObject.SetActive(false);

        goal.spawnEffect();
        goal.doCheerAnimation();

        var car = session.cars.Find(x => x.sessionId == CarId);
        if (car != null)
        {
            session.lastGoalerTeam = car.footballTeam;

            session.lastGoalerName = car.name;

            // If no branch assigns it, as in the empty AI branch, lastGoalerId keeps the value it
            // held from an earlier goal.
            if (car.owner != null && car.owner.customProperties.ContainsKey("ID"))
            {
                session.lastGoalerId = (string) car.owner.customProperties["ID"];
            } 
            else if (car.IsMine) 
            {
                session.lastGoalerId = ConfigFile.UserId;
            } 
            else if (car.IsAI) 
            {
            }

            if (car.footballTeam == FootballTeam.Red) 
            {
                session.lastRedGoalerName = car.name;
            }
            else if (car.footballTeam == FootballTeam.Blue) 
            {
                session.lastBlueGoalerName = car.name;
            } 
            else 
            {
                Debug.Log("????");
            }
        }
        else
        {
            Debug.LogError("????");
        }

        if (session.IsReplay)
        {
            if (car != null)
                session.replayCamera.target = car.transform;
            session.lastBallHit = null;
        }

        yield break;
    }

    public override int GetMemSize()
    {
        return 8;
    }
}
