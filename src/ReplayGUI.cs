/*
 * Drives the replay overlay. Start fills in the scorer's name and avatar from the session's
 * last-goal fields, Update counts the replay time down in whole seconds, and the skip handler
 * records a skip locally or broadcasts it over Photon.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReplayGUI : MonoBehaviour 
{
	public UILabel timerLable;
	public UILabel playerLable;
	public UITexture playerImage;
	public GameObject skipButton;

    internal int skipReplayTime;

    private GameSession replaySession;
    private GameSession session;

    float period = 10f;
    int lastPeriod = 10;
	// Use this for initialization
	void Awake()
    {
        skipButton.SetActive(false);
        // Stays int.MaxValue until a skip click in a non-multiplayer session stores the click
        // time.
        skipReplayTime = int.MaxValue;

        replaySession = GetComponent<GameSession>();
	}

	void Start()
	{
        session = GameSession.Instance;
        // The countdown covers the replay span plus one second; lastPeriod -1 makes the first
        // Update always write the label.
        period = GameSession.Instance.replayTimeBeforeGoal + GameSession.Instance.replayTimeAfterGoal + 1f;
		lastPeriod = -1;

		playerLable.text = GameSession.Instance.lastGoalerName;
		if (!string.IsNullOrEmpty(session.lastGoalerId) && session.lastGoalerId == ConfigFile.UserId)
		{
			playerImage.material.mainTexture = AvatarManager.myAvatarLarge; 
		}
        else
		{
			var download = DownloadManager.GetByUserId(session.lastGoalerId);
			if (download != null)
			{
				playerImage.material.mainTexture = download.texture;
			}
		}
	}

	// Update is called once per frame
	void Update()
    {
		period -= Time.deltaTime;
		int p = (int)period;
		if (p != lastPeriod && p >= 0){
			lastPeriod = p;
			// Pads to two digits, e.g. period 5.3 shows "05". Truncated values below zero are
			// skipped, so the label stops at "00".
			string sp = p < 10 ? "0" + p : p.ToString();
			timerLable.text = sp;	
		}
	}

	void onSkipReplayClicked() {
		Debug.Log("skip replay clicked...");
		if (session.mode != GameSession.Mode.Multiplayer) {
			skipReplayTime = PhotonNetwork.TimeInMilliSeconds;
		} else {
			session.photonView.RPC("skipReplayRPC", PhotonTargets.All, PhotonNetwork.TimeInMilliSeconds);
		}
	}

    internal static List <byte[]> replaies = new List <byte[]>();
}
