/*
 * Removes a ball by its session id: finds the first ball in session.allBalls with a matching
 * sessionId, drops it from the list and destroys its GameObject immediately. An unknown id is only
 * logged. Write and Read carry just BallId.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class DeleteBallAction : GameAction
{
    internal int BallId;

    public DeleteBallAction()
    {
        this.TypeId = 6;
    }

    public override void Write(BinaryWriter w)
    {
        base.Write(w);
        w.Write(this.BallId);
    }

    public override void Read(BinaryReader r)
    {
        base.Read(r);
        this.BallId = r.ReadInt32();
    }

    public override IEnumerator Apply(GameSession session)
    {
        NetworkBall ball = session.allBalls.Find((NetworkBall x) => x.sessionId == this.BallId);
        if (ball == null)
        {
            Debug.LogError("ball not found " + this.BallId);
            yield break;
        }
        session.allBalls.Remove(ball);
        UnityEngine.Object.DestroyImmediate(ball.gameObject);
        yield break;
    }

    public override int GetMemSize()
    {
        return 4;
    }
}
