/*
 * Keeps one lobby player's row current. After Fix is called, a coroutine reads the
 * PhotonPlayerInformation on the same object once per second and refreshes the name, host icon,
 * waiting/ready/start labels and ping. The local player's row is tinted red and broadcasts its own
 * ping to all clients through the lobby's photonView. Other rows read the ping stored in
 * NetworkLobby. Separately, every frame moves the row's scale toward targetScale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PhotonUpdatePlayerIcon : MonoBehaviour
{
	public UITextureDynamic icon;
	public UITextureDynamic background;
	public UILabelDynamic nameLabel;
	public UILabel readyLabel;
	public UILabel startLabel;
	public UILabel waitingLabel;
	public UILabelDynamic pingLabel;

	public Vector3 targetScale;

	void Start()
	{
		readyLabel.gameObject.SetActive(false);
		startLabel.gameObject.SetActive(false);
		waitingLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Needs the PhotonPlayerInformation component already on this object. Each call starts one
	/// more refresh loop.
	/// </summary>
	public void Fix()
	{
		PhotonPlayerInformation playerInfo = gameObject.GetComponent<PhotonPlayerInformation>();
		StartCoroutine(_update(playerInfo));
	}

	void Update()
	{
		// Moves at most 0.2 units of vector distance per second, e.g. 0.004 per frame at 50 fps.
		transform.localScale = Vector3.MoveTowards(transform.localScale, targetScale, Time.deltaTime * 0.2f);
	}

	System.Collections.IEnumerator _update(PhotonPlayerInformation info)
	{
		NetworkLobby lobby = NetworkLobby.Instance;
		while (true)
		{
			nameLabel.TextKey = info.name;
			readyLabel.gameObject.SetActive(false);
			startLabel.gameObject.SetActive(false);
			waitingLabel.gameObject.SetActive(true);

			if (info.player == PhotonNetwork.player)
			{
				nameLabel.color = Color.red;
			}

			if (info.isServer)
			{
				icon.enabled = true;
			}
			else
			{
				icon.enabled = false;
			}

			if (info.readyToStart)
			{
				// Appends "_d" only when it is missing, so repeated ticks don't stack it. A null
				// File becomes just "_d".
				if (background.File == null || !background.File.EndsWith("_d"))
				{
					background.File = background.File + "_d";
				}
				if (info.player.isMasterClient)
				{
					waitingLabel.gameObject.SetActive(false);
					readyLabel.gameObject.SetActive(false);
					startLabel.gameObject.SetActive(true);
				}
				else
				{
					waitingLabel.gameObject.SetActive(false);
					startLabel.gameObject.SetActive(false);
					readyLabel.gameObject.SetActive(true);
				}
			}
			// Adds a 0.2 s pause to this tick while disconnected, on top of the one-second wait
			// below.
			if (!PhotonNetwork.connected)
			{
				yield return new WaitForSeconds(0.2f);
			}

			int ping = 0;

			if (info.player == PhotonNetwork.player)
			{
				ping = PhotonNetwork.GetPing();
				// The broadcast happens only with prefix 0 and inside a room. The local label
				// shows the ping either way.
				if (lobby.photonView.prefix == 0 && PhotonNetwork.room != null)
				{
					lobby.photonView.RPC("setPlayerPing", PhotonTargets.All, info.player, info.player.name, ping);
				}
			}
			else
			{
				ping = lobby.GetPlayerPing(info.player, info.name);
			}

			pingLabel.TextKey = ping.ToString();

			yield return new WaitForSeconds(1);
		}
	}
}
