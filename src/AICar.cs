using UnityEngine;
using System.Collections;

/// <summary>
/// AI driver for a car in the football game.
/// Depending on its role it follows a cubic bezier path towards the ball
/// or its own goal, and jumps to hit the ball harder.
/// </summary>
public class AICar : global::AIBehaviour
{
    /// <summary>
    /// This nested enum hides the global behaviour class by name, which is why the base class is
    /// written with global::.
    /// </summary>
    public enum AIBehaviour
    {
        None = 0,
        Attacker,
        Defencer,
        GoalSaver
    };
    class AICarParams
    {
        public float angle;
        public float motor;
        public float steering;
        public float brake;
        public float handbrake;
    };

    /// <summary>
    /// Picks the path calculation run each Update. None computes no path, so curveStep keeps its
    /// last value.
    /// </summary>
    public AIBehaviour behavior;
    private GameSession session;
    float timeStuck;
    AICarParams aiParams = new AICarParams();
    CarControl carControl;
    NetworkRigidbody networkRigid;
    CubicBezierCurve followCurve = new CubicBezierCurve();
    Vector3 curveStep;
    Vector3 curveTarget;
    /// <summary>
    /// Approach points are offset this far from the ball centre along the approach direction.
    /// </summary>
    public float ballRadius = 2.4f ;
    Vector3 carBallVec;
    Vector3 carBallDir;
    Vector3 ballGoalVec;
    Vector3 ballGoalDir;
    Vector3 carGoalVec;
    Vector3 carGoalDir;
    Vector3 carVel;
    bool shouldGoBehindBall;
    float maxMotor = 1f;
    float elapsed;
    float lastJumpTime;
    float lastPauseTime;

    public int CurveSeqmentsCount = 20;

    int soccerballLayer;

    private void Awake()
    {
        // The base Awake must run so that this car is registered in the shared list.
        base.Awake();
        soccerballLayer = LayerMask.NameToLayer("soccerball");
    }

    // Use this for initialization
    private void Start()
    {
        base.Start();
        session = GameSession.Instance;
        carControl = GetComponent<CarControl>();
        networkRigid = GetComponent<NetworkRigidbody>();
        Push("followPath");
    }

    /// <summary>
    /// Analog To human car control.
    /// it calculate the best input value to help car reach  a specific 
    /// point
    /// </summary>
    /// <param name="pos">a specific target the car should reach</param>
    void calculateAIParams(Vector3 pos)
    {
        //find out the relative location of target compare to current car's location
        Vector3 carTarget = (pos - transform.position).normalized;

        //determine the angle
        float angle = MathHelper.GetAngle(transform.forward, carTarget, transform.up);

        aiParams.angle = angle;
        float a = 1;
        float d = 1;
        // Throttle eases off as the turn gets sharper. With steerMax 30 and angle 15, a = 1 - 0.5
        // = 0.5; the clamp keeps it at least 0.4.
        a = Mathf.Clamp(1f - Mathf.Clamp01(Mathf.Abs(aiParams.angle) / carControl.steerMax), 0.4f, 1f);
        aiParams.steering = angle / carControl.steerMax;
        
        // Motor is only assigned at the end of this method, so brake comes from the previous
        // call's motor. A previous motor of 0.4 gives brake 0.6.
        aiParams.brake = 1f- aiParams.motor;


        // Beyond 10 degrees of heading error the handbrake is applied, and above speed 10 throttle
        // is cut to zero.
        if (Mathf.Abs(angle) > 10)
        {
            aiParams.handbrake = 1f;
            if (carVel.magnitude > 10)
            {
                d = 0;

            }
        }
        else
        {
            aiParams.handbrake = 0;
        }

        


        // maxMotor is 1 normally; the attacker drops it to 0.5 while shadowing the ball.
        aiParams.motor = Mathf.Min(a * d, maxMotor);
    }

    /// <summary>
    /// Input to car object , every car should has the same input system
    /// </summary>
    /// <param name="motor"></param>
    /// <param name="brake"></param>
    /// <param name="steering"></param>
    /// <param name="handbrake"></param>
    internal void applyInput(float motor, float brake, float steering, float handbrake)
    {
        carControl.motorInput = motor;
        carControl.brakeInput = brake;
        carControl.steerInput = steering;
        carControl.handbrakeInput = handbrake;
    }

    /// <summary>
    /// Declare simple function , so that it easy to create the path of behaviours
    /// </summary>
    IEnumerator waitGameStart()
    {
        // Waits for the countdown first, then for the ball to exist; later steps read
        // session.myBall every frame.
        while (!session.goCounterDone)
        {
            yield return null;
        }

        while (session.myBall == null)
        {
            yield return null;
        }
    }


