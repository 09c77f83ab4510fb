/*
 * Records one snapshot of the ball (position, velocity, spin and wind flag) and plays it back by
 * moving the session's own ball frame by frame. Write and Read use the same field order after the
 * base fields, so a stream round-trips only when both sides keep that order. The static lastRuning
 * links consecutive snapshots: each Apply stops the previous snapshot's coroutine and then
 * animates from that snapshot, so motion starts from the previous recorded position.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class BallStateAction : GameAction
{
    internal Vector3 Position = default(Vector3);

    internal Vector3 Velocity = default(Vector3);

    internal Vector3 AngularVelocity = default(Vector3);

    internal bool WindActive;

    /// <summary>
    /// Shared by all instances: the snapshot whose Apply coroutine is currently moving the ball.
    /// One chain serves session.myBall.
    /// </summary>
    internal static BallStateAction lastRuning = null;

    internal static BallStateAction prev;

    /// <summary>
    /// Set by the next snapshot's Apply. The while loop in Apply checks it each frame and ends when
    /// it is true.
    /// </summary>
    internal bool stop;

    public BallStateAction()
    {
        this.TypeId = 2;
    }

    public override void Write(BinaryWriter w)
    {
        base.Write(w);
        w.Write(this.Position.x);
        w.Write(this.Position.y);
        w.Write(this.Position.z);
        w.Write(this.Velocity.x);
        w.Write(this.Velocity.y);
        w.Write(this.Velocity.z);
        w.Write(this.AngularVelocity.x);
        w.Write(this.AngularVelocity.y);
        w.Write(this.AngularVelocity.z);
        w.Write(this.WindActive);
    }

    public override void Read(BinaryReader r)
    {
        base.Read(r);
        this.Position.x = r.ReadSingle();
        this.Position.y = r.ReadSingle();
        this.Position.z = r.ReadSingle();
        this.Velocity.x = r.ReadSingle();
        this.Velocity.y = r.ReadSingle();
        this.Velocity.z = r.ReadSingle();
        this.AngularVelocity.x = r.ReadSingle();
        this.AngularVelocity.y = r.ReadSingle();
        this.AngularVelocity.z = r.ReadSingle();
        this.WindActive = r.ReadBoolean();
    }

    public override IEnumerator Apply(GameSession session)
    {
        if (lastRuning != null)
        {
            lastRuning.stop = true;
        }
        prev = lastRuning;
        lastRuning = this;
        if (prev == null)
        {
            // The first snapshot has nothing to animate from, so it only becomes prev for the next
            // one.
            yield break;
        }
        if (session.myBall == null)
        {
            Debug.LogError("No ball in session ");
        }
        else
        {
            Rigidbody rigid = session.myBall.GetComponent<Rigidbody>();
            // The speed label is truncated. A velocity of (3, 4, 0) has magnitude 5 and shows "5";
            // a magnitude of 5.9 also shows "5".
            int vel_int = (int)this.Velocity.magnitude;
            session.myBall.teamName1.text = vel_int.ToString();
            session.myBall.teamName2.text = vel_int.ToString();
            // Starts from the previous snapshot's position and clears the physics velocities, so
            // only the loop below moves the ball.
            session.myBall.transform.position = prev.Position;
            rigid.velocity = Vector3.zero;
            rigid.angularVelocity = Vector3.zero;
            if (session.IsReplay)
            {
                // The replay camera switches to the ball only once playback reaches the last
                // recorded ball hit.
                if (session.lastBallHit != null && this.Time >= session.lastBallHit.Time)
                {
                    if (session.replayCamera.target != session.myBall.transform)
                    {
                        session.replayCamera.target = session.myBall.transform;
                    }
                }
                if (this.WindActive && !session.myBall.Wind.activeSelf)
                {
                    session.myBall.Wind.SetActive(true);
                }
                else if (!this.WindActive && session.myBall.Wind.activeSelf)
                {
                    session.myBall.Wind.SetActive(false);
                }
            }
            // Half the spin rate, converted from radians to degrees by 57.29578. A spin of 2 rad/s
            // gives about 57.3 degrees per second.
            float angle = 0.5f * this.AngularVelocity.magnitude * 57.29578f;
            Vector3 offset = Vector3.zero;
            while (!this.stop)
            {
                // Ratio of frame time to physics step, clamped to 0..1. A 0.01 s frame with a 0.02
                // s step gives 0.5, so vel lies halfway between the two snapshot velocities. The
                // ratio is recomputed each frame and does not accumulate.
                float dt = Mathf.Clamp01(UnityEngine.Time.deltaTime / UnityEngine.Time.fixedDeltaTime);
                Vector3 a = this.Velocity - prev.Velocity;
                Vector3 vel = prev.Velocity + a * dt;
                offset = vel * UnityEngine.Time.deltaTime;
                session.myBall.transform.position += offset;
                session.myBall.transform.Rotate(this.AngularVelocity, angle * UnityEngine.Time.deltaTime, Space.World);
                yield return null;
            }
        }
        yield break;
    }

    public override int GetMemSize()
    {
        return 40;
    }
}
