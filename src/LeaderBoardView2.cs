/*
 * Shows leaderboard tables that it downloads from a server, and marks which listed players are in
 * a game that can be joined or watched. DoFill polls the server every 10 seconds. When the reply
 * text changes, DoFill caches it in PlayerPrefs under a key chosen per bundle and calls DoFilling.
 * DoFilling parses the first line into a ScoreReplay, sets the rank and the player's own value for
 * the current LType, then restarts loadAllScores, which fills each difficulty button's rows one
 * button per frame. Room updates come either from NetworkLobby callbacks (web rooms) or from the
 * DoFetchingRooms Photon polling loop, and both end in checkChange. checkChange refreshes
 * rooms/webRooms, registers listed players as chat friends and reloads the rows so each row's
 * join/watch button matches the current rooms. The shared state is replay, downloadedScoresText,
 * rank, bundleToUse, friends and the room lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;
using LitJson;
using System;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;

public class LeaderBoardView2 : MonoBehaviour
{

    /// <summary>
    /// Chooses which rank and which player value the header shows, and which ScoreReplay array a
    /// button of that type is filled from. Scores reads the same goal_rank and goal_scores as Goals
    /// but shows GoalCount.
    /// </summary>
    public enum LeaderboardType
    {
        Overall,
        Country,
        Daily,
        Weekly,
        Monthly,
        Easy,
        Medium,
        Hard,
        Competition,
		Likes,
        Goals,
		Scores
    }

    /// <summary>
    /// One leaderboard entry as mapped by LitJson, so the field names must match the JSON keys of
    /// the reply.
    /// </summary>
    public class ScoreRecord
    {
        public string name;
        public int score;
        public string guid;
        public string country_code;
        /// <summary>
        /// Cache for getGuid; it stays null until the first call.
        /// </summary>
        private string _guid;
        /// <summary>
        /// Returns the part of guid before the "_#$_" separator and caches it. For example
        /// "abc_#$_7" gives "abc". guid must be set before the first call, and later changes to
        /// guid are not seen once the cache is filled.
        /// </summary>
        public string getGuid() {
            if(_guid == null) {
                _guid = guid;
                if(_guid.Contains("_#$_")) {
                    string[] parts = _guid.Split(new string[] { "_#$_" }, StringSplitOptions.RemoveEmptyEntries);
                    _guid = parts[0];
                }
            }
            return _guid;
        }
    }

    /// <summary>
    /// The first line of the server reply. Each *_rank is the local player's position, where values
    /// of 0 or less show as "-". Each *_scores array is a ranked list whose order gives the
    /// displayed position.
    /// </summary>
    public class ScoreReplay
    {
        public bool succeed;

        public int rank;
        public int easy_rank;
        public int medium_rank;
        public int hard_rank;
        public int multi_rank;
        public int country_rank;
        public int day_rank;
        public int week_rank;
        public int month_rank;
        public int competition_rank;
        public int like_rank;
        public int goal_rank;

        public string country_code;

        public ScoreRecord[] easy_scores;
        public ScoreRecord[] medium_scores;
        public ScoreRecord[] hard_scores;
        public ScoreRecord[] multi_scores;
        public ScoreRecord[] overall_scores;
        public ScoreRecord[] country_scores;
        public ScoreRecord[] day_scores;
        public ScoreRecord[] week_scores;
        public ScoreRecord[] month_scores;

        public ScoreRecord[] competition_scores;
        public ScoreRecord[] like_scores;
        public ScoreRecord[] goal_scores;
    }


    /// <summary>
    /// When true, OnEnable does not start DoFetchingRooms, and DoFetchingRooms exits at once.
    /// </summary>
    public bool ingame;
    public GameObject leaderBoardItemIcon;
    public UIGridSelected grid;
    public UIDraggableCamera viewCamera;
    public UILabelDynamic rankLabel;
    public UILabelDynamic xpLabel;
    public UILabel scoreLabelHeading;
    public UILabel goalsLabelHeading;

    /// <summary>
    /// Starts as Daily, so a reply is first shown with the day rank and day_xp.
    /// </summary>
    LeaderboardType lType = LeaderboardType.Daily;
    /// <summary>
    /// The setter does nothing when the value is unchanged. It updates only the rank label and the
    /// player's value. Rows need no refilling because loadAllScores has already filled every
    /// button's rows from its own array.
    /// </summary>
    public LeaderboardType LType
    {
        get { return lType; }
        set
        {
            if(lType != value)
            {
                lType = value;
                // Resets both headings first, so only the Goals branch switches to the goals
                // heading.
                scoreLabelHeading.enabled = true;
                goalsLabelHeading.enabled = false;
                if(LType == LeaderboardType.Country)
                {
                    if(replay != null)
                        rank = replay.country_rank;
                    xpLabel.TextKey = GameData.Current.MYXP.ToString();
                }
                else if(LType == LeaderboardType.Daily)
                {
                    if(replay != null)
                        rank = replay.day_rank;
                    xpLabel.TextKey = GameData.Current.day_xp.ToString();
                }
                else if(LType == LeaderboardType.Weekly)
                {
                    if(replay != null)
                        rank = replay.week_rank;
                    xpLabel.TextKey = GameData.Current.week_xp.ToString();
                }
                else if(LType == LeaderboardType.Monthly)
                {
                    if(replay != null)
                        rank = replay.month_rank;
                    xpLabel.TextKey = GameData.Current.month_xp.ToString();
                }
                else if(LType == LeaderboardType.Easy)
                {
                    if(replay != null)
                        rank = replay.easy_rank;
                    xpLabel.TextKey = GameData.Current.ConeEasyCount.ToString();
                }
                else if(LType == LeaderboardType.Medium)
                {
                    if(replay != null)
                        rank = replay.medium_rank;
                    xpLabel.TextKey = GameData.Current.ConeMediumCount.ToString();
                }
                else if(LType == LeaderboardType.Hard)
                {
                    if(replay != null)
                        rank = replay.hard_rank;
                    xpLabel.TextKey = GameData.Current.ConeHardCount.ToString();
                }
                else if(LType == LeaderboardType.Overall)
                {
                    if(replay != null)
                        rank = replay.rank;
                    xpLabel.TextKey = GameData.Current.MYXP.ToString();
                }
                else if(LType == LeaderboardType.Likes)
                {
                    if(replay != null)
                        rank = replay.like_rank;
                    xpLabel.TextKey = GameData.Current.MYXP.ToString();
                }
                else if(LType == LeaderboardType.Goals)
                {
                    if(replay != null)
                        rank = replay.goal_rank;
                    xpLabel.TextKey = GameData.Current.GoalsCount.ToString();
                    scoreLabelHeading.enabled = false;
                    goalsLabelHeading.enabled = true;
                }
                else if(LType == LeaderboardType.Scores)
                {
                    if(replay != null)
                        rank = replay.goal_rank;
                    xpLabel.TextKey = GameData.Current.GoalCount.ToString();
                }
                if(rankLabel)
                {
                    // A rank of 0 or less, including the initial -1, is shown as "-".
                    rankLabel.TextKey = (rank > 0 ? rank.ToString() : "-");
                    rankLabel.color = myColor;
                }
            }
        }
    }
    public UILabel competitionTimeLabel;
    public leaderBoardDifficultyButton2[] difficultyButtons;

    private GuiManager gui;
    private CompetitionManager cm;
    /// <summary>
    /// Names longer than this are cut in loadScores; for example, at 15 a 20-character name keeps
    /// its first 15 characters.
    /// </summary>
    public int MaxNameLength = 15;

    /// <summary>
    /// Time accumulated since the last competition-timer refresh in Update.
    /// </summary>
    private float elapsed;
    private string guid;

    /// <summary>
    /// The last parsed reply; it is null until DoFilling parses a line that maps to an object.
    /// </summary>
    private ScoreReplay replay;
    private ScoreRecord[] scores;
    private string country;
    public Dictionary<string, Texture2D> avatarImages = new Dictionary<string, Texture2D>();
    public Transform rootForBounds;
    public Vector3 scale = Vector3.one;
    public leaderBoardChange ddButton;
    public leaderBoardChange ddgButton;

    public Color playerEasyItemColor = Color.green;
    public Color playerMediumItemColor = Color.yellow;
    public Color playerHardItemColor = Color.red;
    public Color notPlayerItemColor = Color.white;
    /// <summary>
    /// Set to playerEasyItemColor in DoFilling and used for the rank label and for the local
    /// player's own rows.
    /// </summary>
    Color myColor;

    public int rowsCount = 10;
    public Vector2 cellSize;

    /// <summary>
    /// The request in flight. It is cleared when loading restarts and after each completed request.
    /// </summary>
    WWW www;

    public ExitGames.Client.Photon.Chat.ChatClient chatClient;
    /// <summary>
    /// Sent as the "bundle" field and used to pick the PlayerPrefs cache key. ChangeToDD and
    /// ChangeToDDG overwrite it.
    /// </summary>
    string bundleToUse = GameConfig.bundleIdentifier;
    /// <summary>
    /// Stops polling before blanking rows, so an in-flight request for the previous bundle cannot
    /// refill them. It then switches to the first bundle and restarts loading from that bundle's
    /// cache.
    /// </summary>
    public void ChangeToDD()
    {
        StopCoroutine("DoFill");
        clearAll();
        if(ddButton != null)
        {
            // Null-checked here, so this path works on a screen without the toggle buttons.
            ddButton.doSelect(true);
        }
        if(ddgButton != null)
        {
            ddgButton.doSelect(false);
        }
        bundleToUse = "com.norvotor.turboleague";
        startLoading();
    }

    /// <summary>
    /// Same sequence as ChangeToDD for the second bundle, but here ddButton and ddgButton must both
    /// be assigned.
    /// </summary>
    public void ChangeToDDG()
    {
        StopCoroutine("DoFill");
        clearAll();
        ddButton.doSelect(false);
        ddgButton.doSelect(true);
        bundleToUse = "com.norvotor.driftwars";
        startLoading();
    }

    /// <summary>
    /// Picks the bundle matching the running game and loads it; exactly one of the two Change
    /// methods runs.
    /// </summary>
    void Start()
    {
        if(GameConfig.bundleIdentifier == "com.norvotor.driftwars")
        {
            ChangeToDDG();
            return;
        }
        ChangeToDD();
    }

    /// <summary>
    /// Each bundle has its own cache key, so a reply cached for one bundle is never shown for the
    /// other.
    /// </summary>
    string storeInPrefKey(){
        if(bundleToUse == "com.norvotor.driftwars"){
            return "DownloadedScoresTextDDG";
        }
        return "DownloadedScoresText";
    }

    /// <summary>
    /// Shows the cached reply at once, if there is one, and then restarts polling. When the cache
    /// is empty, downloadedScoresText is empty, so the first non-empty server reply always differs
    /// from it and triggers DoFilling.
    /// </summary>
    void startLoading(){
        downloadedScoresText = PlayerPrefsWrapper.GetString(storeInPrefKey(), string.Empty);
        if(string.IsNullOrEmpty(downloadedScoresText) == false)
        {
            ScoreReplay tempScoreReplay = LitJson.JsonMapper.ToObject<ScoreReplay>(downloadedScoresText.Split('\n')[0]);
            DoFilling();
        }
        StopCoroutine("DoFill");
        // Clears the old request reference before the new polling loop starts its own.
        www = null;
        StartCoroutine("DoFill");
    }

    private void OnDestroy()
    {
        StopCoroutine("DoFill");
    }

    /// <summary>
    /// Starts room tracking for join/watch buttons: it registers checkChange with NetworkLobby for
    /// web rooms, or otherwise runs the Photon polling coroutine when not in game.
    /// </summary>
    private void OnEnable()
    {
        if(NetworkLobby.UseWebRooms)
        {
            NetworkLobby.DoFetchingWebRooms(checkChange);
        }
        else if(!ingame)
        {
            StartCoroutine("DoFetchingRooms");
        }
    }

    /// <summary>
    /// Undoes OnEnable's room tracking. It also unregisters the chat friends added by checkFriends
    /// and empties the list, so the next checkFriends registers them again.
    /// </summary>
    private void OnDisable()
    {
        if(NetworkLobby.UseWebRooms)
        {
            NetworkLobby.StopFetchingWebRooms(checkChange);
        }
        else if(!ingame)
        {
            StopCoroutine("DoFetchingRooms");
        }
        if(friends != null && friends.Count > 0)
        {
            ChatManager.Instance.chatClient.RemoveFriends(friends.ToArray());
            friends.Clear();
        }
    }


    /// <summary>
    /// Finds the button whose offset object was selected and switches LType to that button's type.
    /// Only the first match is used.
    /// </summary>
    void OnSelectItem(GameObject selected)
    {
        foreach(var db in difficultyButtons)
        {
            if(db.offset.gameObject == selected)
            {
                LType = db.lType;
                leaderBoardDifficultyButton2.DoSelect();
                break;
            }
        }
    }

    /// <summary>
    /// Refreshes the competition timer about once a second. Resetting elapsed to 0 instead of
    /// subtracting 1 drops any overshoot, so the interval is slightly longer than a second.
    /// </summary>
    void Update()
    {
        elapsed += Time.deltaTime;
        if(elapsed > 1)
        {
            elapsed = 0;
        }
        else
            return;

        if(competitionTimeLabel != null)
            competitionTimeLabel.text = CompetitionManager.updateCompetitionTime();
    }

    /// <summary>
    /// Raw text of the last reply, or of the cache. DoFill compares each new reply with it to skip
    /// redraws when nothing changed.
    /// </summary>
    string downloadedScoresText = string.Empty;
    /// <summary>
    /// -1 means no rank known yet; it shows as "-".
    /// </summary>
    int rank = -1;
    /// <summary>
    /// With no text it pushes a loading overlay and returns; a later call that has text removes it
    /// through DestroyLastProgress. Only the first line of the text is parsed. The header is set
    /// for the current LType and the row fill is restarted.
    /// </summary>
    void DoFilling()
    {
        leaderBoardDifficultyButton2.DoSelect();
        if(string.IsNullOrEmpty(downloadedScoresText))
        {
            GameObject loadingGui = GuiManager.ShowLoadingTopPlayers(gameObject);
            GuiManager.PushGui(loadingGui, transform.root.name);
            return;
        }
        else
        {
            GuiManager.DestroyLastProgress();
        }

        string[] lines = downloadedScoresText.Split('\n');
        string JSON = lines[0];
        replay = LitJson.JsonMapper.ToObject<ScoreReplay>(JSON);
        // The id compared with each record's raw guid in loadScores to pick the player's own rows.
        guid = ConfigFile.UserId;
        if(replay != null)
        {
            country = replay.country_code;
        }

        myColor = playerEasyItemColor;

        scoreLabelHeading.enabled = true;
        goalsLabelHeading.enabled = false;

        // Each branch copies one array into scores and sets rank and the player's value. The
        // visible rows themselves are filled from replay by loadAllScores.
        if(LType == LeaderboardType.Country)
        {
            if(replay != null)
                scores = replay.country_scores;
            if(replay != null)
                rank = replay.country_rank;
            xpLabel.TextKey = GameData.Current.MYXP.ToString();
        }
        else if(LType == LeaderboardType.Daily)
        {
            if(replay != null)
                scores = replay.day_scores;
            if(replay != null)
                rank = replay.day_rank;
            xpLabel.TextKey = GameData.Current.day_xp.ToString();
        }
        else if(LType == LeaderboardType.Weekly)
        {
            if(replay != null)
                scores = replay.week_scores;
            if(replay != null)
                rank = replay.week_rank;
            xpLabel.TextKey = GameData.Current.week_xp.ToString();
        }
        else if(LType == LeaderboardType.Monthly)
        {
            if(replay != null)
                scores = replay.month_scores;
            if(replay != null)
                rank = replay.month_rank;
            xpLabel.TextKey = GameData.Current.month_xp.ToString();
        }
        else if(LType == LeaderboardType.Easy)
        {
            if(replay != null)
                scores = replay.easy_scores;
            if(replay != null)
                rank = replay.easy_rank;
            xpLabel.TextKey = GameData.Current.ConeEasyCount.ToString();
        }
        else if(LType == LeaderboardType.Medium)
        {
            if(replay != null)
                scores = replay.medium_scores;
            if(replay != null)
                rank = replay.medium_rank;
            xpLabel.TextKey = GameData.Current.ConeMediumCount.ToString();
        }
        else if(LType == LeaderboardType.Hard)
        {
            if(replay != null)
                scores = replay.hard_scores;
            if(replay != null)
                rank = replay.hard_rank;
            xpLabel.TextKey = GameData.Current.ConeHardCount.ToString();
        }
        else if(LType == LeaderboardType.Overall)
        {
            if(replay != null)
                scores = replay.overall_scores;
            if(replay != null)
                rank = replay.rank;
            xpLabel.TextKey = GameData.Current.MYXP.ToString();
        }
        else if(LType == LeaderboardType.Likes)
        {
            if(replay != null)
                scores = replay.like_scores;
            if(replay != null)
                rank = replay.like_rank;
            xpLabel.TextKey = GameData.Current.MYXP.ToString();
        }
        else if(LType == LeaderboardType.Goals)
        {
            if(replay != null)
                scores = replay.goal_scores;
            if(replay != null)
                rank = replay.goal_rank;
            xpLabel.TextKey = GameData.Current.GoalsCount.ToString();


            scoreLabelHeading.enabled = false;
            goalsLabelHeading.enabled = true;
        }
        else if(LType == LeaderboardType.Scores)
        {
            if(replay != null)
                scores = replay.goal_scores;
            if(replay != null)
                rank = replay.goal_rank;
            xpLabel.TextKey = GameData.Current.GoalCount.ToString();
        }


        if(rankLabel)
        {
            rankLabel.TextKey = (rank > 0 ? rank.ToString() : "-");
            rankLabel.color = myColor;
        }
        // Stopping first keeps only one fill pass running; a newer reply or room update replaces a
        // pass that has not finished.
        StopCoroutine("loadAllScores");
        StartCoroutine("loadAllScores");
    }

    /// <summary>
    /// Fills the rows under every difficulty button from the array matching that button's type, so
    /// switching tabs needs no download. Competition is filled only here. Nothing is filled when no
    /// reply has been parsed.
    /// </summary>
    IEnumerator loadAllScores()
    {
        if(replay == null)
            yield break;
        foreach(var db in difficultyButtons)
        {
            if(db.lType == LeaderboardType.Overall)
            {
                loadScores(db.offset, replay.overall_scores);
            }
            else if(db.lType == LeaderboardType.Country)
            {
                loadScores(db.offset, replay.country_scores);
            }
            else if(db.lType == LeaderboardType.Daily)
            {
                loadScores(db.offset, replay.day_scores);
            }
            else if(db.lType == LeaderboardType.Weekly)
            {
                loadScores(db.offset, replay.week_scores);
            }
            else if(db.lType == LeaderboardType.Monthly)
            {
                loadScores(db.offset, replay.month_scores);
            }
            else if(db.lType == LeaderboardType.Easy)
            {
                loadScores(db.offset, replay.easy_scores);
            }
            else if(db.lType == LeaderboardType.Medium)
            {
                loadScores(db.offset, replay.medium_scores);
            }
            else if(db.lType == LeaderboardType.Hard)
            {
                loadScores(db.offset, replay.hard_scores);
            }
            else if(db.lType == LeaderboardType.Competition)
            {
                loadScores(db.offset, replay.competition_scores);
            }
            else if(db.lType == LeaderboardType.Likes)
            {
                loadScores(db.offset, replay.like_scores);
            }
            else if(db.lType == LeaderboardType.Goals)
            {
                loadScores(db.offset, replay.goal_scores);
            }
            else if(db.lType == LeaderboardType.Scores)
            {
                loadScores(db.offset, replay.goal_scores);
            }
            // Yields after each button so filling all buttons is spread over several frames.
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// A null or empty array blanks every row under offset. Otherwise up to 10 existing
    /// LeaderBoardItemIcon children are filled in child order, so offset must hold at least
    /// min(scores.Length, 10) rows. Rows past the filled ones are then blanked.
    /// </summary>
    void loadScores(GameObject offset, ScoreRecord[] scores)
    {
        if(scores == null)
        {
            clearAll(offset);
            return;
        }
        if(scores.Length == 0)
        {
            clearAll(offset);
            return ;
        }
        List<LeaderBoardItemIcon> gui = new List<LeaderBoardItemIcon>(offset.GetComponentsInChildren<LeaderBoardItemIcon>());
        for(int i = 0; i < scores.Length; i++)
        {
            ScoreRecord entry = scores[i];
            // Compares the raw guid, with any "_#$_" suffix, against the local id to colour the
            // player's own row.
            bool isMe = (guid == entry.guid);

            // The cap is checked after isMe is computed but before any row is touched, so at most
            // rows 0..9 are filled.
            if(i >= 10) break;

            if(entry.name != null)
            {
                if(entry.name.Length > MaxNameLength)
                {
                    // Shortens the record itself, so later passes over the same reply see the
                    // already shortened name.
                    entry.name = entry.name.Remove(MaxNameLength);
                }
            }
            GameObject guiPrefab = gui[i].gameObject;
            UILabel lab = utiles.findChildByName<UILabel>(guiPrefab, "scoreLabel", false);
            lab.text = entry.score.ToString();                                      // Score.
            lab.color = (isMe ? myColor : notPlayerItemColor);                      // Color.
            lab = utiles.findChildByName<UILabel>(guiPrefab, "playerlabel", false);
            lab.text = entry.name;                                                  // Name of one of score's records.
            lab.color = (isMe ? myColor : notPlayerItemColor);                      // Color.
            lab = utiles.findChildByName<UILabel>(guiPrefab, "idLabel", false);
            lab.text = (i + 1).ToString();                                          // Position of score's record in sorted array of scores.
            lab.color = (isMe ? myColor : notPlayerItemColor);                      // Color.
            // Falls back to the default flag when a record has no country code.
            UITexture flag = utiles.findChildByName<UITexture>(guiPrefab, "flag", false);

            if(!string.IsNullOrEmpty(entry.country_code))
            {
                flag.material.mainTexture = Resources.Load<Texture2D>("theme1/HD/flags/flag_" + entry.country_code);
            }
            else
            {
                flag.material.mainTexture = Resources.Load<Texture2D>("theme1/HD/flags/flag_" + ConfigFile.defaultFlag);
            }
            // Renaming by index, for example "player_0" for the top row, keeps row names stable
            // across refills.
            guiPrefab.name = "player_" + i.ToString();
            LeaderBoardItemIcon ld = gui[i];
            ld.lview = this;
            // The profile id uses the stripped guid, while the avatar load below is passed the raw
            // guid.
            ld.CurrentProfileId = entry.getGuid();
            ld.LoadAvatarFor(entry.guid);
            UIPanel pan = guiPrefab.GetComponent<UIPanel>();

            // Removes any UIPanel that a row carries.
            if(pan)
            {
                GameObject.DestroyObject(pan);
            }

            updateJoinWatchButton(ld, entry);
        }

        // Rows past the ones filled above are reset so they show no data from an older reply.
        for(int i = Math.Min(scores.Length, 10); i < gui.Count; i++)
        {
            clearRow(gui[i]);
        }
    }

    /// <summary>
    /// Ids already registered with the chat client, so checkFriends sends each id only once until
    /// OnDisable clears the list.
    /// </summary>
    List<string> friends = new List<string>();
    public List<RoomInfo> rooms = new List<RoomInfo>();
    public List<WebRoomInfo> webRooms = new List<WebRoomInfo>();

    /// <summary>
    /// Looks up the player's stripped id in the chat status table. The button is hidden when the
    /// player is unknown, not PLAYING, or has no room name. It is shown and given the room when
    /// that room is in the current list, is not full and has gameIsPlaying set to true.
    /// </summary>
    void updateJoinWatchButton(LeaderBoardItemIcon gui, ScoreRecord score)
    {
        MemberStatus m;
        ChatManager.Instance.playingOnline.TryGetValue(score.getGuid(), out m);
        if(m == null)
        {
            if(gui.joinWatchButton)
            {
                gui.joinWatchButton.gameObject.SetActive(false);
            }
        }
        else
        {
            if(m.status == (int)GameWorldController.ConnectionState.PLAYING)
            {
                // The chat status message carries the name of the room the player is in.
                string rmName = m.message;

                if(NetworkLobby.UseWebRooms)
                {
                    if(utiles.NotNullOrEmpty(rmName))
                    {
                        int rmsCount = webRooms.Count;
                        for(int rm = 0; rm < rmsCount; rm++)
                        {
                            string roomName = webRooms[rm].GameId;

                            if(roomName == rmName)
                            {
                                // ActorNr is compared with MaxPlayers as the room's occupancy, so
                                // the button appears only while count < max.
                                int count = webRooms[rm].ActorNr;
                                int max = webRooms[rm].CreateOptions.MaxPlayers;

                                if(count < max)
                                {
                                    bool watch = (bool)webRooms[rm].CreateOptions.CustomProperties["gameIsPlaying"];

                                    if(watch && gui.joinWatchButton)
                                    {
                                        gui.joinWatchButton.gameObject.SetActive(true);
                                        gui.joinWatchButton.SetRoom(webRooms[rm]);
                                    }
                                }
                                // Room names are treated as unique, so the search stops at the
                                // first match whether or not the button was shown.
                                break;
                            }
                        }
                    }
                    else
                    {
                        if(gui.joinWatchButton)
                        {
                            gui.joinWatchButton.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    if(utiles.NotNullOrEmpty(rmName))
                    {
                        int rmsCount = rooms.Count;
                        for(int rm = 0; rm < rmsCount; rm++)
                        {
                            string roomName = rooms[rm].name;

                            if(roomName == rmName)
                            {
                                int count = rooms[rm].playerCount;
                                int max = rooms[rm].maxPlayers;

                                if(count < max)
                                {
                                    bool watch = (bool)rooms[rm].customProperties["gameIsPlaying"];

                                    if(watch && gui.joinWatchButton)
                                    {
                                        gui.joinWatchButton.gameObject.SetActive(true);
                                        gui.joinWatchButton.SetRoom(rooms[rm]);
                                    }
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        if(gui.joinWatchButton)
                        {
                            gui.joinWatchButton.gameObject.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                if(gui.joinWatchButton)
                {
                    gui.joinWatchButton.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Blanks every row under every difficulty button.
    /// </summary>
    public void clearAll()
    {
        for(int i = 0; i < difficultyButtons.Length; i++)
        {
            clearAll(difficultyButtons[i].offset);
        }
    }

    public void clearAll(GameObject off)
    {
        List<LeaderBoardItemIcon> gui = new List<LeaderBoardItemIcon>(off.GetComponentsInChildren<LeaderBoardItemIcon>());
        foreach(LeaderBoardItemIcon g in gui)
        {
            clearRow(g);
        }
    }

    /// <summary>
    /// Resets one row to "-" with the default flag and profile picture.
    /// </summary>
    void clearRow(LeaderBoardItemIcon g)
    {
        GameObject guiPrefab = g.gameObject;
        UILabel lab = utiles.findChildByName<UILabel>(guiPrefab, "scoreLabel", false);
        lab.text = "-";                                      // Score.
        lab.color = notPlayerItemColor;
        lab = utiles.findChildByName<UILabel>(guiPrefab, "playerlabel", false);
        lab.text = "-";                                                  // Name of one of score's records.
        lab.color = notPlayerItemColor;
        lab = utiles.findChildByName<UILabel>(guiPrefab, "idLabel", false);
        lab.text = "-";                                          // Position of score's record in sorted array of scores.
        lab.color = notPlayerItemColor;
        // Looks up the flag texture when the row has not cached it yet.
        if(g.flag == null)
            g.fillFlag();
        g.flag.material.mainTexture = Resources.Load<Texture2D>("theme1/HD/flags/flag_" + ConfigFile.defaultFlag);
        g.SetAvatar(Resources.Load<Texture2D>("theme1/HD/Profile"));
    }

    /// <summary>
    /// Endless polling loop. It posts the ids, the bundle and version 3 to GetScore5. On error it
    /// logs. On a new non-empty reply it caches the text under the bundle's key and redraws. It
    /// then waits 10 seconds, whatever the outcome.
    /// </summary>
    IEnumerator DoFill()
    {
        while(true)
        {
            string guid = PlayerPrefsWrapper.GetString("GUI", string.Empty);
            string name = PlayerPrefsWrapper.GetString("playerName");
            string userid = PlayerPrefsWrapper.GetString("SocialID", string.Empty);
            int easyConesWeight = 10;
            int mediumConesWeight = 5;
            int hardConesWeight = 3;
            int multiConesWeight = 2;
            WWWForm form = new WWWForm();
            form.AddField("guid", guid);
            form.AddField("userID", ConfigFile.UserId);
            form.AddField("bundle", bundleToUse);
            form.AddField("version", 3);

            www = new WWW(ConfigFile.SERVER_URL + "GetScore5", form);
            Debug.Log("Requesting server for " + ConfigFile.SERVER_URL + "GetScore5");
            yield return www;
            if(www != null && www.isDone)
            {
                if(string.IsNullOrEmpty(www.error) == false)
                {
                    Debug.LogError(www.error);
                }
                else if(string.IsNullOrEmpty(www.text) == false)
                {
                    // An unchanged reply is neither re-cached nor redrawn, so rows are not rebuilt
                    // every 10 seconds.
                    if(www.text.Equals(downloadedScoresText) == false)
                    {
                        downloadedScoresText = www.text;
                        PlayerPrefsWrapper.SetString(storeInPrefKey(), downloadedScoresText);
                        DoFilling();
                        yield return new WaitForEndOfFrame();
                    }
                }
                www = null;
            }
            // The wait runs after errors too, so a failing server is retried every 10 seconds.
            yield return new WaitForSeconds(10.0f);
        }
    }

    /// <summary>
    /// Destroys the whole hierarchy this view sits in, not only this object.
    /// </summary>
    private void Close()
    {
        Destroy(gameObject.transform.root.gameObject);
    }

    /// <summary>
    /// Waits for social login, connects to Photon when NetworkLobby says a connection is needed,
    /// waits until connected and in the lobby, polling every 0.2 s, and then calls checkChange
    /// every 2 seconds.
    /// </summary>
    IEnumerator DoFetchingRooms()
    {
        if(ingame)
            yield break;
        yield return StartCoroutine(waitLogin());
        if(NetworkLobby.RequireConnection())
            PhotonNetwork.ConnectUsingSettings(NetworkLobby.photonVersion);

        while(PhotonNetwork.connected == false)
        {
            yield return new WaitForSeconds(0.2f);
        }
        while(PhotonNetwork.connectionStateDetailed != ClientState.JoinedLobby)
        {
            yield return new WaitForSeconds(0.2f);
        }
        while(true)
        {
            // Holds off while the room list is empty, so checkChange only runs once Photon lists
            // at least one room.
            while(PhotonNetwork.GetRoomList().Length == 0)
            {
                yield return new WaitForSeconds(1f);
            }

            checkChange();

            yield return new WaitForSeconds(2.0f);
        }
    }
    /// <summary>
    /// Refreshes the sorted room list that matches the current room mode, registers new chat
    /// friends, and restarts the row fill so join/watch buttons follow the new rooms.
    /// </summary>
    private void checkChange()
    {
        if(NetworkLobby.UseWebRooms)
        {
            NetworkLobby.getSortedRoomsList(ref webRooms);
        }
        else
        {
            NetworkLobby.getSortedRoomsList(ref rooms);
        }
        checkFriends();
        StopCoroutine("loadAllScores");
        StartCoroutine("loadAllScores");
    }

    /// <summary>
    /// Gathers the stripped ids from nine score arrays (overall, country, day, like, month, goal,
    /// easy, medium and hard) that are not yet in friends. It sends them in one AddFriends call and
    /// records them. Each of these arrays must be non-null in the reply.
    /// </summary>
    void checkFriends()
    {
        if(replay == null)
        {
            return;
        }
        if(ChatManager.Instance != null && ChatManager.Instance.chatClient != null)
        {
            List<string> newFriends = new List<string>();

            for(int o = 0; o < replay.overall_scores.Length; o++)
            {
                string guid = replay.overall_scores[o].getGuid();
                if(friends.Contains(guid) == false)
                {
                    newFriends.Add(guid);
                }
            }

            for(int o = 0; o < replay.country_scores.Length; o++)
            {
                string guid = replay.country_scores[o].getGuid();
                if(friends.Contains(guid) == false)
                {
                    newFriends.Add(guid);
                }
            }

            for(int o = 0; o < replay.day_scores.Length; o++)
            {
                string guid = replay.day_scores[o].getGuid();
                if(friends.Contains(guid) == false)
                {
                    newFriends.Add(guid);
                }
            }

            for(int o = 0; o < replay.like_scores.Length; o++)
            {
                string guid = replay.like_scores[o].getGuid();
                if(friends.Contains(guid) == false)
                {
                    newFriends.Add(guid);
                }
            }

            for(int o = 0; o < replay.month_scores.Length; o++)
            {
                string guid = replay.month_scores[o].getGuid();
                if(friends.Contains(guid) == false)
                {
                    newFriends.Add(guid);
                }
            }

            for(int o = 0; o < replay.goal_scores.Length; o++)
            {
                string guid = replay.goal_scores[o].getGuid();
                if(friends.Contains(guid) == false)
                {
                    newFriends.Add(guid);
                }
            }

            for(int o = 0; o < replay.easy_scores.Length; o++)
            {
                string guid = replay.easy_scores[o].getGuid();
                if(friends.Contains(guid) == false)
                {
                    newFriends.Add(guid);
                }
            }

            for(int o = 0; o < replay.medium_scores.Length; o++)
            {
                string guid = replay.medium_scores[o].getGuid();
                if(friends.Contains(guid) == false)
                {
                    newFriends.Add(guid);
                }
            }

            for(int o = 0; o < replay.hard_scores.Length; o++)
            {
                string guid = replay.hard_scores[o].getGuid();
                if(friends.Contains(guid) == false)
                {
                    newFriends.Add(guid);
                }
            }
            if(newFriends.Count > 0)
            {
                ChatManager.Instance.chatClient.AddFriends(newFriends.ToArray());
                friends.AddRange(newFriends);
            }
        }
        else
        {
            Debug.LogError("chat is nut ready ");
        }
    }
    /// <summary>
    /// Polls every 4 seconds until the platform's local user is authenticated.
    /// </summary>
    IEnumerator waitLogin()
    {
        while(!Social.localUser.authenticated)
        {
            yield return new WaitForSeconds(4.0f);
        }
    }
}