    /// <summary>
    /// jumping
    /// </summary>
    /// <param name="period"></param>
    /// <returns></returns>
    IEnumerator strongJump(float period)
    {

        applyInput(0, 0f, 0f, 0);
        session.Jump(networkRigid.sessionId, new Vector3(0, 30000f, 0), new Vector3(1000f, 0, 0));
        // Wait pushes a wait node above this one. This node ends on the MoveNext after that node
        // pops, so the car coasts with zero input for the period.
        yield return Wait(period);
    }
    IEnumerator lightJump(float period)
    {
        applyInput(0, 0f, 0f, 0);
        session.Jump(networkRigid.sessionId, new Vector3(0, 10000f, 0), new Vector3(100f, 0, 0));
        yield return Wait(period);
    }
    IEnumerator pauseInputFor(float period)
    {
        // Full throttle with the handbrake held.
        applyInput(1, 0f, 0, 1);
        yield return Wait(period);
    }
    IEnumerator brake(float period)
    {
        applyInput(0, 1f, 0f, 1);
        yield return Wait(period);
    }
    IEnumerator moveForward(float steering)
    {
        applyInput(1, 0, steering, 0);
        yield return Wait(1);
    }
    IEnumerator moveBackward(float steering)
    {
        applyInput(-.5f, 0, steering, 0);
        yield return Wait(1);
    }

    IEnumerator followPath()
    {
        //wait for game start
        yield return Push("waitGameStart");

        while (true)
        {
            calculateAIParams(curveStep);
            Vector3 target = curveStep;
            float dotProd = Vector3.Dot(target - transform.position, transform.forward);

            // The step point must lie ahead of the car by more than 0.5 along its forward axis;
            // otherwise the car reverses until it faces the point.
            if (dotProd > 0.5f)
            {

                //break to avoid knocking into ball,but not useful right now
                if (carBallVec.magnitude< 5  && carVel.magnitude>10)
                {
                    yield return Push("brake", 0.5f);
                }
                  
                
                if (Mathf.Abs(aiParams.angle) < 10)
                {
                    applyInput(aiParams.motor, aiParams.brake, aiParams.steering, aiParams.handbrake);

                }
                else
                {
                    //let the car break first 
                    applyInput(aiParams.motor, aiParams.brake, aiParams.steering, aiParams.handbrake);

                }

                // After 1.5 s of throttle at low speed, the car backs up for one second with the
                // steering mirrored. Respawn only happens at 3 s.
                if (timeStuck> 1.5f)
                {
                    yield return Push("moveBackward", -aiParams.steering);
                }
            }
            else
            {
                //reverse till right target
                yield return Push("reverseTillMatchTarget");
            }


            // One loop pass per frame.
            yield return null;

        }
    }

    IEnumerator defend()
    {
        //wait for game start
        yield return Push("waitGameStart");

        while (true)
        {
            calculateAIParams(curveStep);
            Vector3 target = curveStep;
            float dotProd = Vector3.Dot(target - transform.position, transform.forward);

            if (dotProd > 0.5f)
            {

                //break to avoid knocking into ball,but not useful right now
                if (carBallVec.magnitude < 5 && carVel.magnitude > 10)
                {
                    yield return Push("brake", 0.5f);
                }


                if (Mathf.Abs(aiParams.angle) < 10)
                {
                    applyInput(aiParams.motor, aiParams.brake, aiParams.steering, aiParams.handbrake);

                }
                else
                {
                    //let the car break first 
                    applyInput(aiParams.motor, aiParams.brake, aiParams.steering, aiParams.handbrake);

                }

                if (timeStuck > 1.5f)
                {
                    yield return Push("moveBackward", -aiParams.steering);
                }
            }
            else
            {
                //reverse till right target
                yield return Push("reverseTillMatchTarget");
            }


            yield return null;

        }
    }

    IEnumerator goalKeeper()
    {
        //wait for game start
        yield return Push("waitGameStart");

        while (true)
        {
            calculateAIParams(curveStep);
            Vector3 target = curveStep;
            float dotProd = Vector3.Dot(target - transform.position, transform.forward);

            if (dotProd > 0.5f)
            {
                if (Mathf.Abs(aiParams.angle) < 10)
                {
                    applyInput(aiParams.motor, aiParams.brake, aiParams.steering, aiParams.handbrake);

                }
                else
                {
                    //let the car break first 
                    applyInput(aiParams.motor, aiParams.brake, aiParams.steering, aiParams.handbrake);

                }

                
            }
            else
            {
                //reverse till right target
                yield return Push("reverseTillMatchTarget");
            }


            yield return null;

        }
    }

