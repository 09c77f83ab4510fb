/*
 * Create spawns a throwaway object whose coroutine leaves any current room, waits out the region
 * lookup and a master or lobby connection, then creates the room, reports, and destroys itself.
 */
using System.Collections;
using UnityEngine;

// Hosts a room on the saved track from the lobby, then tells target by message whether it worked.
public class PhotonCreateRoomButton : MonoBehaviour
{
	GameObject target;
	string succeedMessage;
	string failMessage;

	public static void Create(GameObject target, string succeedMessage, string failMessage)
	{
		var creator = new GameObject("PhotonCreateRoom").AddComponent<PhotonCreateRoomButton>();
		creator.target = target;
		creator.succeedMessage = succeedMessage;
		creator.failMessage = failMessage;
		creator.StartCoroutine(creator.create());
	}

	IEnumerator create()
	{
		if (PhotonNetwork.inRoom) PhotonNetwork.LeaveRoom();
		while (NetworkLobby.FindingBestRegion) yield return null;
		NetworkLobby.Connect();
		// Polls every 0.2 seconds, and reports failure as soon as NetworkLobby.RequireConnection
		// returns true.
		while (PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby && PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster)
		{
			if (NetworkLobby.RequireConnection())
			{
				Done(false);
				yield break;
			}
			yield return new WaitForSeconds(0.2f);
		}
		// A missing saved name becomes guest plus 0 to 998, since Random.Range's int upper bound
		// is exclusive.
		PhotonNetwork.playerName = PlayerPrefsWrapper.GetString("playerName", "guest" + Random.Range(0, 999));
		string track = PlayerPrefsWrapper.GetString("gameTrack", string.Empty);
		yield return NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.Create_Room(track));
		// Being in a room without being its master also counts as failure.
		Done(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
	}

	void Done(bool created)
	{
		// DontRequireReceiver skips a target lacking the named method, and a null target gets
		// nothing.
		if (target != null) target.SendMessage(created ? succeedMessage : failMessage, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
