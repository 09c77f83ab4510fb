/*
 * Each time it is enabled, it jumps to the ball's goal-hit position plus offset.
 */
using UnityEngine;

public class FollowBallOnActive : MonoBehaviour {
    public Vector3 offset = Vector3.zero;
	

    private void OnEnable()
    {
        var ballPos = GameSession.Instance.myBall.goalHitPos;
        transform.position = ballPos + offset;
    }
}