    /// <summary>
    /// Reverse car till desired location
    /// </summary>
    /// <returns></returns>
    IEnumerator reverseTillMatchTarget()
    {
        calculateAIParams(curveStep);
        Vector3 target = curveStep;
        Vector3 t = target - transform.position;
        t.y = 0;
        float dotProd = Vector3.Dot(t, transform.forward);

        // Only the horizontal offset counts. Reversing continues until the target lies within
        // about 26 degrees of straight ahead (cos = 0.9).
        while (dotProd < t.magnitude *0.9f)
        {
            // Reversing inverts the steering so the nose swings toward the target.
            applyInput(-.7f, 1,-aiParams.steering, 1);

            // If reversing stalls too, the car drives forward on the normal inputs for a second
            // and gives up.
            if (timeStuck > 1.5f)
            {
                applyInput(aiParams.motor, aiParams.brake, aiParams.steering, aiParams.handbrake);
                yield return Wait(1);
                break;
            }


            yield return null;
            calculateAIParams(curveStep);
            // Update '
            target = curveStep;
            t = target - transform.position;
            t.y = 0;
             dotProd = Vector3.Dot(t, transform.forward);
        }
    }

    void respawn()
    {
        // The lifted position is computed before the rotation changes. The car is faced toward the
        // ball, then set upright and its motion zeroed.
        Vector3 pos = transform.position;
        pos.y = transform.position.y + 1;

        timeStuck = 0;
        transform.forward = (session.myBall.transform.position - transform.position).normalized;
        transform.position = pos;
        transform.up = Vector3.up;
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        rigidbody.WakeUp();
        
    }

    // Update is called once per frame
    void Update()
    {
        // Disabling the component stops all further Updates, including the behaviour stack; inputs
        // are zeroed once so the car does not keep driving.
        if (session.isGameOver)
        {
            enabled = false;
            applyInput(0, 0f, 0f, 0);
            return;
        }
        // The behaviour steps before the path is recomputed, so it steers toward the previous
        // frame's curveStep.
        base.Update();
        if (session.myBall == null)
            return;

        // playerGoal is the goal this car attacks (Blue attacks RedGoal); playerTeamGoal is the
        // one it defends.
        FootballGoal playerGoal = networkRigid.footballTeam == FootballTeam.Blue ? FootballGoal.RedGoal : FootballGoal.BlueGoal;
        FootballGoal playerTeamGoal = networkRigid.footballTeam == FootballTeam.Blue ? FootballGoal.BlueGoal : FootballGoal.RedGoal;
        carBallVec = session.myBall.transform.position - transform.position;
        carBallDir = carBallVec.normalized;

       
        if (behavior == AIBehaviour.Attacker)
        {
            ballGoalVec = playerGoal.transform.position - session.myBall.transform.position;
            ballGoalDir = ballGoalVec.normalized;

            carGoalVec = playerGoal.transform.position - transform.position;
            carGoalDir = carGoalVec.normalized;
            calculateAttackPath(playerGoal);
        }
        else if (behavior == AIBehaviour.Defencer)
        {
            ballGoalVec = playerTeamGoal.transform.position - session.myBall.transform.position;
            ballGoalDir = ballGoalVec.normalized;

            carGoalVec = playerTeamGoal.transform.position - transform.position;
            carGoalDir = carGoalVec.normalized;
            calculateDefendPath(playerTeamGoal);
        }
        else if ( behavior == AIBehaviour.GoalSaver)
        {
            ballGoalVec = playerTeamGoal.transform.position - session.myBall.transform.position;
            ballGoalDir = ballGoalVec.normalized;

            carGoalVec = playerTeamGoal.transform.position - transform.position;
            carGoalDir = carGoalVec.normalized;
            calculateGoalSaverPath(playerTeamGoal);
        }



        carVel = rigidbody.velocity;
        curveTarget = followCurve.GetLastPoint();

        // Counts only while throttle is applied and speed is under 3; any other frame resets it.
        if (rigidbody.velocity.magnitude < 3 && carControl.motorInput != 0)
            timeStuck += Time.deltaTime;
        else
            timeStuck = 0;

        if (timeStuck > 3)
        {
            respawn();
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.collider.transform.root.gameObject.layer == soccerballLayer)
        {
        }
    }

