/*
 * Applies a replayable game action for a car touching the ball. Write and Read stream the base
 * fields followed by the car id. Apply runs as a coroutine that finds the hitting car by session
 * id, then recolors the ball's glow, team labels and wind to that car's team. It also counts the
 * car's hits and aerial hits and records the car as the last hitter. In replay it points the
 * camera at the ball and passes Vel to the running ball state. In live play it stores itself as
 * the session's last ball hit.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

public class BallHitAction : GameAction
{
    internal int CarId;
    internal Vector3 Vel;
    public BallHitAction()
    {
        TypeId = 1;
    }
    public override void Write(BinaryWriter w)
    {
        // Base fields go first in both Write and Read, so the two must keep the same field order.
        base.Write(w);
        w.Write(CarId);
    }
    public override void Read(BinaryReader r)
    {
        base.Read(r);
        CarId = r.ReadInt32();
    }
    public override IEnumerator Apply(GameSession session)
    {
        // Find returns null when no car has this session id. The recoloring and hit counters are
        // then skipped, but lastCarHitObj is still set, to null.
        NetworkRigidbody car = session.cars.Find(delegate(NetworkRigidbody x) { return x.sessionId == CarId; });
        if (car != null && session.myBall != null)
        {

            if (car.footballTeam == FootballTeam.Red)
            {
                session.myBall.glow.material.color = session.myBall.glowColorRed;
                session.myBall.teamName1.color = session.myBall.teamColorRed;
                session.myBall.teamName2.color = session.myBall.teamColorRed;
                session.myBall.ChangeWindColor(session.myBall.teamColorRed);
                session.myBall.SendMessage("backToNormal", SendMessageOptions.DontRequireReceiver);
            }
            else if (car.footballTeam == FootballTeam.Blue)
            {
                session.myBall.glow.material.color = session.myBall.glowColorBlue;
                session.myBall.teamName1.color = session.myBall.teamColorBlue;
                session.myBall.teamName2.color = session.myBall.teamColorBlue;
                session.myBall.ChangeWindColor(session.myBall.teamColorBlue);
                session.myBall.SendMessage("backToNormal", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                // Any team other than Red or Blue gets green, and backToNormal is not sent.
                session.myBall.glow.material.color = session.myBall.glowColorGreen;
                session.myBall.teamName1.color = session.myBall.teamColorGreen;
                session.myBall.teamName2.color = session.myBall.teamColorGreen;
                session.myBall.ChangeWindColor(session.myBall.teamColorGreen);
            }
            car.hitBallCount++;
            // A hit counts as aerial when the car's control reports it is not grounded.
            if (!car.carControl.grounded)
            {
                car.aerialHitBallCount++;
            }
        }
        session.lastCarHitObj = car;

        if (session.IsReplay)
        {
            // The camera switches to the ball only once this action's Time is at or past the
            // stored last hit's Time.
            if (session.lastBallHit != null && Time >= session.lastBallHit.Time)
            {
                session.replayCamera.target = session.myBall.transform;
            }
            if (BallStateAction.lastRuning != null)
            {
                BallStateAction.lastRuning.Velocity = this.Vel;
            }
        }
        else
        {
            session.lastBallHit = this;
        }
        // Nothing is awaited, so the coroutine finishes in a single step.
        yield break;
    }
}
