/*
 * Spawns a soccer ball from the SoccerBall resource and wires it into the session. It becomes
 * either a live networked ball carrying ViewId, or a replay ball with its PhotonView removed and
 * physics switched off. Only the ball flagged Mine becomes session.myBall, which BallStateAction
 * moves; other balls are hidden. The spawned object is kept in CreatedBall so that CachedApply can
 * clone it instead of loading and configuring it again.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class CreateBallAction : GameAction
{
    /// <summary>
    /// Owner and CreatedBall are not written by Write, so a deserialized action has them null until
    /// they are set.
    /// </summary>
    public PhotonPlayer Owner;

    public bool Mine;

    public int BallId;

    public int ViewId;

    public GameObject CreatedBall;

    public CreateBallAction()
    {
        this.TypeId = 4;
    }

    public override void Write(BinaryWriter w)
    {
        base.Write(w);
        w.Write(this.Mine);
        w.Write(this.BallId);
        w.Write(this.ViewId);
    }

    public override void Read(BinaryReader r)
    {
        base.Read(r);
        this.Mine = r.ReadBoolean();
        this.BallId = r.ReadInt32();
        this.ViewId = r.ReadInt32();
    }

    public override IEnumerator Apply(GameSession session)
    {
        GameObject prefab = Resources.Load<GameObject>("SoccerBall");
        PhotonView view = prefab.GetPhotonView();
        // The prefab asset itself is changed before Instantiate, so the clone is created with
        // these settings. In replay, enableRegister is turned back on right after instantiation.
        if (view != null)
        {
            if (session.IsReplay)
            {
                view.enableRegister = false;
            }
            else
            {
                view.viewID = this.ViewId;
            }
        }
        GameObject football = UnityEngine.Object.Instantiate(prefab) as GameObject;
        PhotonView photonView = football.GetPhotonView();
        if (session.IsReplay)
        {
            if (view)
            {
                view.enableRegister = true;
            }
            if (photonView)
            {
                // The view id is set to -1 before the component is destroyed, so the replay copy
                // keeps no PhotonView.
                photonView.viewID = -1;
                UnityEngine.Object.DestroyImmediate(photonView);
            }
        }
        else if (photonView)
        {
            photonView.viewID = this.ViewId;
        }
        AmplifyMotionEffectBase.TryRegister(football, true, true);
        if (football != null)
        {
            football.name = "SoccerBall";
            NetworkBall ball = football.GetComponent<NetworkBall>();
            ball.sessionId = this.BallId;
            if (this.Owner != null)
            {
                ball._owner = this.Owner;
            }
            session.allBalls.Add(ball);
            if (session.IsReplay)
            {
                PhotonView replayView = football.GetPhotonView();
                if (replayView)
                {
                    replayView.viewID = -1;
                    UnityEngine.Object.DestroyImmediate(replayView);
                }
                // In replay, the ball script is disabled, and for the own ball the collider and
                // gravity are switched off too, so only BallStateAction positions it.
                ball.enabled = false;
                if (this.Mine)
                {
                    session.myBall = ball;
                    session.myBall.SetVisible(true);
                    session.myBall.GetComponent<Collider>().enabled = false;
                    session.myBall.GetComponent<Rigidbody>().useGravity = false;
                }
                else
                {
                    ball.SetVisible(false);
                    ball.shadow.gameObject.SetActive(false);
                    ball.Wind.SetActive(false);
                    // Other players' replay balls lose their Rigidbody entirely and stay hidden,
                    // along with their shadow and wind.
                    UnityEngine.Object.Destroy(ball.GetComponent<Rigidbody>());
                }
            }
            else
            {
                football.GetPhotonView().viewID = this.ViewId;
                if (this.Mine)
                {
                    session.myBall = ball;
                }
                else
                {
                    ball.SetVisible(false);
                    ball.shadow.gameObject.SetActive(false);
                    ball.Wind.SetActive(false);
                }
            }
            this.CreatedBall = football;
            if (!session.IsReplay)
            {
                // SingleBFG mode hides even the own ball. In other live modes, the BFG GUI is
                // hidden if its manager exists.
                if (session.mode == GameSession.Mode.SingleBFG)
                {
                    ball.SetVisible(false);
                }
                else if (BFGManager.Instance != null)
                {
                    BFGManager.Instance.HideGUI();
                }
            }
        }
        else
        {
            Debug.LogError("ball is null");
        }
        // Replay balls and other players' live balls get DontGoThroughThings, SoccerBallBouncer
        // and AudioSource disabled. These components stay enabled only on the own live ball.
        if (session.IsReplay || !this.Mine)
        {
            DontGoThroughThings c1 = football.GetComponent<DontGoThroughThings>();
            if (c1)
            {
                c1.enabled = false;
            }
            SoccerBallBouncer c2 = football.GetComponent<SoccerBallBouncer>();
            if (c2)
            {
                c2.enabled = false;
            }
            AudioSource c3 = football.GetComponent<AudioSource>();
            if (c3)
            {
                c3.enabled = false;
            }
        }
        yield break;
    }

    public override IEnumerator CachedApply(GameSession session)
    {
        // The first call runs the full Apply, which fills CreatedBall; later calls clone that
        // object.
        if (this.CreatedBall == null)
        {
            yield return session.StartCoroutine(Apply(session));
        }
        else if (this.Mine)
        {
            PhotonView photonView = CreatedBall.GetPhotonView();
            if (photonView)
            {
                // Registration is turned off on the cached ball's view before cloning and is not
                // turned back on here.
                photonView.enableRegister = false;
            }
            GameObject ball = UnityEngine.Object.Instantiate(CreatedBall) as GameObject;
            session.myBall = ball.GetComponent<NetworkBall>();
            session.myBall.SetVisible(true);
            session.myBall.enabled = false;
            session.myBall.GetComponent<Collider>().enabled = false;
            session.myBall.GetComponent<Rigidbody>().useGravity = false;
            PhotonView cloneView = ball.GetPhotonView();
            if (cloneView)
            {
                cloneView.viewID = -1;
                UnityEngine.Object.DestroyImmediate(cloneView);
            }
            // The clone also gets no interpolation and discrete collision detection, on top of the
            // replay settings above.
            session.myBall.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.None;
            session.myBall.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Discrete;
            session.allBalls.Add(session.myBall);
        }
    }
}