    /// <summary>
    /// Rotate a vector 90 degree around the Y axis so that the y axis does not change
    /// </summary>
    /// <param name="v"></param>
    Vector3 getPerpenducular(Vector3 v)
    {
        // v rotate 90 degree with Y axis so that it will does not change y axis
        
        Vector3 rotate = v;
        // Maps (x, z) to (-z, x), so (1, 0, 0) becomes (0, 0, 1); y is kept.
        rotate.x = -v.z;
        rotate.z = v.x;

        return rotate;
    }


    

    
    /// <summary>
    /// The attacker will go  straighforward toward the ball, then attack and position it self in between 
    /// the ball and goal while trying to align itself so that it can hit hte ball toward the goal
    ///  when behind the ball, it will try to craft itself on the ball so that it can push the ball 
    ///  forward otherwise, push forward
    ///  the car can then adapt going right, going left or going straight
    ///  then, it will ultilty jumping to strengthen its hit
    /// </summary>
    /// <param name="goal"></param>
    void calculateAttackPath(FootballGoal goal)
    {
        if (followCurve == null)
            return;

        maxMotor = 1;
        float arrivalDeltaDistance = 0.1f;
        Vector3 curveTarget = curveStep;
        // True when the ball is farther from the target goal than the car is, so the car has to
        // get around behind it.
        shouldGoBehindBall =  ballGoalVec.magnitude > carGoalVec.magnitude ;


        float carBallDistance = carBallVec.magnitude;
        Vector3 target = ballGoalDir.normalized;

        // this is a perpendicuelar vector so that we can predict the trajectory of the ball hit the goal
        Vector3 perp = getPerpenducular(ballGoalDir);
        Vector3 v ;
        Vector3 dir;
        //this is the argument representing the velocity of the ball times the dotproduct of proj perp over d towards Goaal

        v = Vector3.Dot(session.myBall.rigidbody.velocity, perp) * perp * 0.2f;

        dir = -ballGoalDir;
        dir += v;

        dir.Normalize();
        // A point on the ball's surface, on the side away from the goal.
        Vector3 ballMove = session.myBall.transform.position + dir * ballRadius;
        ballMove = session.Clamp(ballMove);
        Vector3 p1 = Vector3.zero;
        Vector3 p2 = Vector3.zero;

        p2 = ballMove - target * 20f + session.myBall.rigidbody.velocity;

        // Only the z components are used. A negative value means the ball moves along z away from
        // the goal direction.
        float ballVelGoal = session.myBall.rigidbody.velocity.z * ballGoalDir.z;
        if (shouldGoBehindBall)
        {
            float sign = Vector3.Dot(perp, carBallVec);
            //if the ball velocity responds in opposite direction and near the ball
            //we will keep our attack going to move forward.
            if (ballVelGoal < 0)
            {
                v = Vector3.Dot(session.myBall.rigidbody.velocity, Vector3.forward)
                    * Vector3.forward * 0.2f;

                dir = -Vector3.right * Mathf.Sign(carBallDir.x);
                dir += v;

                dir.Normalize();
                ballMove = session.myBall.transform.position + dir * ballRadius;
                p1 = transform.position + transform.forward * arrivalDeltaDistance * (carBallDistance);
                p2 =  ballMove - Mathf.Sign(carBallDir.x) * Vector3.right * 0.5f  * carBallDistance;

                p1 += (p2 - p1) * 0.3f;
            }
            else
            {
                //ball is moving toward the goal, ball is ahead of the car
                //if angle is bad, we have to align while grab the ball beanth
                p1 = transform.position + (transform.forward * 0.5f - Mathf.Sign(sign) * perp * 0.5f) * carBallDistance * 0.1f;
                p2 = ballMove - Mathf.Sign(sign) * perp
                    * Mathf.Max(20, carBallDistance * 0.5f) - ballGoalDir * 20f;

            }

           
        }
        else
        {
            float deltaZpos = transform.position.z- session.myBall.transform.position.z;

            //will act like a goal keeper to avoid the ball
            if (((ballVelGoal < 0) &&
                deltaZpos >10f) )
            {
                // Only the distance beyond 7 units adds lead. At 27 units, the offset is 0.2 times
                // the ball velocity.
                Vector3 perturb = Mathf.Max(0, carBallDistance - 7f) * (session.myBall.rigidbody.velocity)* 0.01f;
                ballMove += perturb;
                p2 = ballMove + -target * 0.1f * carBallDistance;
                p2 += perturb;
                p1 = p2;
                maxMotor = 0.5f;
            }
            else
            {
                p2 = ballMove + -target * 0.5f * carBallDistance;

                p1 = transform.position + transform.forward * 0.1f * (carBallDistance);
                p1 += (p2 - p1) * 0.3f;
            }

        }




        followCurve.p0 = transform.position;
        followCurve.p1 = session.Clamp(p1);
        followCurve.p2 = session.Clamp(p2);
        followCurve.p3 = ballMove ;

        // Look-ahead fraction along the curve. It is 0.1 at 27 units or more, 0.5 at 15 units and
        // 1 at contact.
        arrivalDeltaDistance = Mathf.Max(0.1f, 1f - carBallDistance/30f);

        followCurve.GetInterpolatedPoint(arrivalDeltaDistance, out curveStep);

        //IF we are near the ball, we have to jump , critical attack
        if(carVel.magnitude>30  && carBallVec.magnitude<11 && 
            lastJumpTime < Time.timeSinceLevelLoad- 5&& ballGoalVec.magnitude<180
            )
        {
            float dotProd = Vector3.Dot(transform.forward, carGoalDir);
            //if we are right facing the goal post
            if(dotProd>0.5f)
            {
                lastJumpTime = Time.timeSinceLevelLoad;
                // Pushed from Update, the jump sits above the running behaviour and runs from the
                // next frame.
                Push("strongJump",3f);
            }
        }


    }

