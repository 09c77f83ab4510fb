/*
 * Synchronizes a physics ball over Photon. The owning client streams its level time, position,
 * velocity, hit stamp and network timestamp. Each remote copy sits on a ghost layer and takes the
 * received state unless that would overlap geometry. Static fields shared by all balls track the
 * newest hit, compared by unsigned network milliseconds. In Update, an owned ball that does not
 * hold the newest hit is steered after the ball that does, while the holder runs free physics. Car
 * collisions claim the hit, report it to GameSession and may score a saved goal, and FixedUpdate
 * drives the speed and face labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NetworkBall : Photon.MonoBehaviour {
    /// <summary>
    /// Seconds of measured delay at or above which the master ball triggers the high-delay warning;
    /// it is also the minimum spacing between warnings and the threshold of the lag guard in
    /// switchToBall.
    /// </summary>
    const float maxLag = 1.2f;

    /// <summary>
    /// Holds the sender's timeSinceLevelLoad from the last packet and is then advanced by deltaTime
    /// in Update, so CurrentServerTime minus state.serverTime is the time elapsed since that packet
    /// was stamped.
    /// </summary>
    float CurrentServerTime;

    /// <summary>
    /// The last two received snapshots; each read shifts state into prevState.
    /// </summary>
    State prevState;
    State state;
    MeshRenderer[] _renderers;

    /// <summary>
    /// One received snapshot: serverTime is the sender's level time, clientTime the local level
    /// time at receipt, and delay the measured network delay in seconds.
    /// </summary>
    internal class State {
        internal float serverTime;
        internal float clientTime;
        internal Vector3 pos;
        internal Vector3 vel;
        internal float delay;
    }

    /// <summary>
    /// Caches the child MeshRenderers on first use and queries again while the cache is null or
    /// empty.
    /// </summary>
    MeshRenderer[] renderers {
        get {
            if( _renderers == null || _renderers.Length == 0 ) {
                _renderers = GetComponentsInChildren<MeshRenderer>();
            }
            return _renderers;
        }
    }

    public float Delay;
    /// <summary>
    /// myLastHitBallTime is this client's latest hit stamp in PhotonNetwork milliseconds and is
    /// written into the stream of every ball this client owns; lastHitBallTime, lastBallHitted and
    /// the hit position and car are shared by all balls and describe the newest hit from any
    /// client.
    /// </summary>
    public static int myLastHitBallTime;
    public static int lastHitBallTime;
    public static NetworkBall lastBallHitted;
    public static Vector3 lastBallHitPos;
    public static GameObject lastCarHitBall;
    public float lastPhotonUpdateTime;

    /// <summary>
    /// The ball owned by the master client, set on each of its received packets; its Delay feeds
    /// the lag guard in switchToBall.
    /// </summary>
    static NetworkBall masterBall;

    /// <summary>
    /// Bit mask of the wall and ground layers, used by the overlap check and the steering raycast.
    /// </summary>
    int mask;
    int carBodyLayer;
    int goalLayer;
    int ghostLayer;
    int soccerBallLayer;
    int ballColliderLayer;

    static bool enableHitHistory = false;

    internal class NetworkBallHit {
        internal uint time;
        internal NetworkBall ball;
    }

    /// <summary>
    /// Hits appended only while enableHitHistory is set; Update averages their snapshots to predict
    /// a target position.
    /// </summary>
    internal static LinkedList<NetworkBallHit> hitHistory = new LinkedList<NetworkBallHit>();

    static bool disableOnLag = false;
    static bool extrapolateUsingDelay = false;

    Vector3 lastVel;
    [HideInInspector]
    public Vector3 goalHitPos;


    /// <summary>
    /// A local owner built lazily by Owner outside multiplayer.
    /// </summary>
    internal PhotonPlayer _owner = null;
    public UILabel teamName1;
    public UILabel teamName2;
    public Color teamColorGreen = Color.green;
    public Color teamColorRed = Color.red;
    public Color teamColorBlue = Color.blue;
    public Color glowColorGreen = Color.green;
    public Color glowColorRed = Color.red;
    public Color glowColorBlue = Color.blue;
    public MeshRenderer glow;
    public Projector shadow;
    internal int sessionId;
    public GameObject Wind;
    /// <summary>
    /// Recolors every trail under Wind, including inactive children.
    /// </summary>
    public void ChangeWindColor( Color newColor ) {
        var trails = Wind.GetComponentsInChildren<TrailRenderer>( true );
        foreach( var tr in trails ) {
            tr.material.color = newColor;
        }
    }
    /// <summary>
    /// Cancelling first makes repeated calls restart the three second timer instead of queuing
    /// several restores.
    /// </summary>
    public void backToNormal() {
        CancelInvoke( "_backToNormal" );
        Invoke( "_backToNormal", 3f );
    }
    /// <summary>
    /// Restores the glow, both labels and the trails to the green colors.
    /// </summary>
    public void _backToNormal() {
        glow.material.color = glowColorGreen;
        teamName1.color = teamColorGreen;
        teamName2.color = teamColorGreen;
        ChangeWindColor( teamColorGreen );
    }
    /// <summary>
    /// In multiplayer this is the Photon view's owner; otherwise it is one cached local player,
    /// built on first access with score and stats score zero and team Red.
    /// </summary>
    public PhotonPlayer Owner {
        get {
            if( GameSession.Instance.mode == GameSession.Mode.Multiplayer ) {
                return photonView.owner;
            } else {
                if( _owner == null ) {
                    _owner = new PhotonPlayer( true, 100, "offline" );
                    _owner.customProperties[ "score" ] = 0;
                    _owner.customProperties[ "stats_score" ] = 0;
                    _owner.customProperties[ "FootballTeam" ] = FootballTeam.Red;
                }
                return _owner;
            }
        }
    }

    void Awake() {
        mask = ( 1 << LayerMask.NameToLayer( "wall" ) ) | ( 1 << LayerMask.NameToLayer( "ground" ) );
        carBodyLayer = LayerMask.NameToLayer( "carbody" );
        goalLayer = LayerMask.NameToLayer( "goal" );
        ghostLayer = LayerMask.NameToLayer( "ghost" );
        soccerBallLayer = LayerMask.NameToLayer( "soccerball" );
        ballColliderLayer = LayerMask.NameToLayer( "BallCollider" );
        // The ghost layer ignores collisions with itself and with the soccer ball, car body,
        // BallCollider and Default layers, so remote copies placed on it do not push against those
        // bodies.
        Physics.IgnoreLayerCollision( ghostLayer, ghostLayer );
        Physics.IgnoreLayerCollision( soccerBallLayer, ghostLayer );
        Physics.IgnoreLayerCollision( carBodyLayer, ghostLayer );
        Physics.IgnoreLayerCollision( carBodyLayer, ghostLayer );
        Physics.IgnoreLayerCollision( ballColliderLayer, ghostLayer );
        Physics.IgnoreLayerCollision( 0, ghostLayer );
    }

    void OnDestroy() {
    }

    /// <summary>
    /// Zeroing the stamps lets the next hit with any nonzero stamp win the unsigned comparisons;
    /// ClearHits empties the history but keeps the stamps.
    /// </summary>
    public static void Reset() {
        myLastHitBallTime = 0;
        lastHitBallTime = 0;
        lastBallHitted = null;
    }

    public static void ClearHits() {
        lastBallHitted = null;
        hitHistory.Clear();
    }

    /// <summary>
    /// Only remote copies change: they move to the ghost layer and hide their shadow and Wind.
    /// </summary>
    void OnPhotonInstantiate( PhotonMessageInfo info ) {
        if( photonView.isMine ) return;
        gameObject.layer = ghostLayer;
        shadow.gameObject.SetActive( false );
        Wind.SetActive( false );
    }

    /// <summary>
    /// The reader must consume fields in the writer's order: level time, position, velocity, hit
    /// stamp, then network timestamp.
    /// </summary>
    private void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info ) {
        if( stream.isWriting ) {
            Vector3 pos = transform.position;
            Vector3 vel = rigidbody.velocity;
            // The sender's level time, read back as CurrentServerTime and State.serverTime.
            float t = Time.timeSinceLevelLoad;
            stream.Serialize( ref t );
            stream.Serialize( ref pos );
            stream.Serialize( ref vel );
            stream.Serialize( ref myLastHitBallTime );
            int time = PhotonNetwork.TimeInMilliSeconds;
            stream.Serialize( ref time );
            lastPhotonUpdateTime = Time.timeSinceLevelLoad;
            // Owned balls report no delay; only received copies measure it.
            Delay = 0;
        } else {
            // READ
            Vector3 pos = Vector3.zero;
            Vector3 vel = Vector3.zero;
            stream.Serialize( ref CurrentServerTime );
            stream.Serialize( ref pos );
            stream.Serialize( ref vel );
            int ballHitTime = 0;
            stream.Serialize( ref ballHitTime );
            prevState = state;
            state = new State { pos = pos, serverTime = CurrentServerTime, vel = vel, clientTime = Time.timeSinceLevelLoad };
            // The unsigned comparison keeps ordering across the sign flip of PhotonNetwork's
            // millisecond clock: a stamp of -5 reads as 4294967291 and beats 1000.
            if( (uint)ballHitTime > (uint)lastHitBallTime ) {
                lastBallHitted = this;
                lastHitBallTime = ballHitTime;

                if( enableHitHistory ) {
                    hitHistory.AddLast( new NetworkBallHit { ball = this, time = (uint)ballHitTime } );
                }

                // Starts the four second speed display on the local ball unless one is already
                // running.
                if( GameSession.Instance != null && GameSession.Instance.myBall != null && GameSession.Instance.myBall.showSpeedFor <= 0 ) {
                    GameSession.Instance.myBall.showSpeedFor = 4f;
                }
            }
            lastPhotonUpdateTime = Time.timeSinceLevelLoad;

            ////
            // Put outside walls
            bool overlaps = Physics.CheckSphere( pos, transform.localScale.z * .15f, ( 1 << carBodyLayer ) | ( 1 << goalLayer ) | mask );
            // The overlap radius is 0.15 of the z scale, for example 0.6 for a scale of 4. When
            // the received position touches a car body, goal, wall or ground, the transform and
            // velocity are left as they are, though the snapshot is still stored in state.
            if( !overlaps ) {
                transform.position = pos;
                if( rigidbody != null ) { rigidbody.velocity = vel; }
            }
            // calculate delay
            int time = 0;
            // The timestamp is read last, matching the writer's order.
            stream.Serialize( ref time );
            // Unsigned subtraction gives the elapsed milliseconds even across the clock's sign
            // flip: now 12500 and sent 12100 give 0.4 s.
            Delay = ( (uint)PhotonNetwork.TimeInMilliSeconds - (uint)time ) * .001f;
            state.delay = Delay;

            // Only the master client's ball drives the warning, which shows at most once per
            // maxLag seconds.
            if( photonView.owner == PhotonNetwork.masterClient ) {
                masterBall = this;
                if( Delay >= maxLag && Time.timeSinceLevelLoad - lastConnectionLostMessageTime >= maxLag ) {
                    GuiManager.ShowHighDelay();
                    lastConnectionLostMessageTime = Time.timeSinceLevelLoad;
                }
            }
        }
    }

    /// <summary>
    /// Linear search of GameSession's ball list by Photon owner; returns null when no ball matches.
    /// </summary>
    static NetworkBall Get( PhotonPlayer player ) {
        for( int i = 0; i < GameSession.Instance.allBalls.Count; i++ ) {
            if( GameSession.Instance.allBalls[ i ].photonView.owner == player ) return GameSession.Instance.allBalls[ i ];
        }
        return null;
    }

    float lastSide = 0;
    float showSpeedFor;
    int lastVel_int;
    /// <summary>
    /// While showSpeedFor counts down in fixed steps, the labels show the integer speed and are
    /// rewritten only when it changes.
    /// </summary>
    void FixedUpdate() {
        if( showSpeedFor > 0f ) {
            showSpeedFor -= Time.fixedDeltaTime;
            int vel_int = (int)rigidbody.velocity.magnitude;
            if( lastVel_int != vel_int ) {
                teamName1.text = vel_int.ToString();
                teamName2.text = vel_int.ToString();
                lastVel_int = vel_int;
            }
            // Clearing lastSide forces the face labels to be redrawn on the next step.
            if( showSpeedFor < 0f ) {
                lastSide = 0f;
            }
        } else {
            // Signed distance along CenterSpawn's forward axis; the labels change only when its
            // sign flips or lastSide is zero, so a side of 3 gives :( on teamName1 and :) on
            // teamName2.
            float side = Vector3.Dot( transform.position - FootballGameController.Instance.CenterSpawn.position, FootballGameController.Instance.CenterSpawn.forward );
            if( lastSide == 0 || Mathf.Sign( side ) != Mathf.Sign( lastSide ) ) {
                teamName1.text = ( side > 0 ) ? ":(" : ":)";
                teamName2.text = ( side > 0 ) ? ":)" : ":(";
                lastSide = side;
            }
        }
    }

    /// <summary>
    /// Past the lag guard, every call stamps myLastHitBallTime, so the next owned packet carries
    /// it. The ball takes the last-hit role always when offline, and in multiplayer only if the
    /// stamp is newer in unsigned order than lastHitBallTime.
    /// </summary>
    static void switchToBall( NetworkBall ball, bool showSpeed = true ) {
        // When disableOnLag is set and the master ball's delay exceeds maxLag, the hit is ignored
        // entirely.
        if( disableOnLag && masterBall != null && masterBall.Delay > maxLag ) return;
        myLastHitBallTime = PhotonNetwork.TimeInMilliSeconds;
        if( GameSession.Instance.mode != GameSession.Mode.Multiplayer || (uint)myLastHitBallTime > (uint)lastHitBallTime ) {
            lastBallHitted = ball;
            lastHitBallTime = PhotonNetwork.TimeInMilliSeconds;

            if( enableHitHistory ) {
                hitHistory.AddLast( new NetworkBallHit { ball = lastBallHitted, time = (uint)lastHitBallTime } );
            }

            if( showSpeed && GameSession.Instance.myBall.showSpeedFor <= 0 ) {
                GameSession.Instance.myBall.showSpeedFor = 4f;
            }
        }
    }

    internal class BallHit {
        public NetworkBall ball;
        public float time;
    }

    /// <summary>
    /// Visible balls sit on the soccer ball layer with their renderers on; hidden ones go to the
    /// ghost layer with renderers, labels, glow, shadow and Wind off. Exceptions are logged, not
    /// thrown.
    /// </summary>
    public void SetVisible( bool visible ) {
        try {
            if( visible ) {
                MeshRenderer[] rs = renderers;
                if( rs != null && rs.Length > 0 ) {
                    foreach( MeshRenderer r in rs ) {
                        r.enabled = true;
                    }
                }
                gameObject.layer = soccerBallLayer;
            } else {
                MeshRenderer[] rs = renderers;
                if( rs != null && rs.Length > 0 ) {
                    foreach( MeshRenderer r in rs ) {
                        r.enabled = false;
                    }
                }
                gameObject.layer = ghostLayer;
                if( shadow ) { shadow.gameObject.SetActive( false ); }
                // Showing the ball does not reactivate Wind here.
                Wind.SetActive( false );
            }
            teamName1.gameObject.SetActive( visible );
            teamName2.gameObject.SetActive( visible );
            glow.gameObject.SetActive( visible );
            if( shadow ) shadow.gameObject.SetActive( visible );
        } catch( Exception err ) {
            Debug.LogException( err );
        }
    }

    /// <summary>
    /// Seconds left in the boost-collider window; OnCollisionEnter sets it to 1 and Update counts
    /// it down.
    /// </summary>
    float dampFor = -1;


    void Update() {
        if( photonView.isMine ) {
            // Kept each frame as the pre-collision velocity that checkSaveGoalState compares with
            // the velocity after the bounce.
            lastVel = rigidbody.velocity;
        }
        if( PhotonNetwork.isMasterClient && photonView.isMine ) {
            // When no ball holds the hit, or the holder has sent nothing for over a second, this
            // master-owned ball claims it without the speed display; refreshing the timestamp
            // stops the claim from repeating every frame.
            if( lastBallHitted == null || ( Time.timeSinceLevelLoad - lastBallHitted.lastPhotonUpdateTime > 1f ) ) {
                switchToBall( this, false );
                lastBallHitted.lastPhotonUpdateTime = Time.timeSinceLevelLoad;
            }
        }
        CurrentServerTime += Time.deltaTime;
        
        // Remote copies stop here; everything below steers owned balls.
        if( !photonView.isMine ) return;

        float extrapolateBy = 0;
        dampFor -= Time.deltaTime;
        float damping = dampFor <= 0 ? 1f : 100f;


        // The ball holding the newest hit runs plain physics, and every other owned ball follows
        // it.
        if( lastBallHitted == null || lastBallHitted == this ) {
            rigidbody.drag = PhysicsDrag;
            return;
        }


        rigidbody.drag = PhysicsDrag;


        Vector3 newVel;
        if( enableHitHistory ) {
            var it = hitHistory.First;

            // delete old
            while( it != null ) {
                var ev = it.Value;
                // Drops entries more than 1 ms older than the newest hit, and entries stamped
                // after it, whose negative difference wraps to a large unsigned value. With
                // lastHitBallTime 5000, an entry at 4999 stays and one at 4998 goes; removal stops
                // at the first kept entry.
                if( (uint)( lastHitBallTime - (int)ev.time ) > 1 ) {
                    hitHistory.Remove( it );
                    it = hitHistory.First;
                } else {
                    break;
                }
            }

            float extrapolateTime = 0;
            prdSrvPos = Vector3.zero;
            newVel = Vector3.zero;

            // Averages the time since each recorded ball's last snapshot, then averages their
            // snapshots extrapolated linearly by that time.
            for( it = hitHistory.First; it != null; it = it.Next ) {
                var ev = it.Value;
                extrapolateTime += ev.ball.CurrentServerTime - ev.ball.state.serverTime;
            }
            extrapolateTime /= hitHistory.Count;

            for( it = hitHistory.First; it != null; it = it.Next ) {
                var ev = it.Value;
                prdSrvPos += ev.ball.state.pos + ev.ball.state.vel * extrapolateTime;
            }
            prdSrvPos /= hitHistory.Count;
            newVel = rigidbody.position + rigidbody.velocity * Time.deltaTime;
        } else {
            // predict position on the server
            if( extrapolateUsingDelay ) {
                // The extrapolation time is the time since the leader's last packet, plus its
                // measured delay when extrapolateUsingDelay is set.
                extrapolateBy = ( lastBallHitted.CurrentServerTime - lastBallHitted.state.serverTime ) + lastBallHitted.state.delay;
            } else {
                extrapolateBy = lastBallHitted.CurrentServerTime - lastBallHitted.state.serverTime;
            }
            prdSrvPos = predictPos( lastBallHitted.state, extrapolateBy );
            newVel = rigidbody.position + rigidbody.velocity * Time.deltaTime;


            // The steering below uses the leader's current transform position as the target and
            // this rigidbody's position as the origin, as assigned here.
            prdSrvPos = lastBallHitted.transform.position;
            newVel = rigidbody.position;
        }




        // we hit another ball, it hit us back
        Vector3 vel = ( prdSrvPos - newVel + lastBallHitted.rigidbody.velocity );
        // The velocity is the offset to the target plus the leader's velocity: a target at
        // (10,0,0), own position (8,0,0) and leader velocity (5,0,0) give (7,0,0), closing the gap
        // while matching the leader.
        float vel_magn = vel.magnitude;

        // More than 5 units from the target, a ray of the velocity's length checks walls and
        // ground. If it is blocked, the hit point is kept for the gizmo and the velocity is
        // untouched; otherwise the ball slerps toward the target and copies the leader's velocity.
        if( ( prdSrvPos - transform.position ).magnitude > 5 ) {
            RaycastHit hit;
            if( Physics.Raycast( transform.position, vel.normalized, out hit, vel_magn, mask ) ) {
                wallCollisionPoint = hit.point;
            } else {
                wallCollisionPoint = Vector3.zero;
                transform.position = Vector3.Slerp( transform.position, prdSrvPos, Time.deltaTime * 2 );
                rigidbody.velocity = lastBallHitted.rigidbody.velocity;
            }
        } else {
            // Within 5 units the velocity is set directly each frame.
            rigidbody.velocity = vel;
        }
    }
    public float SyncDrag = 0.5f;
    /// <summary>
    /// Drag applied in Update to owned balls, whether they lead or follow.
    /// </summary>
    public float PhysicsDrag = 0.1f;
    private Vector3 prdSrvPos;
    private Vector3 wallCollisionPoint;

    /// <summary>
    /// Counts a saved goal when the pre-collision velocity (lastVel) and the current velocity are
    /// both at least 5, a 50-unit ray along the old direction hits a goal, and one along the new
    /// direction does not. Only the local team's own goal counts: Red players defend RedGoal.
    /// </summary>
    private void checkSaveGoalState( Vector3 col_normal ) {
        Vector3 pVel = lastVel;
        if( pVel.magnitude < 5 ) return;
        Vector3 pVelN = pVel.normalized;

        Vector3 nVel = rigidbody.velocity;
        if( nVel.magnitude < 5 ) return;
        Vector3 nVelN = nVel.normalized;

        Debug.DrawLine( transform.position, transform.position + Vector3.up, Color.red, 5 );
        Debug.DrawLine( transform.position, transform.position + pVelN * 50, Color.red, 5 );

        RaycastHit outHit;
        RaycastHit outHit2;
        bool hit_pOut = Physics.Raycast( transform.position, pVelN, out outHit, 50, 1 << goalLayer );
        bool hit_pIn = Physics.Raycast( transform.position, nVelN, out outHit2, 50, 1 << goalLayer );

        if( hit_pOut && !hit_pIn ) {
            // saved goal
            var go = outHit.collider.gameObject;

            var col0 = GameSession.Instance.myTeam == FootballTeam.Red ? FootballGoal.RedGoal : FootballGoal.BlueGoal;

            if( go == col0.gameObject ) {
                var carControl = RelayGUIInput.instance.CarObject.GetComponent<CarControl>();
                // Grounded defaults to true when the car has no CarControl.
                bool isgrounded = true;
                if( carControl != null ) {
                    isgrounded = carControl.grounded;
                }
                // Records the save, shows the style message and adds the save score to both the
                // stats and the session.
                GameData.SaveGoal( transform.position, pVelN,(int) col0.Team, isgrounded );
                GameSession.Instance.styleGui.Set( "SaveGoal", "goalsaved" );
                InitializeMultiplayerTimeTrialMode.AddMyStatsScore( ScoreConfig.Football_Save_Goal );
                if( GameSession.Instance != null ) {
                    GameSession.Instance.SaveGoalPoints += ScoreConfig.Football_Save_Goal;
                }
            }
        }
    }

    /// <summary>
    /// Level time of the last high-delay warning, shared by all balls.
    /// </summary>
    static float lastConnectionLostMessageTime = 0f;

    /// <summary>
    /// For an owned ball, contact with the local player's car can claim the hit and test for a
    /// save, while other car bodies open the boost-collider window. Remote balls act only outside
    /// multiplayer and report car hits only for teleported cars.
    /// </summary>
    private void OnCollisionEnter( Collision col ) {
        if( photonView == null ) return;
        if( photonView.isMine ) {
            if( RelayGUIInput.instance.CarObject == col.gameObject.transform.root.gameObject ) {
                float pushForce = col.relativeVelocity.magnitude;
                // A positive dot of the car's velocity and the relative velocity marks a front
                // hit.
                float dot = Vector3.Dot( col.rigidbody.velocity, col.relativeVelocity );
                if( dot > 0 ) {//we collided at the front 
                    lastBallHitPos = transform.position;
                    switchToBall( this, true );
                }

                checkSaveGoalState( col.contacts[ 0 ].normal );
            } else
                if( col.gameObject.transform.root.gameObject.layer == carBodyLayer ) {
                // boost collider damping
                dampFor = 1;
            }

            // Every car-body contact is reported with the car's session id and the ball's velocity
            // after contact.
            if( col.gameObject.transform.root.gameObject.layer == carBodyLayer ) {
                NetworkRigidbody nrb = col.gameObject.transform.root.gameObject.GetComponent<NetworkRigidbody>();
                GameSession.Instance.BallHit( nrb.sessionId, rigidbody.velocity );
            }
        } else {
            if( GameSession.Instance.mode != GameSession.Mode.Multiplayer ) {
                if( col.gameObject.transform.root.gameObject.layer == carBodyLayer ) {
                    float pushForce = col.relativeVelocity.magnitude;
                    float dot = Vector3.Dot( col.rigidbody.velocity, col.relativeVelocity );
                    if( dot > 0 ) {//we collided at the front 
                        lastBallHitPos = transform.position;
                        lastCarHitBall = col.gameObject.transform.root.gameObject;
                        switchToBall( this, true );
                    }
                }

                if( col.gameObject.transform.root.gameObject.layer == carBodyLayer ) {
                    NetworkRigidbody nrb = col.gameObject.transform.root.gameObject.GetComponent<NetworkRigidbody>();
                    // Here the hit is reported only for cars whose NetworkRigidbody is flagged
                    // teleported.
                    if( nrb.teleported ) {
                        GameSession.Instance.BallHit( nrb.sessionId, rigidbody.velocity );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Beyond 5 s the prediction is linear. Otherwise it steps at most 0.05 s at a time and scales
    /// the velocity by VelPredictionDamping after each step: t 0.1 s, speed 10 and damping 0.9 move
    /// 0.5 then 0.45, for 0.95 units in all.
    /// </summary>
    Vector3 predictPos( State state, float t ) {
        if( t > 5f ) {
            return state.pos + state.vel * t;
        }

        float time = 0;
        Vector3 futurePos = state.pos;
        Vector3 futureVel = state.vel;
        while( time < t ) {
            float dt = Mathf.Min( t - time, .05f );
            futurePos += futureVel * dt;
            futureVel *= VelPredictionDamping;
            time += dt;
        }

        return futurePos;
    }
    /// <summary>
    /// Per-step velocity factor in predictPos; a value of 1 gives linear motion.
    /// </summary>
    public float VelPredictionDamping = .9f;

    /// <summary>
    /// In play mode only, spheres show ownership and whether the ball holds the newest hit; owned
    /// balls also show the steering target (yellow) and the blocking wall point (red).
    /// </summary>
    void OnDrawGizmos() {
        if( !Application.isPlaying ) {
            return;
        }
        if( photonView == null ) return;
        float ballRadius = 1;
        if( photonView.isMine ) {
            if( this == lastBallHitted ) {
                Gizmos.color = mineActive;
                Gizmos.DrawSphere( transform.position, ballRadius );
            } else {
                Gizmos.color = mineNonActive;
                Gizmos.DrawSphere( transform.position, ballRadius );
            }
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere( prdSrvPos, ballRadius * .3f );
            Gizmos.color = Color.red;
            Gizmos.DrawSphere( wallCollisionPoint, ballRadius * .31f );
        } else {
            if( this == lastBallHitted ) {
                Gizmos.color = notMineActive;
                Gizmos.DrawSphere( transform.position, ballRadius );
            } else {
                Gizmos.color = notMineNotActive;
                Gizmos.DrawSphere( transform.position, ballRadius );
            }
        }

    }
    /// <summary>
    /// Owned balls draw at alpha 150 and remote ones at 50; green or red marks the ball holding the
    /// newest hit.
    /// </summary>
    Color32 mineActive = new Color32( (byte)0, (byte)255, (byte)0, (byte)150 );
    Color32 mineNonActive = new Color32( (byte)255, (byte)255, (byte)255, (byte)150 );
    Color32 notMineActive = new Color32( (byte)255, (byte)0, (byte)0, (byte)50 );
    Color32 notMineNotActive = new Color32( (byte)255, (byte)255, (byte)255, (byte)50 );
}
