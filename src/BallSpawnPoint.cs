using UnityEngine;

// Where the player's ball is put back into play; Spawn creates the ball first if the player has none.
public class BallSpawnPoint : MonoBehaviour
{
	public void Spawn()
	{
		GameSession session = GameSession.Instance;
		if (session == null) return;
		if (session.myBall == null)
		{
			session.LastCreatedBallId++;
			int viewId = PhotonNetwork.inRoom ? PhotonNetwork.AllocateViewID() : (int)FootballNetworkProfiles.green;
			session.CreateBall(PhotonNetwork.player, session.LastCreatedBallId, true, viewId);
		}
		if (session.myBall == null) return;
		session.myBall.transform.position = transform.position;
		session.myBall.transform.rotation = transform.rotation;
		Rigidbody body = session.myBall.GetComponent<Rigidbody>();
		if (body != null)
		{
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}
	}
}
