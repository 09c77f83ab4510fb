/*
 * Every 30 seconds, sends the client's tick count and local time to a server through InboxManager
 * as a JSON message, then waits for a reply. Once speedHackDetected is set, it freezes game time
 * and disconnects from Photon on each frame. The object persists across scene loads.
 */
using System;
using LitJson;
using UnityEngine;

public class SpeedHackChecker : MonoBehaviour
{
	public static SpeedHackChecker Instance;

	public bool waitServerReply = false;

	public static bool speedHackDetected = false;

	public class IMGetServerTime
	{
		public int clientTick;

		public double clientTime;
	}

	public class IMGetServerTimeReply
	{
		public string serverTime;

		public bool speedHacker;

		public string message;
	}

	private float elapsed = 0f;

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Update()
	{
		if (speedHackDetected)
		{
			Time.timeScale = 0f;
			if (PhotonNetwork.connected)
			{
				PhotonNetwork.Disconnect();
			}
			return;
		}
		// No new request is sent and the timer does not advance while waitServerReply is true.
		if (waitServerReply)
		{
			return;
		}
		elapsed += Time.deltaTime;
		if (elapsed >= 30f)
		{
			if (!(InboxManager.instance == null) && InboxManager.instance.IsAlive)
			{
				IMGetServerTime iMGetServerTime = new IMGetServerTime();
				iMGetServerTime.clientTick = Environment.TickCount;
				// ToOADate gives days since 30 December 1899 as a double.
				iMGetServerTime.clientTime = DateTime.Now.ToOADate();
				InboxManager.instance.PostToSocket(string.Concat("IMGetServerTime:", JsonMapper.ToJson(iMGetServerTime)), false);
				waitServerReply = true;
			}
			// Resets even when InboxManager is absent or not alive, so the next attempt waits
			// another full 30 s.
			elapsed = 0f;
		}
	}
}