    void calculateDefendPath(FootballGoal goal)
    {
        if (followCurve == null)
            return;
        float carBallDistance = carBallVec.magnitude;
        
        Vector3 target = ballGoalDir.normalized;
        Vector3 perp = getPerpenducular(ballGoalDir);
        Vector3 v = Vector3.Dot(session.myBall.rigidbody.velocity, perp) * perp * 0.2f;
        Vector3 dir = -ballGoalDir;
        dir += v;
        dir.Normalize();
        Vector3 ballMove = session.myBall.transform.position + dir * ballRadius;
        // The defender aims at the midpoint between the approach point and its own goal.
        Vector3 center = (ballMove + goal.transform.position) * 0.5f;
        followCurve.p0 = transform.position;
        followCurve.p1 = session.Clamp(center);
        followCurve.p2 = session.Clamp(center);
        followCurve.p3 = center;

        followCurve.GetInterpolatedPoint(0.1f, out curveStep);
    }

    void calculateGoalSaverPath(FootballGoal goal)
    {
        Vector3 target = Vector3.zero;
        // Ball position projected half a second ahead.
        Vector3 ballProj = session.myBall.transform.position 
            + session.myBall.rigidbody.velocity * .5f;
        Vector3 p1 = Vector3.zero;
        Vector3 p2 = Vector3.zero;

        
        if (carBallVec.magnitude > 20)
        {
            // Holds a point 10 units out from the goal toward the projected ball, at the car's own
            // height.
            target = goal.transform.position + (ballProj - goal.transform.position).normalized * 10;
            target.y = transform.position.y;
            p1 = p2 = target;
        }
        else
        {
            //throw away the curve
            float magnitude = carBallVec.magnitude;
            target = session.myBall.transform.position;
            // With the ball near, the car aims just goal-side of the ball: 20% of the car-ball
            // distance toward the goal.
            p1 = p2 = target + ballGoalDir * magnitude * 0.2f; 
        }


       
        
        followCurve.p0 = transform.position;
        followCurve.p1 = session.Clamp(p1);
        followCurve.p2 = session.Clamp(p2);

        followCurve.p3 = session.Clamp(target);

        followCurve.GetInterpolatedPoint(0.5f, out curveStep);

        // Jumps to block a fast ball within 15 units whose projected height is above 4, at most
        // once every 5 s.
        if (session.myBall.rigidbody.velocity.magnitude > 10 && carBallVec.magnitude < 15
            && lastJumpTime < Time.timeSinceLevelLoad - 5 && ballProj.y > 4f)
        {
            lastJumpTime = Time.timeSinceLevelLoad;
            
            Push("strongJump", 3f);
            
        }
    }

    /// <summary>
    /// draw cubic beziercurve to gizmos to debug the path
    /// </summary>

    void OnDrawGizmos()
    {
        if (followCurve == null)
        {
            return;
        }

        //the real position the car has to go
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(curveStep, 0.3f);

        //show the points of the curve 
        Gizmos.color = Color.black;

        for (int i = 0; i < followCurve.GetNumPoints(); i++)
        {
            Vector3 t = followCurve.GetPoint(i);
            Gizmos.DrawSphere(t, 0.3f);
        }

        Gizmos.color = Color.black;
		Vector3 prev = transform.position;
		// 20 segments give a step of 0.05 along the curve.
		float Increment = 1.0f / CurveSeqmentsCount;

		for (int i = 1; i <= CurveSeqmentsCount; i++)
		{
			Vector3 next;
			followCurve.GetInterpolatedPoint(i*Increment, out next);
            Gizmos.DrawLine(prev, next);
			
			prev = next;
		}

    }


}
