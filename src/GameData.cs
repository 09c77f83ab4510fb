/*
 * Keeps one player's gameplay log and achievement profile. Public static entry points check Enable
 * and forward to Current, the cached instance for ConfigFile.UserId. Each instance method builds a
 * timestamped action, queues it with AddAction, and may update counters, XP totals and one-time
 * achievement flags. A background thread per instance drains the queue into an append-only
 * <guid>.data file, writing a ushort type id from initTypes and then the action's own bytes; it
 * pauses while Uploading or LockWriting is set. Counters and flags are kept separately in a
 * .profile file that SaveProfile writes and Load reads back in the same field order, and SetData
 * can overwrite them from a server reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameData
{
    /// <summary>
    /// Global switch read by every public static entry point before it touches Current. When false,
    /// no profile is created or loaded through those paths, and AddAction drops whatever still
    /// reaches it.
    /// </summary>
    public static bool Enable = true;
    /// <summary>
    /// Written as the first float of every .profile file. Load compares the stored value against
    /// fixed thresholds to decide which optional blocks the file contains.
    /// </summary>
    const float version = 0.7f;
	/// <summary>
	/// Instance cache keyed by guid. Get adds at most one instance per guid, so each guid gets a
	/// single open .data stream and a single writer thread. Entries are never removed, including by
	/// DestroyAll.
	/// </summary>
	static Dictionary<string, GameData> profiles = new Dictionary<string, GameData>();
	private string guid;
	/// <summary>
	/// While true, DoWriting leaves queued actions in memory instead of writing them.
	/// _SessionStarted sets it and the session end methods clear it.
	/// </summary>
	private bool lockWriting = false;
	
	/// <summary>
	/// Appended to actionsToWrite and then cleared whenever LockWriting changes from true to false.
	/// </summary>
	List<ActionV0> actionsPending = new List<ActionV0>();
	/// <summary>
	/// FIFO queue shared between the game thread (AddAction, LockWriting) and the writer thread.
	/// Every add, peek and remove takes a lock on the list itself.
	/// </summary>
	List<ActionV0> actionsToWrite = new List<ActionV0>();
	/// <summary>
	/// Maps the ushort written before each record to its action type. initTypes builds it lazily on
	/// the first writer thread to start; typeToId is the exact inverse.
	/// </summary>
	static Dictionary<ushort, Type> types = null;
	static Dictionary<Type, ushort> typeToId = null;

    private int offsetOfUploaded;
    /// <summary>
    /// Appends to &lt;guid&gt;.data. It is null after FlushAndClose until onSuccess or onFailed
    /// opens a new one.
    /// </summary>
    BinaryWriter writer;
    /// <summary>
    /// Serialises every write, flush and close of writer between the writer thread and
    /// FlushAndClose or Destroy.
    /// </summary>
    private readonly object writerLock = new object();
    BinaryReader reader;
    Thread workerThread;
    /// <summary>
    /// Set by Destroy. The writer thread checks it once per outer pass, so the thread ends after
    /// its current drain and at most one more 100 ms sleep.
    /// </summary>
    private bool stopThread;
    /// <summary>
    /// Grows by 2 bytes for the id plus GetBytesSize of each record written. For example, an action
    /// reporting 8 bytes adds 10.
    /// </summary>
    public double TotalWrittenSize;
    public int TotalActionsWritten;
    public double TotalUploaded;
    /// <summary>
    /// True while DoWriting is serialising one record. The writer thread resets it after success
    /// and after a caught exception.
    /// </summary>
    public bool Writing ;
    /// <summary>
    /// Length of the .data file at the moment it was last opened (constructor, onSuccess,
    /// onFailed). Later writes do not update it.
    /// </summary>
    public double FileSize;
    private int readOffset;
    private char[] buffer = new char[4];
    public int TotalActionsUploaded;
    public bool Uploading;
    /// <summary>
    /// Raised by addXP with this instance as sender and the added amount, boxed, as data.
    /// </summary>
    public event OnEventHandler OnAddXP;

    /// <summary>
    /// Lifetime statistics from here on are saved to .profile by SaveProfile, restored by Load and
    /// replaced wholesale by SetData.
    /// </summary>
    public int FootballWinCount;
    public int FootballLoseCount;
    public int FootballDrawCount;
    public int CompleteGameCount;
    public int HighestScoreCount;
    public int HotTrickCount;
    public int SaveGoalCount;
    public int ShameGoalCount;
    public int PoolShotCount;
    public int OverTimeGoalsCount;
    public int LongGoalCount;
    public int ExtraTimeAddedCount;
    public int GoalsCount;
    public int Score;
    public float WallWalkPeriod;
    public float WallWalkPeriodOnline;
    public bool done_Goal;
    public int GoalCount;
    public int ConeEasyCount;
    public int ConeMediumCount;
    public int ConeHardCount;
    public int ConeMultiCount;
    /// <summary>
    /// MYXP and the day, week, month and competition totals below all grow together in addXP.
    /// competition_xp is not part of the .profile format, so it holds only what SetData or addXP
    /// put there in this run.
    /// </summary>
    public int MYXP;
    public int day_xp;
    public int week_xp;
    public int month_xp;
    public int competition_xp;
    public int wheelie_v1;
    public float WheeliePeriod;
    public float AirTimeBest;
    public float AirTimeTotal;
    public int Wheelie1;
    public int Wheelie2;
    public int Wheelie3;
    public int Wheelie4;
    public int TyreBurst2;
    public int TyreBurst4;
    public int BulbBurst5;
    public int BulbBurst20;
    public int BulbBurst200;
    public int Donut10;
    public int Donut20;
    public int Donut50;
    public int FireDriftSolo;
    public int FireDriftMulti;
    public int FireDriftMulti5;
    public int VideoRecordedCount;
    public bool done_RecordVideo;
    public int CreditVisit;
    public string DuneTime;
    public int dune_1_seconds;
    public int dune_2_seconds;
    public int dune_3_seconds;
    public int dune_4_seconds;
    public int dune_5_seconds;
    public int snowman_hit;
    public bool done_SnowManBursted;
    public int snowman_hat_off;
    public bool done_HatsOff;
    public int DidValidateScore;
    public int gold_medals;
    public int silver_medals;
    public int bronze_medals;
    public int ad_video_watched;
    public int profile_page_visited;
    public int falcon_sits_on_car_hood;
    public bool done_FalconSitsOnCarHood;
    public int tiger_hits;
    public bool done_TigerHits;
    public double raceTime;
    public float driftOnlineRank;
    public bool done_BulbBurstSingle;
    public bool done_BlownTire;
    public bool done_Doughnut;
    public bool done_Wheelie;
    public bool done_SideWheel;
    public bool done_AirTime;
    /// <summary>
    /// One-time achievement flags. Event methods set each flag the first time its threshold is met
    /// and grant 500 XP. SetData recomputes them from the server counts.
    /// </summary>
    public bool firstTimeOnlineGoal;
    public bool loneRanger;
    public bool warmingUp;
    public bool wallRun;
    public bool Nightwalker;
    public bool Daywalker;
    public bool Veteran;
    public bool KingOfTheField;
    public bool ArtisticStreak;
    public bool FlyingKick;
    public bool FlyingSave;
    public bool GoTurbo;
    public bool FlyingMarvel;
    public bool NitroHungry;
    public bool Champion;
    public bool WheelDeal;
    public bool RocketRage;
    public bool Rampage;
    public bool BeastMode;
    public bool Hattrick;
    public int onlineNightModeCount;
    public int onlineDayModeCount;
    public int totalOnlineGamesCount;
    public int winOnlineGamesCount;
    public int saveDecalCount;
    public int flyGoalSaveCount;
    public int flyGoalKickCount;
    public int freeModeCount;
    public int onlineGoalsCount;
    public int freeGoalMax;
    public int onlineGoalMax;
    public float totalOnlineNosTime;
    public float sessionBestOnlineNosTime;
    public float totalOnlineJumpTime;
    public float sessionBestOnlineJumpTime;
    /// <summary>
    /// Session currently in progress. It holds per-session counters (donuts, bursts, wheelies,
    /// goals), so milestones tested with modulo count within one session, not over the lifetime.
    /// </summary>
    private SessionV0 currentSession;
    /// <summary>
    /// Time.time captured by _NosOn and _JumpOn. The matching off methods subtract it to get the
    /// burst length in seconds.
    /// </summary>
    private float nosOnTime;
    private float jumpOnTime;
    /// <summary>
    /// Receives nos, smoke and effect rewards for collected items; rewards are skipped while it is
    /// not set.
    /// </summary>
    public RelayGUIInput rInput;
    /// <summary>
    /// Stays at 50 until Load or SetData supplies a stored value.
    /// </summary>
    public int ad_video_watched_max = 50;
    /// <summary>
    /// Ad views per car id. VideoAdWatched compares the count against the product's maxAdCount.
    /// </summary>
    public Dictionary<string, int> ad_video_watched_cars = new Dictionary<string, int>();
    /// <summary>
    /// Default rank until Load (file version above 0.1) or SetData replaces it.
    /// </summary>
    public int rank = 10000;
    public List<DriftOnlineMatch> driftOnlineMatches = new List<DriftOnlineMatch>();
    /// <summary>
    /// Every session started in this run is appended and kept.
    /// </summary>
    private List<SessionV0> sessions = new List<SessionV0>();
    /// <summary>
    /// A value of -1 means no start has been recorded yet; the finish methods then enqueue their
    /// action but grant no XP. The race start fields below use the same sentinel.
    /// </summary>
    private float duneTimeStart = -1f;
    private float raceTimeStart = -1f;
    private float race2TimeStart = -1f;

    /// <summary>
    /// Only Get calls this, so there is one instance per guid.
    /// </summary>
    private GameData(string guid)
	{
		this.guid = guid;
        try
        {
            // FileMode.Append creates the file if it is absent and positions the stream at its
            // end, so earlier records are kept and new ones follow them.
            FileStream stream = new FileStream(Application.persistentDataPath + "/" + guid + ".data", FileMode.Append);
            FileSize = stream.Length;
            writer = new BinaryWriter(stream);

	        // The thread runs DoWriting until Destroy sets stopThread. It is not a background
	        // thread, so it keeps running until that flag is set.
	        workerThread = new Thread(DoWriting);
	        workerThread.Start();
        }
        catch (Exception ex)
        {
            // If opening the file fails, neither writer nor thread exists. Actions still queue in
            // memory, but nothing drains them.
            Debug.LogException(ex);
        }
	}

    /// <summary>
    /// Has no Enable check of its own; AddAction still applies it. It enqueues a bare ActionV0,
    /// which is written with id 0.
    /// </summary>
    public static void WriteActionV0()
    {

        Current._WriteActionV0();
    }

    private void _WriteActionV0()
    {
        ActionV0 act = new ActionV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
    }

    /// <summary>
    /// Each static wrapper checks Enable before reading Current so that disabled logging never
    /// creates or loads a profile. The private twin checks again for direct callers; the same
    /// pattern repeats for every event below.
    /// </summary>
    public static void ApplicationStarted()
	{
        if(!Enable) return;
        Current._ApplicationStarted();
	}
	private void _ApplicationStarted()
	{
        if (!Enable) return;
        

        // Most actions are stamped with DateTime.UtcNow.ToOADate(): days since 30 December 1899 as
        // a double, with the time of day as the fraction (noon UTC ends in .5). The dune and race
        // actions use Time.time instead.
        ApplicationStartedV0 act = new ApplicationStartedV0();
		act.Time = DateTime.UtcNow.ToOADate();
		AddAction(act);
	}
    public static void CreditVisited()
    {
        if (!Enable) return;
        Current._CreditVisited();
    }

    private void _CreditVisited()
    {
        if (!Enable) return;
        

        CreditVisitV0 act = new CreditVisitV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
    }

    public static void FalconSitsOnCarHood()
	{
        if (!Enable) return;
        Current._FalconSitsOnCarHood();
    }
	/// <summary>
	/// The first sighting grants 500 XP; later ones grant 3. The counter rises every time.
	/// </summary>
	private void _FalconSitsOnCarHood()
    {
        if (!Enable) return;
        FalconSitsOnCarHoodV1 act = new FalconSitsOnCarHoodV1();

		act.Time = DateTime.UtcNow.ToOADate();
		AddAction(act);

        if (!done_FalconSitsOnCarHood)
        {
            addXP(500);
            done_FalconSitsOnCarHood = true;
        }
        else
        {
            addXP(3);
        }
        falcon_sits_on_car_hood++;

        // Unlock is called on every sighting, not only the first.
        AchievementsHandler.Unlock(AchievementsHandler.Achievements.FalconSitsOnCarHood);
	}



    /// <summary>
    /// Each read goes through Get with the current user id, so switching ConfigFile.UserId switches
    /// which cached instance receives events.
    /// </summary>
    public static GameData Current
	{
		get
		{
			return Get(ConfigFile.UserId);
		}
	}

	
	/// <summary>
	/// Creates the instance on first request and runs Load exactly once. loaded becomes true even
	/// when Load returned early or logged an error, so a missing or unreadable profile leaves
	/// default values and is not retried.
	/// </summary>
	public static GameData Get(string guid)
	{
		if( !profiles.ContainsKey(guid) )
		{
			profiles[guid] = new GameData(guid);
		}

	    if (profiles[guid].loaded == false)
	    {
            
            
            profiles[guid].Load();
	        profiles[guid].loaded = true;
	    }

		return profiles[guid];
	}
	
	public string Guid 
	{
		get
		{
			return guid;
		}
	}

	
	/// <summary>
	/// Only a real change of value has an effect. Turning it off moves actionsPending into the
	/// writer queue in one locked AddRange, keeping their order behind anything already queued.
	/// </summary>
	public bool LockWriting
	{
		get
		{
			return lockWriting;
		}
		set
		{
			if( lockWriting != value )
			{
				lockWriting = value;
				// The AddRange happens under the queue lock, but the Clear of actionsPending
				// happens outside it.
				if( !lockWriting )
				{
					lock(actionsToWrite)
					{
						actionsToWrite.AddRange(actionsPending);
					}
					actionsPending.Clear();
				}
			}
		}
	}

    /// <summary>
    /// Writer thread loop. Each pass writes queued records in FIFO order until the queue empties,
    /// an upload starts or writing is locked. It then flushes and sleeps 100 ms, so an idle queue
    /// is polled about ten times a second.
    /// </summary>
    void DoWriting()
    {
        // Builds the id table on this thread before any record needs an id.
        if (types == null) initTypes();
        try
        {
            while (!stopThread)
            {
                // Uploading and LockWriting are read without a lock and only pause draining;
                // queued actions are not lost while either is set.
                while (actionsToWrite.Count > 0 && !Uploading && !LockWriting)
                {
                    if(this == null)
                    {
                        Debug.LogError("GameData is null , Stop thread");
                        break;
                    }
                    try
                    {
                        Type type = typeof(ActionV0);
                        ActionV0 act = null;
                        // The head is only peeked here. It is removed after a successful write, so
                        // an action whose write throws stays at the head and is retried on the
                        // next pass.
                        lock (actionsToWrite)
                        {
                            act = actionsToWrite[0];
                            type = act.GetType();
                        }
                        // An action type absent from initTypes cannot be given an id, so it is
                        // logged and dropped instead of blocking the queue.
                        if (!types.ContainsValue(type))
                        {
                            Debug.LogError("Type " + type + " Not found");
                            lock (actionsToWrite)
                            {
                                actionsToWrite.RemoveAt(0);
                            }
                            continue;
                        }
                        Writing = true;
                        var id = typeToId[type];
                        lock (writerLock)
                        {
                        if(writer == null)
                        {
                            continue;
                        }
                        // Record layout: a 2-byte little-endian id followed by the action's own
                        // serialisation. For example, GoalV2 maps to 77 and starts with bytes 4D
                        // 00.
                        writer.Write(id);
                        if (writer == null)
                        {
                            continue;
                        }
                        act.Write(writer);
                        }

                        // Removal happens only after the bytes are handed to the writer, so an
                        // action is never removed without having been written.
                        lock (actionsToWrite)
                        {
                            actionsToWrite.RemoveAt(0);
                        }
                        TotalActionsWritten++;
                        TotalWrittenSize += 2 + act.GetBytesSize();
                        Writing = false;
                    }
                    catch(Exception ex)
                    {
                        Debug.LogException(ex);
                        Writing = false;
                    }
                }
                try
                {
                    // Flushing once per pass, after the drain, pushes buffered bytes to disk
                    // within about 100 ms of the queue becoming empty.
                    lock (writerLock)
                    {
                        if (writer != null)
                            writer.Flush();
                    }

                    Thread.Sleep(100);
                }
                catch(Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }catch(Exception ex)
        {
            Debug.LogException(ex);
        }
    }
    
	/// <summary>
	/// Only enqueues; the file write happens later on the writer thread. Any thread may call it
	/// because the add is locked.
	/// </summary>
	public void AddAction(ActionV0 act)
	{
        if (!Enable) return;

        
        lock (actionsToWrite)
        {
            actionsToWrite.Add(act);
        }
	}
    public void ConeCollected(long time)
    {
        writer.Write(time);
    }

    public ActionV0 ReadAction()
    {
        ActionV0 act = new ActionV0();



        return act;
    }

    public List<System.Action> ReadActions(int count)
    {
        List<System.Action> actions = new List<System.Action>();


        return actions;
    }

    bool Read()
    {
        if(reader.PeekChar() >= 0)
        {
            reader.Read(buffer, 0, 4);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does not join the thread. The thread sees stopThread on its next check and exits after its
    /// current pass.
    /// </summary>
    public void Destroy()
    {
        stopThread = true;
        lock (writerLock)
        {
            if (writer != null)
            {
                writer.Close();
            }
        }
        if (reader != null)
        {
            reader.Close();
        }
    }
    
    /// <summary>
    /// The stopped instances stay in profiles, so a later Get for the same guid returns one whose
    /// writer is closed.
    /// </summary>
    public static void DestroyAll()
    {
        foreach (var profile in profiles.Values)
        {
            profile.Destroy();
        }
    }

    /// <summary>
    /// The id table is the on-disk format of .data records: an id must never be reused for another
    /// type, and a new type needs a new id. Ids 70 to 72 have no entry.
    /// </summary>
    static void initTypes()
    {
        types = new Dictionary<ushort, Type>();
        types[0] = typeof(ActionV0);
        types[1] = typeof(SessionStartedV0);
        types[2] = typeof(SessionFinishedV0);
        types[3] = typeof(ConeSpawnedV0);
        types[4] = typeof(ConeCollectedV0);
        types[5] = typeof(FireDriftV0);
        types[6] = typeof(DonutV0);
        types[7] = typeof(WheelieV0);
        types[8] = typeof(TyreBurstV0);
        types[9] = typeof(BulbBurstV0);
        types[10] = typeof(SnowManBurstedV0);
        types[11] = typeof(VideoRecordedV0);
        types[12] = typeof(CreditVisitV0);
        types[13] = typeof(SessionClosedByUserV0);
        types[14] = typeof(NosUsedV0);
        types[15] = typeof(DonutV01);
        types[16] = typeof(TyreBurstV01);
        types[17] = typeof(BulbBurstV01);
        types[18] = typeof(SnowManBurstedV01);
        types[19] = typeof(DuneStartV0);
        types[20] = typeof(DuneFinishV0);
        types[21] = typeof(DuneFinishV1);
        types[22] = typeof(SessionStartedV1);
        types[23] = typeof(SmokeUsedV0);
        types[24] = typeof(VideoAdWatchedV0);
        types[25] = typeof(ApplicationStartedV0);
        types[26] = typeof(ProfilePageVisitedV0);
        types[27] = typeof(FalconSitsOnCarHoodV0);
        types[28] = typeof(HatsOffV0);
        types[29] = typeof(RaceStartV0);
        types[30] = typeof(RaceFinishV0);
        types[31] = typeof(RaceFinishV1);
        types[32] = typeof(TigerHitsV0);
        types[33] = typeof(VideoAdWatchedV1);
        types[34] = typeof(WheelieFrontV0);
        types[35] = typeof(WheelieRearV0);
        types[36] = typeof(WheelieSideV0);
        types[37] = typeof(TigerHitsV1);
        types[38] = typeof(FalconSitsOnCarHoodV1);
        types[39] = typeof(HatsOffV1);
        types[40] = typeof(SnowManBurstedV2);
        types[41] = typeof(VideoRecordedV1);
        types[42] = typeof(ItemSpawnedV0);
        types[43] = typeof(ItemCollectedV0);
        types[44] = typeof(BulbBurstV2);
        types[45] = typeof(TyreBurstV2);
        types[46] = typeof(DonutV2);
        types[47] = typeof(EffectUsedV0);
        types[48] = typeof(WheelieV1);
        types[49] = typeof(MogaInitializedV0);
        types[50] = typeof(SupplyUsedV0);
        types[51] = typeof(LikeUsedV0);
        types[52] = typeof(Race2StartV0);
        types[53] = typeof(Race2FinishV1);
        types[54] = typeof(AirTimeV0);
        types[55] = typeof(GoalV0);
        types[56] = typeof(FootballWinV0);
        types[57] = typeof(FootballLoseV0);
        types[58] = typeof(FootballDrawV0);
        types[59] = typeof(CompleteGameV0);
        types[60] = typeof(HighestScoreV0);
        types[61] = typeof(HotTrickV0);
        types[62] = typeof(SaveGoalV0);
        types[63] = typeof(ShameGoalV0);
        types[64] = typeof(PoolShotGoalV0);
        types[65] = typeof(OvertimeGoalV0); 
        types[66] = typeof(LongGoalV0);
        types[67] = typeof(ExtraTimeAddedV0);
        types[68] = typeof(GoalV1);
        types[69] = typeof(WallWalkV0);
        types[73] = typeof(NosOnV0);
        types[74] = typeof(NosOffV0);
        types[75] = typeof(SaveDecalV0);
        types[76] = typeof(SaveGoalV1);
        types[77] = typeof(GoalV2);
        types[78] = typeof(JumpOnV0);
        types[79] = typeof(JumpOffV0);
        types[80] = typeof(SessionStartedV3);
        types[81] = typeof(VideoAdWatchedV2);
        // Every type is listed once, so inverting the map loses nothing. For example,
        // typeToId[typeof(SessionStartedV3)] is 80.
        typeToId = new Dictionary<Type, ushort>();
        foreach(var pair in types) {
            typeToId[pair.Value] = pair.Key;
        }
    }

    /// <summary>
    /// Does nothing, and invokes neither callback, unless the local social user is authenticated.
    /// Once authenticated, NamePoster.UpdateName runs even when upload refuses because an upload is
    /// already running.
    /// </summary>
    public static void Upload(System.Action OnSucess = null , System.Action OnFailed = null)
    {
        if (!Enable) return;
        if (!Social.localUser.authenticated)
            return;
        Current.upload(OnSucess, OnFailed);
        NamePoster.UpdateName();
    }
    public static void UploadEmptyData()
    {
        if (!Enable) return;
        Current.uploadEmptyData();
    }
    /// <summary>
    /// Clears Uploading so the writer thread resumes, and opens a fresh append writer because
    /// FlushAndClose leaves writer null. onFailed below does the same, so writing continues either
    /// way.
    /// </summary>
    private void onSuccess()
    {
        Uploading = false;
        FileStream stream = new FileStream(Application.persistentDataPath + "/" + guid + ".data", FileMode.Append);
        FileSize = stream.Length;
        writer = new BinaryWriter(stream);
    
    }
    
     
    private void onFailed()
    {
        Uploading =false;
        FileStream stream = new FileStream(Application.persistentDataPath + "/" + guid + ".data", FileMode.Append);
        FileSize = stream.Length;
        writer = new BinaryWriter(stream);
    }

    /// <summary>
    /// The Uploading check prevents a second uploader object while one is active. The uploader
    /// lives on its own GameObject that survives scene loads.
    /// </summary>
    void upload(System.Action _onSuccess, System.Action _onFailed)
    {
        if (!Enable) return;
        if (Uploading)
        {
            Debug.LogError("Already uploading");
            return;
        }
        try
        {
            var go = new GameObject();
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.name = "uploader";
            var comp = go.AddComponent<GameDataUploader>();
            comp.Profile = this;
            // This instance's handlers are subscribed before the caller's. Multicast delegates run
            // in subscription order, so the writer is reopened before the caller's callback runs.
            comp.OnSucceed += onSuccess;
            comp.OnFailed += onFailed;
            if (_onSuccess != null)
                comp.OnSucceed += _onSuccess;
            if(_onFailed != null)
                comp.OnFailed += _onFailed;
        }
        catch(Exception ex)
        {
            Debug.LogException(ex);
        }
    }
    /// <summary>
    /// A throwaway GameObject hosts the coroutine, because a plain class cannot start one; the
    /// coroutine destroys the object when the request finishes.
    /// </summary>
    void uploadEmptyData()
    {
        var go = new GameObject();
        UnityEngine.Object.DontDestroyOnLoad(go);
        go.name = "uploaderEmpty";
        var comp = go.AddComponent<GameDataHelper>();
        comp.StartCoroutine(uploadEmptyData(go));
    }
    /// <summary>
    /// Posts identity fields with no gameplay data and ignores the reply. An exception while
    /// filling the form is logged and the request is still sent with the fields added so far.
    /// </summary>
    IEnumerator uploadEmptyData(GameObject obj)
    {

        WWWForm form = new WWWForm();
        try
        {
            form.AddField("user", ConfigFile.UserId);
            form.AddField("accessToken", ConfigFile.UserToken);

            var playerName = PlayerPrefsWrapper.GetString("playerName", string.Empty);
            form.AddField("userName", playerName);

            var guid = PlayerPrefsWrapper.GetString("GUI", string.Empty);
            form.AddField("guid", guid);

            form.AddField("version", 14);
            form.AddField("bundle", GameConfig.bundleIdentifier);

        }
        catch(Exception ex)
        {
            Debug.LogException(ex);
        }
        
        string url = ConfigFile.SERVER_URL + "PostGameData";
       
        WWW www = new WWW(url, form);
        // Suspends until the request completes, successfully or not. The host object is destroyed
        // afterwards in both cases.
        yield return www;

        UnityEngine.Object.Destroy(obj);
    }

    /// <summary>
    /// Swapping writer to a local and nulling the field under writerLock lets the writer thread's
    /// null checks see the closed state at once. The .data file stays unwritten until onSuccess or
    /// onFailed reopens it.
    /// </summary>
    public void FlushAndClose()
    {
        lock (writerLock)
        {
            var writer = this.writer;
            this.writer = null;
            if (writer != null)
            {
                writer.Flush();
                writer.Close();
            }
        }

    }

    /// <summary>
    /// Replaces local statistics with the server's values, then derives every achievement flag from
    /// those counts and saves the result to .profile. Flags earned locally but not reflected in the
    /// reply are overwritten.
    /// </summary>
    public void SetData(PostGameDataReturn postReply)
    {
        var ach = postReply.achivements;

        FootballWinCount = ach.football_win;
        FootballLoseCount = ach.football_lose;
        FootballDrawCount = ach.football_draw;
        CompleteGameCount = ach.football_complete_game;
        HighestScoreCount = ach.football_highest_score;
        HotTrickCount = ach.football_hot_trick;
        SaveGoalCount = ach.football_save_goal;
        ShameGoalCount = ach.football_shame_goal;
        PoolShotCount = ach.football_pool_shot_goal;
        OverTimeGoalsCount = ach.football_overtime_goal;
        LongGoalCount = ach.football_long_goal;
        ExtraTimeAddedCount = ach.football_extra_time_added;
        GoalsCount = ach.football_goal_count;
        Score = ach.football_score;
        done_Goal = ach.done_goal;
        GoalCount = ach.goal_count;

        // Cone totals add the server score field and the achievement field. For example,
        // easy_score 12 and easy_cones 3 give ConeEasyCount 15.
        ConeMultiCount = postReply.multi_score + ach.multi_cones;
        ConeHardCount = postReply.hard_score + ach.hard_cones;
        ConeMediumCount = postReply.medium_score + ach.medium_cones;
        ConeEasyCount = postReply.easy_score + ach.easy_cones;

        MYXP = postReply.score;
        day_xp = postReply.day_score;
        week_xp = postReply.week_score;
        month_xp = postReply.month_score;
        competition_xp = postReply.competition_score;

        wheelie_v1 = ach.wheelie_v1;
        WheeliePeriod = (float)ach.wheelie;
        WallWalkPeriod = (float)ach.football_wall_walk;
        AirTimeBest = (float)ach.air_time_best;
        AirTimeTotal = (float)ach.air_time_total;
        Wheelie1 = ach.wheelie_1;
        Wheelie2 = ach.wheelie_2;
        Wheelie3 = ach.wheelie_3;
        Wheelie4 = ach.wheelie_4;
        done_Wheelie = ach.done_Wheelie;
        done_SideWheel = ach.done_SideWheel;
        done_BlownTire = ach.done_BlownTire;
        TyreBurst2 = ach.two_tyres_burst;
        TyreBurst4 = ach.four_tyres_burst;
        done_BulbBurstSingle = ach.done_BulbBurstSingle;
        BulbBurst5 = ach.airport_burst_5;
        BulbBurst20 = ach.airport_burst_20;
        BulbBurst200 = ach.airport_burst_200;
        done_Doughnut = ach.done_Doughnut;
        Donut10 = ach._360_10;
        Donut20 = ach._360_20;
        Donut50 = ach._360_50;
        FireDriftSolo = ach.fire_drift_solo;
        FireDriftMulti = ach.fire_drift_multi;
        FireDriftMulti5 = ach.fire_drift_multi_5;
        VideoRecordedCount = ach.video_recorded;
        done_RecordVideo = ach.done_RecordVideo;
        CreditVisit = ach.credit_visit;
        DuneTime = ach.dune.ToString();
        dune_1_seconds = ach.dune_1_seconds;
        dune_2_seconds = ach.dune_2_seconds;
        dune_3_seconds = ach.dune_3_seconds;
        dune_4_seconds = ach.dune_4_seconds;
        dune_5_seconds = ach.dune_5_seconds;
        snowman_hit = ach.snowman_hit;
        done_SnowManBursted = ach.done_SnowManBursted;
        snowman_hat_off = ach.snowman_hat_off;
        done_HatsOff = ach.done_HatsOff;
        DidValidateScore = 1;

        gold_medals = postReply.gold_medals;
        silver_medals = postReply.silver_medals;
        bronze_medals = postReply.bronze_medals;
        ad_video_watched_max = postReply.ad_video_watched_max;
        // Sums both server versions of the ad counter, for example 4 + 2 = 6.
        ad_video_watched = ach.ad_video_watched + ach.ad_video_watched_v1;
        ad_video_watched_cars = ach.car_ad_video_watched;
        profile_page_visited = ach.profile_page_visited;
        falcon_sits_on_car_hood = ach.falcon_sits_on_car_hood;
        done_FalconSitsOnCarHood = ach.done_FalconSitsOnCarHood;
        tiger_hits = ach.tiger_hits;
        done_TigerHits = ach.done_TigerHits;
        raceTime = ach.race;
        rank = postReply.rank;
        // Marks the instance as loaded so Get does not run Load over these values.
        loaded = true;

        totalOnlineNosTime = (float)ach.online_nos_time_total;
        sessionBestOnlineNosTime = (float)ach.online_nos_time_max;
        totalOnlineJumpTime = (float)ach.online_jump_time_total;
        sessionBestOnlineJumpTime = (float)ach.online_jump_time_max;
        WallWalkPeriodOnline = (float)ach.online_wallwalk;
        totalOnlineGamesCount = ach.online_game_count;
        onlineDayModeCount = ach.online_day_count;
        onlineNightModeCount = ach.online_night_count;
        winOnlineGamesCount = ach.online_win;
        saveDecalCount = ach.save_decal;
        onlineGoalsCount = ach.online_goal;
        // The thresholds below match those in the event methods. For example, WallWalkPeriodOnline
        // 300 s gives 300 / 60 = 5, so wallRun is true.
        firstTimeOnlineGoal = onlineGoalsCount > 0;
        freeModeCount = ach.lone_ranger_count;
        freeGoalMax = ach.free_goal_max;
        onlineGoalMax = ach.online_goal_max;

        loneRanger = freeGoalMax >= 10;
        warmingUp = winOnlineGamesCount > 0;
        wallRun = WallWalkPeriodOnline / 60f >= 5f;
        Nightwalker = onlineNightModeCount >= 10;
        Daywalker = onlineDayModeCount >= 10;
        Veteran = totalOnlineGamesCount >= 100;
        KingOfTheField = winOnlineGamesCount >= 30;
        ArtisticStreak = saveDecalCount > 0;
        flyGoalKickCount = ach.fly_kick_count;
        FlyingKick = flyGoalKickCount > 0;
        flyGoalSaveCount = ach.fly_save_count;
        FlyingSave = flyGoalSaveCount > 0;
        GoTurbo = totalOnlineNosTime / 60f >= 5f;
        FlyingMarvel = totalOnlineJumpTime / 60f >= 10f;
        // The best NOS time is halved before comparing. NitroHungry therefore needs a stored value
        // of at least 20 and RocketRage at least 100.
        NitroHungry = sessionBestOnlineNosTime / 2f >= 10f;
        Champion = winOnlineGamesCount >= 100;
        WheelDeal = ach.done_wheeldeal;
        RocketRage = sessionBestOnlineNosTime / 2f >= 50f;
        Rampage = onlineGoalMax >= 10;
        BeastMode = onlineGoalMax >= 15;
        Hattrick = HotTrickCount > 0;

        // Only this method, among those here, calls SaveProfile, so server data reaches disk
        // immediately.
        SaveProfile();
    }

    /// <summary>
    /// Reads .profile in exactly the order SaveProfile writes it. Blocks added in later format
    /// versions are read only when the stored version exceeds their threshold. The file name comes
    /// from ConfigFile.UserId, not from this instance's guid; for Current the two are the same.
    /// </summary>
    void Load()
    {
        FileStream stream = null;
        try
        {
            string userId = ConfigFile.UserId;
            stream = new FileStream(Application.persistentDataPath + "/" + userId + ".profile", FileMode.Open);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            // A missing or locked file leaves every field at its default or previous value.
            return;
        }

        BinaryReader profileReader = null;
        try
        {
            profileReader = new BinaryReader(stream);
            // Example: a file stamped 0.35 skips the football block, the goal block, wall walk and
            // air time. It then reads the booleans gated at 0.3, tiger_hits, rank and the car
            // dictionary, followed by the ungated online block.
            float fileVersion = profileReader.ReadSingle();

            // The float version is compared with float constants. The 0.7f written today passes
            // every check.
            if (fileVersion > 0.6f)
            {
                FootballWinCount = profileReader.ReadInt32();
                FootballLoseCount = profileReader.ReadInt32();
                FootballDrawCount = profileReader.ReadInt32();
                CompleteGameCount = profileReader.ReadInt32();
                HighestScoreCount = profileReader.ReadInt32();
                HotTrickCount = profileReader.ReadInt32();
                SaveGoalCount = profileReader.ReadInt32();
                ShameGoalCount = profileReader.ReadInt32();
                PoolShotCount = profileReader.ReadInt32();
                OverTimeGoalsCount = profileReader.ReadInt32();
                LongGoalCount = profileReader.ReadInt32();
                ExtraTimeAddedCount = profileReader.ReadInt32();
                GoalsCount = profileReader.ReadInt32();
                Score = profileReader.ReadInt32();
            }
            if (fileVersion > 0.5)
            {
                done_Goal = profileReader.ReadBoolean();
                GoalCount = profileReader.ReadInt32();
            }

            ConeEasyCount = profileReader.ReadInt32();
            ConeMediumCount = profileReader.ReadInt32();
            ConeHardCount = profileReader.ReadInt32();
            ConeMultiCount = profileReader.ReadInt32();
            MYXP = profileReader.ReadInt32();
            day_xp = profileReader.ReadInt32();
            week_xp = profileReader.ReadInt32();
            month_xp = profileReader.ReadInt32();
            wheelie_v1 = profileReader.ReadInt32();
            WheeliePeriod = profileReader.ReadSingle();

            if (fileVersion > 0.6f)
                WallWalkPeriod = profileReader.ReadSingle();

            if (fileVersion > 0.4f)
            {
                AirTimeBest = profileReader.ReadSingle();
                AirTimeTotal = profileReader.ReadSingle();
            }

            Wheelie1 = profileReader.ReadInt32();
            Wheelie2 = profileReader.ReadInt32();
            Wheelie3 = profileReader.ReadInt32();
            Wheelie4 = profileReader.ReadInt32();

            if (fileVersion > 0.3f)
            {
                done_Wheelie = profileReader.ReadBoolean();
                done_SideWheel = profileReader.ReadBoolean();
                done_BlownTire = profileReader.ReadBoolean();
            }

            TyreBurst2 = profileReader.ReadInt32();
            TyreBurst4 = profileReader.ReadInt32();

            if (fileVersion > 0.3f)
                done_BulbBurstSingle = profileReader.ReadBoolean();

            BulbBurst5 = profileReader.ReadInt32();
            BulbBurst20 = profileReader.ReadInt32();
            BulbBurst200 = profileReader.ReadInt32();

            if (fileVersion > 0.3f)
                done_Doughnut = profileReader.ReadBoolean();

            Donut10 = profileReader.ReadInt32();
            Donut20 = profileReader.ReadInt32();
            Donut50 = profileReader.ReadInt32();
            FireDriftSolo = profileReader.ReadInt32();
            FireDriftMulti = profileReader.ReadInt32();
            FireDriftMulti5 = profileReader.ReadInt32();
            VideoRecordedCount = profileReader.ReadInt32();

            if (fileVersion > 0.3f)
                done_RecordVideo = profileReader.ReadBoolean();

            CreditVisit = profileReader.ReadInt32();
            DuneTime = profileReader.ReadString();
            dune_1_seconds = profileReader.ReadInt32();
            dune_2_seconds = profileReader.ReadInt32();
            dune_3_seconds = profileReader.ReadInt32();
            dune_4_seconds = profileReader.ReadInt32();
            dune_5_seconds = profileReader.ReadInt32();
            snowman_hit = profileReader.ReadInt32();

            if (fileVersion > 0.3f)
                done_SnowManBursted = profileReader.ReadBoolean();

            snowman_hat_off = profileReader.ReadInt32();

            if (fileVersion > 0.3f)
                done_HatsOff = profileReader.ReadBoolean();

            DidValidateScore = profileReader.ReadInt32();
            gold_medals = profileReader.ReadInt32();
            silver_medals = profileReader.ReadInt32();
            bronze_medals = profileReader.ReadInt32();
            ad_video_watched_max = profileReader.ReadInt32();
            ad_video_watched = profileReader.ReadInt32();
            profile_page_visited = profileReader.ReadInt32();
            falcon_sits_on_car_hood = profileReader.ReadInt32();

            if (fileVersion > 0.3f)
                done_FalconSitsOnCarHood = profileReader.ReadBoolean();

            if (fileVersion > 0.1f)
            {
                tiger_hits = profileReader.ReadInt32();
                if (fileVersion > 0.3f)
                    done_TigerHits = profileReader.ReadBoolean();
                rank = profileReader.ReadInt32();
            }

            // The dictionary is replaced, not merged. It is stored as an int count followed by
            // that many length-prefixed id and int pairs.
            if (fileVersion > 0.2f)
            {
                ad_video_watched_cars = new Dictionary<string, int>();
                int carCount = profileReader.ReadInt32();
                for (int i = 0; i < carCount; i++)
                {
                    string carId = profileReader.ReadString();
                    ad_video_watched_cars[carId] = profileReader.ReadInt32();
                }
            }

            // The online block has no version gate, so every file read here must contain it.
            firstTimeOnlineGoal = profileReader.ReadBoolean();
            loneRanger = profileReader.ReadBoolean();
            warmingUp = profileReader.ReadBoolean();
            WallWalkPeriodOnline = profileReader.ReadSingle();
            wallRun = profileReader.ReadBoolean();
            Nightwalker = profileReader.ReadBoolean();
            Daywalker = profileReader.ReadBoolean();
            Veteran = profileReader.ReadBoolean();
            onlineNightModeCount = profileReader.ReadInt32();
            onlineDayModeCount = profileReader.ReadInt32();
            totalOnlineGamesCount = profileReader.ReadInt32();
            KingOfTheField = profileReader.ReadBoolean();
            winOnlineGamesCount = profileReader.ReadInt32();
            ArtisticStreak = profileReader.ReadBoolean();
            FlyingKick = profileReader.ReadBoolean();
            FlyingSave = profileReader.ReadBoolean();
            saveDecalCount = profileReader.ReadInt32();
            flyGoalSaveCount = profileReader.ReadInt32();
            flyGoalKickCount = profileReader.ReadInt32();
            freeModeCount = profileReader.ReadInt32();
            onlineGoalsCount = profileReader.ReadInt32();
            totalOnlineNosTime = profileReader.ReadSingle();
            sessionBestOnlineNosTime = profileReader.ReadSingle();
            totalOnlineJumpTime = profileReader.ReadSingle();
            sessionBestOnlineJumpTime = profileReader.ReadSingle();
            GoTurbo = profileReader.ReadBoolean();
            FlyingMarvel = profileReader.ReadBoolean();
            NitroHungry = profileReader.ReadBoolean();
            Champion = profileReader.ReadBoolean();
            WheelDeal = profileReader.ReadBoolean();
            RocketRage = profileReader.ReadBoolean();
            Rampage = profileReader.ReadBoolean();
            BeastMode = profileReader.ReadBoolean();
            Hattrick = profileReader.ReadBoolean();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
        // Runs after a read error too. Fields read before the error keep their new values; the
        // rest keep what they had.
        profileReader.Close();
    }

    /// <summary>
    /// FileMode.Create truncates any existing file. If a write throws partway, the file is left
    /// shorter than Load expects.
    /// </summary>
    public void SaveProfile()
    {
        FileStream stream = null;
        try
        {
            string userId = ConfigFile.UserId;
            stream = new FileStream(Application.persistentDataPath + "/" + userId + ".profile", FileMode.Create);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            return;
        }

        BinaryWriter profileWriter = null;
        try
        {
            profileWriter = new BinaryWriter(stream);
            // Every field is written unconditionally in the current layout. A new field must go in
            // the same position here and in Load, with a higher version constant and a matching
            // gate in Load.
            profileWriter.Write(version);
            profileWriter.Write(FootballWinCount);
            profileWriter.Write(FootballLoseCount);
            profileWriter.Write(FootballDrawCount);
            profileWriter.Write(CompleteGameCount);
            profileWriter.Write(HighestScoreCount);
            profileWriter.Write(HotTrickCount);
            profileWriter.Write(SaveGoalCount);
            profileWriter.Write(ShameGoalCount);
            profileWriter.Write(PoolShotCount);
            profileWriter.Write(OverTimeGoalsCount);
            profileWriter.Write(LongGoalCount);
            profileWriter.Write(ExtraTimeAddedCount);
            profileWriter.Write(GoalsCount);
            profileWriter.Write(Score);
            profileWriter.Write(done_Goal);
            profileWriter.Write(GoalCount);
            profileWriter.Write(ConeEasyCount);
            profileWriter.Write(ConeMediumCount);
            profileWriter.Write(ConeHardCount);
            profileWriter.Write(ConeMultiCount);
            profileWriter.Write(MYXP);
            profileWriter.Write(day_xp);
            profileWriter.Write(week_xp);
            profileWriter.Write(month_xp);
            profileWriter.Write(wheelie_v1);
            profileWriter.Write(WheeliePeriod);
            profileWriter.Write(WallWalkPeriod);
            profileWriter.Write(AirTimeBest);
            profileWriter.Write(AirTimeTotal);
            profileWriter.Write(Wheelie1);
            profileWriter.Write(Wheelie2);
            profileWriter.Write(Wheelie3);
            profileWriter.Write(Wheelie4);
            profileWriter.Write(done_Wheelie);
            profileWriter.Write(done_SideWheel);
            profileWriter.Write(done_BlownTire);
            profileWriter.Write(TyreBurst2);
            profileWriter.Write(TyreBurst4);
            profileWriter.Write(done_BulbBurstSingle);
            profileWriter.Write(BulbBurst5);
            profileWriter.Write(BulbBurst20);
            profileWriter.Write(BulbBurst200);
            profileWriter.Write(done_Doughnut);
            profileWriter.Write(Donut10);
            profileWriter.Write(Donut20);
            profileWriter.Write(Donut50);
            profileWriter.Write(FireDriftSolo);
            profileWriter.Write(FireDriftMulti);
            profileWriter.Write(FireDriftMulti5);
            profileWriter.Write(VideoRecordedCount);
            profileWriter.Write(done_RecordVideo);
            profileWriter.Write(CreditVisit);
            // BinaryWriter.Write(string) throws on null, so a null DuneTime is written as an empty
            // string.
            profileWriter.Write(string.IsNullOrEmpty(DuneTime) ? string.Empty : DuneTime);
            profileWriter.Write(dune_1_seconds);
            profileWriter.Write(dune_2_seconds);
            profileWriter.Write(dune_3_seconds);
            profileWriter.Write(dune_4_seconds);
            profileWriter.Write(dune_5_seconds);
            profileWriter.Write(snowman_hit);
            profileWriter.Write(done_SnowManBursted);
            profileWriter.Write(snowman_hat_off);
            profileWriter.Write(done_HatsOff);
            profileWriter.Write(DidValidateScore);
            profileWriter.Write(gold_medals);
            profileWriter.Write(silver_medals);
            profileWriter.Write(bronze_medals);
            profileWriter.Write(ad_video_watched_max);
            profileWriter.Write(ad_video_watched);
            profileWriter.Write(profile_page_visited);
            profileWriter.Write(falcon_sits_on_car_hood);
            profileWriter.Write(done_FalconSitsOnCarHood);
            profileWriter.Write(tiger_hits);
            profileWriter.Write(done_TigerHits);
            profileWriter.Write(rank);

            // A null or empty dictionary is written as count 0, which Load reads back as an empty
            // dictionary.
            if (ad_video_watched_cars == null || ad_video_watched_cars.Count == 0)
            {
                profileWriter.Write(0);
            }
            else
            {
                profileWriter.Write(ad_video_watched_cars.Count);
                // Keys are copied to a list before the loop. Two cars produce 2, then id, count,
                // id, count.
                foreach (var carId in ad_video_watched_cars.Keys.ToList())
                {
                    profileWriter.Write(string.IsNullOrEmpty(carId) ? string.Empty : carId);
                    profileWriter.Write(ad_video_watched_cars[carId]);
                }
            }

            profileWriter.Write(firstTimeOnlineGoal);
            profileWriter.Write(loneRanger);
            profileWriter.Write(warmingUp);
            profileWriter.Write(WallWalkPeriodOnline);
            profileWriter.Write(wallRun);
            profileWriter.Write(Nightwalker);
            profileWriter.Write(Daywalker);
            profileWriter.Write(Veteran);
            profileWriter.Write(onlineNightModeCount);
            profileWriter.Write(onlineDayModeCount);
            profileWriter.Write(totalOnlineGamesCount);
            profileWriter.Write(KingOfTheField);
            profileWriter.Write(winOnlineGamesCount);
            profileWriter.Write(ArtisticStreak);
            profileWriter.Write(FlyingKick);
            profileWriter.Write(FlyingSave);
            profileWriter.Write(saveDecalCount);
            profileWriter.Write(flyGoalSaveCount);
            profileWriter.Write(flyGoalKickCount);
            profileWriter.Write(freeModeCount);
            profileWriter.Write(onlineGoalsCount);
            profileWriter.Write(totalOnlineNosTime);
            profileWriter.Write(sessionBestOnlineNosTime);
            profileWriter.Write(totalOnlineJumpTime);
            profileWriter.Write(sessionBestOnlineJumpTime);
            profileWriter.Write(GoTurbo);
            profileWriter.Write(FlyingMarvel);
            profileWriter.Write(NitroHungry);
            profileWriter.Write(Champion);
            profileWriter.Write(WheelDeal);
            profileWriter.Write(RocketRage);
            profileWriter.Write(Rampage);
            profileWriter.Write(BeastMode);
            profileWriter.Write(Hattrick);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
        // Runs after a write error too, so the stream is released in both cases.
        profileWriter.Close();
    }

    private bool loaded = false;

    /// <summary>
    /// Looks up public fields by name through reflection, so properties such as Guid are not found.
    /// An unknown name is logged and returns a boxed int 0 instead of null.
    /// </summary>
    public object GetFieldValue(string name)
    {
        var field = GetType().GetField(name);
        if(field == null) { 
            Debug.LogError("field " + name + " is not fount in " + GetType());
            return 0;
        }
        return field.GetValue(this);
    }

    void _ProfilePageVisited()
    {
        if (!Enable) return;
        ProfilePageVisitedV0 act = new ProfilePageVisitedV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
    }
    public static void ProfilePageVisited()
    {
        if (!Enable) return;
        Current._ProfilePageVisited();
    }
	
	
	/// <summary>
	/// Starting a session pauses disk writes. Actions recorded during the session pile up in memory
	/// and are written after SessionFinished or SessionClosedByUser clears LockWriting.
	/// </summary>
	void _SessionStarted(GameSession.Mode mode, SessionV0.GameDifficulty difficulty, string car, string track)
	{
		if(!Enable) return;
		LockWriting = true;
		
		// Each call replaces currentSession, so per-session counters start from zero. The previous
		// session remains in sessions.
		currentSession = new SessionV0();
		currentSession.Mode = mode;
		currentSession.Difficulty = difficulty;
		sessions.Add(currentSession);
		
		SessionStartedV3 act = new SessionStartedV3();
		act.Time = DateTime.UtcNow.ToOADate();
        act.mode = mode;
        act.difficulty = difficulty;
        act.car = car;
       
		act.track = track;
		AddAction(act);
	}
    /// <summary>
    /// The car comes from the stored body model or CreateCarAction.defaultCar. A null or empty
    /// track falls back to the loaded scene name.
    /// </summary>
    public static void SessionStarted(GameSession.Mode mode, SessionV0.GameDifficulty difficulty, string track = null)
    {
        if (!Enable) return;
        var car = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
        if (string.IsNullOrEmpty(track))
            track = Application.loadedLevelName;
        Current._SessionStarted(mode, difficulty, car, track);
    }
    /// <summary>
    /// The finish action is queued before LockWriting is cleared, so it is written in the same
    /// drain as the rest of the session.
    /// </summary>
    void _SessionFinished()
    {
        if (!Enable) return;
        SessionFinishedV0 act = new SessionFinishedV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        LockWriting = false;
        currentSession = null;

    }
    public static void SessionFinished()
    {
        if (!Enable) return;
        Current._SessionFinished();
    }

    /// <summary>
    /// Unlike _SessionFinished, this clears currentSession before queueing. Both end by clearing
    /// LockWriting.
    /// </summary>
    void _SessionClosedByUser()
    {
        if (!Enable) return;
        currentSession = null;
        SessionClosedByUserV0 act = new SessionClosedByUserV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        LockWriting = false;
    }
    public static void SessionClosedByUser()
    {
        if (!Enable) return;
        Current._SessionClosedByUser();
    }

    /// <summary>
    /// Position-only records; cones change no statistic here.
    /// </summary>
    void _ConeSpawnedAt(Vector3 pos)
    {
        if (!Enable) return;
        ConeSpawnedV0 act = new ConeSpawnedV0();
        act.pos = pos;
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
    }
    public static void ConeSpawnedAt(Vector3 pos)
    {
        if (!Enable) return;
        Current._ConeSpawnedAt(pos);
    }

    void _ItemSpawnedAt(Vector3 pos, int item)
    {
        if (!Enable) return;
        ItemSpawnedV0 act = new ItemSpawnedV0();
        act.pos = pos;
        act.item = item;
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
    }
    public static void ItemSpawnedAt(Vector3 pos, int item)
    {
        if (!Enable) return;
        Current._ItemSpawnedAt(pos, item);
    }
    /// <summary>
    /// Maps reward names to the ids used by _ItemCollectedAt. Any other name yields -1, which
    /// matches no reward branch; id 3 has no name here.
    /// </summary>
    public static int GetItemID(string item)
    {
        if (item == "1Nos")
            return 0;
        if (item == "1Smoke")
            return 1;
        if (item == "10XP")
            return 2;
        return -1;
    }

    void _ConeCollectedAt(Vector3 pos)
    {
        if (!Enable) return;
        ConeCollectedV0 act = new ConeCollectedV0();
        act.pos = pos;
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        
    }
    public static void ConeCollectedAt(Vector3 pos)
    {
        if (!Enable) return;
        Current._ConeCollectedAt(pos);
    }

    /// <summary>
    /// Without an active session, no action is recorded and no goal is counted. GoalsCount and
    /// GoalCount are not changed here.
    /// </summary>
    void _GoalAt(Vector3 pos, string byPlayer, int team, int goal, bool grounded)
    {
        if (!Enable) return;
        if (currentSession == null) return;

        GoalV2 act = new GoalV2();
        act.pos = pos;
        act.Time = DateTime.UtcNow.ToOADate();
        act.byPlayer = byPlayer;
        act.team = team;
        act.goal = goal;
        act.grounded = grounded;

        AddAction(act);
        // Online goals count both over the lifetime and for this session. Rampage unlocks at the
        // 10th goal of one session and BeastMode at the 15th, each granting 500 XP once.
        if (currentSession.Mode == GameSession.Mode.Multiplayer)
        {
            onlineGoalsCount++;

            currentSession.onlineGoalCount++;
            if (!firstTimeOnlineGoal)
            {
                firstTimeOnlineGoal = true;
                addXP(500);
                AchievementsHandler.Unlock(AchievementsHandler.Achievements.FirstOnlineGoal);
            }
            if (!Rampage && currentSession.onlineGoalCount >= 10)
            {
                Rampage = true;
                addXP(500);

                AchievementsHandler.Unlock(AchievementsHandler.Achievements.Rampage);
            }
            if (!BeastMode && currentSession.onlineGoalCount >= 15)
            {
                BeastMode = true;
                addXP(500);
                

                AchievementsHandler.Unlock(AchievementsHandler.Achievements.BeastMode);
            }
        }
        // Free-play goals count only for this session. LoneRanger unlocks at the 10th, granting
        // 500 XP.
        if (currentSession.Mode == GameSession.Mode.SingleFree)
        {
            currentSession.freeGoalCount++;

            if (!loneRanger && currentSession.freeGoalCount >= 10)
            {
                loneRanger = true;
                addXP(500);


                AchievementsHandler.Unlock(AchievementsHandler.Achievements.LoneRanger);
            }
        }
    }
	
	public static void GoalAt(Vector3 pos, string byPlayer, int team, int goal, bool grounded)
	{
		if(!Enable) return;
		Current._GoalAt(pos,byPlayer,team,goal,grounded);
		
	}
    /// <summary>
    /// Online wins: the first sets warmingUp, the 30th KingOfTheField and the 100th Champion, each
    /// +500. Online and free-play wins also add 1 XP. For example, the 30th online win gives 501.
    /// </summary>
    void _FootballWin()
    {
        if (!Enable) return;
        FootballWinV0 act = new FootballWinV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (currentSession.Mode == GameSession.Mode.Multiplayer)
        {
            winOnlineGamesCount++;
            if (!warmingUp)
            {
                warmingUp = true;
                addXP(500);
                AchievementsHandler.Unlock(AchievementsHandler.Achievements.WarmingUp);
            }
            if (!KingOfTheField && winOnlineGamesCount >= 30)
            {
                KingOfTheField = true;
                addXP(500);
                AchievementsHandler.Unlock(AchievementsHandler.Achievements.KingOfTheField);
            }
            if (!Champion && winOnlineGamesCount >= 100)
            {
                Champion = true;
                addXP(500);
                AchievementsHandler.Unlock(AchievementsHandler.Achievements.Champion);
            }
        }
        if (currentSession.Mode == GameSession.Mode.Multiplayer || currentSession.Mode == GameSession.Mode.SingleFree)
        {
            FootballWinCount++;
            addXP(1);
        }
    }
    /// <summary>
    /// The loss action is queued before the session check, so it is recorded even when no session
    /// is active; only the counter depends on the session.
    /// </summary>
    void _FootballLose()
    {
        if (!Enable) return;
        FootballLoseV0 act = new FootballLoseV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (currentSession == null)
        {
            Debug.LogError("currentSession == null");
            return;
        }
        if (currentSession.Mode == GameSession.Mode.Multiplayer || currentSession.Mode == GameSession.Mode.SingleFree)
        {
            FootballLoseCount++;
            
        }
    }
    void _FootballDraw()
    {
        if (!Enable) return;
        FootballDrawV0 act = new FootballDrawV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (currentSession.Mode == GameSession.Mode.Multiplayer || currentSession.Mode == GameSession.Mode.SingleFree)
        {
            FootballDrawCount++;
        }
    }
    public static void FootballWin()
    {
        if (!Enable) return;
        Current._FootballWin();
    }
    public static void FootballLose()
    {
        if (!Enable) return;
        Current._FootballLose();
    }
    public static void FootballDraw()
    {
        if (!Enable) return;
        Current._FootballDraw();
    }
    public static void CompleteGame()
    {
        if (!Enable) return ;
        Current._CompleteGame();

    }
    /// <summary>
    /// Online completions count toward Veteran at 100. The scene name decides the day or night
    /// tally: SoccerDrift counts day, SoccerDrift_Night counts night, and other scenes count
    /// neither.
    /// </summary>
    void _CompleteGame()
    {
        if (!Enable) return ;
        CompleteGameV0 act = new CompleteGameV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (currentSession.Mode == GameSession.Mode.Multiplayer || currentSession.Mode == GameSession.Mode.SingleFree)
        {
            CompleteGameCount++;
        }
        if (currentSession.Mode == GameSession.Mode.Multiplayer)
        {
            totalOnlineGamesCount++;
            if (!Veteran && totalOnlineGamesCount >= 100)
            {
                Veteran = true;
                addXP(500);
                AchievementsHandler.Unlock(AchievementsHandler.Achievements.Veteran);
            }
            if (Application.loadedLevelName.Equals("SoccerDrift"))
            {
                onlineDayModeCount++;
                if (!Daywalker && onlineDayModeCount >= 10)
                {
                    Daywalker = true;
                    addXP(500);
                    AchievementsHandler.Unlock(AchievementsHandler.Achievements.DayWalker);
                }
            }
            else if (Application.loadedLevelName.Equals("SoccerDrift_Night"))
            {
                onlineNightModeCount++;
                if (!Nightwalker && onlineNightModeCount >= 10)
                {
                    Nightwalker = true;
                    addXP(500);
                    AchievementsHandler.Unlock(AchievementsHandler.Achievements.NightWalker);
                }
            }
        }

    }

    public static void SaveDecal()
    {
        if (!Enable) return;
        Current._SaveDecal();
    }
    /// <summary>
    /// Counts every decal save regardless of session or mode. The first one unlocks ArtisticStreak
    /// for 500 XP.
    /// </summary>
    void _SaveDecal()
    {
        if (!Enable) return;
        SaveDecalV0 act = new SaveDecalV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        saveDecalCount++;
        if (!ArtisticStreak)
        {
            ArtisticStreak = true;
            addXP(500);
            AchievementsHandler.Unlock(AchievementsHandler.Achievements.ArtisticStreak);
        }
        
    }

    public static void NosOn()
    {
        if(!Enable) return;
        Current._NosOn();
    }
    
    
    void _NosOn()
    {
        if(!Enable) return;
        nosOnTime = Time.time;
        NosOnV0 act = new NosOnV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
    }

    public static void NosOff()
    {
        if(!Enable) return;
        Current._NosOff();
    }
    /// <summary>
    /// The action is queued before the session check. Only multiplayer bursts add to
    /// totalOnlineNosTime; sessionBestOnlineNosTime is not changed here.
    /// </summary>
    void _NosOff()
    {
        if(!Enable) return;
        NosOffV0 act = new NosOffV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        float period = Time.time - nosOnTime;
        if (currentSession == null)
            return;
        if (currentSession.Mode == GameSession.Mode.Multiplayer)
        {
            totalOnlineNosTime += period;
            Debug.Log(string.Format("<Color=blue>totalOnlineNosTime {0}</color>", totalOnlineNosTime));
            // The threshold is 300 s in total. For example, a 290 s total plus a 15 s burst gives
            // 305 / 60 = 5.08, which unlocks GoTurbo.
            if (!GoTurbo && totalOnlineNosTime / 60f >= 5f)
            {
                GoTurbo = true;
                addXP(500);
                AchievementsHandler.Unlock(AchievementsHandler.Achievements.GoTurbo);
            }
        }
 
    }

    public static void JumpOn(Vector3 pos)
    {
        if (!Enable) return;
        Current._JumpOn(pos);
    }
    
    void _JumpOn(Vector3 pos)
    {
        if(!Enable) return;
        jumpOnTime = Time.time;
        JumpOnV0 act = new JumpOnV0();
        act.postion = pos;
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
    }
    public static void JumpOff(Vector3 pos)
    {
        if(!Enable) return;
        Current._JumpOff(pos);
    }

    /// <summary>
    /// Unlike _NosOff, this returns before queueing when no session is active. FlyingMarvel needs
    /// 600 s of total online air time.
    /// </summary>
    void _JumpOff(Vector3 pos)
    {
        if(!Enable) return;
        if (currentSession == null)
            return;
        JumpOffV0 act = new JumpOffV0();
        act.postion = pos;
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        float period = Time.time - jumpOnTime;
        if (currentSession.Mode == GameSession.Mode.Multiplayer)
        {
            totalOnlineJumpTime += period;
            if (!FlyingMarvel && totalOnlineJumpTime / 60f >= 10f)
            {
                FlyingMarvel = true;
                addXP(500);
                AchievementsHandler.Unlock(AchievementsHandler.Achievements.FlyingMarvel);
            }
        }
    }
    
    public static void HighestScore()
    {
        if (!Enable) return;
        Current._HighestScore();
    }
    void _HighestScore()
    {
        if (!Enable) return;
        HighestScoreV0 act = new HighestScoreV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (currentSession.Mode == GameSession.Mode.Multiplayer || currentSession.Mode == GameSession.Mode.SingleFree)
        {
            HighestScoreCount++;
        }
    }
    public static void HotTrick()
    {
        if (!Enable) return;
        Current._HotTrick();
    }
    /// <summary>
    /// Only multiplayer hot tricks raise HotTrickCount; the first one unlocks Hattrick.
    /// </summary>
    void _HotTrick()
    {
        if (!Enable) return;
        HotTrickV0 act = new HotTrickV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (currentSession.Mode == GameSession.Mode.Multiplayer)
        {
            HotTrickCount++;
            if (!Hattrick)
            {
                Hattrick = true;
                addXP(500);
                AchievementsHandler.Unlock(AchievementsHandler.Achievements.Hattrick);
            }
        }
    }
    public static void SaveGoal(Vector3 ballPos, Vector3 ballDir, int goal, bool grounded)
    {
        if (!Enable) return;
        Current._SaveGoal(ballPos, ballDir, goal, grounded);
    }
    /// <summary>
    /// Online and free-play saves both count. A save with grounded false in multiplayer also counts
    /// as a flying save, and the first one unlocks FlyingSave.
    /// </summary>
    void _SaveGoal(Vector3 ballPos, Vector3 ballDir, int goal, bool grounded)
    {
        if (!Enable) return;
        SaveGoalV1 act = new SaveGoalV1();
        act.ballPos = ballPos;
        act.ballDir = ballDir;
        act.goal = goal;
        act.grounded = grounded;
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (currentSession.Mode == GameSession.Mode.Multiplayer || currentSession.Mode == GameSession.Mode.SingleFree)
        {
            SaveGoalCount++;
        }
        if (!grounded && currentSession.Mode == GameSession.Mode.Multiplayer)
        {
            flyGoalSaveCount++;
            if (!FlyingSave )
            {
                FlyingSave = true;
                addXP(500);
                AchievementsHandler.Unlock(AchievementsHandler.Achievements.FlyingSave);
            }
        }
    }
    public static void ShameGoal()
    {
        if (!Enable) return;
        Current._ShameGoal();
    }
    /// <summary>
    /// As with _FootballLose, the action is recorded even when no session is active.
    /// </summary>
    void _ShameGoal()
    {
        if (!Enable) return;
        ShameGoalV0 act = new ShameGoalV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (currentSession == null) return;
        if (currentSession.Mode == GameSession.Mode.Multiplayer || currentSession.Mode == GameSession.Mode.SingleFree)
        {
            ShameGoalCount++;
        }
    }
    public static void PoolShotGoal(float carHitTime, float ballHitTime)
    {
        if (!Enable) return;
        Current._PoolShotGoal(carHitTime, ballHitTime);
    }
    /// <summary>
    /// The two hit times are stored only in the action; statistics count only the event.
    /// </summary>
    void _PoolShotGoal(float carHitTime, float ballHitTime)
    {
        if (!Enable) return;
        PoolShotGoalV0 act = new PoolShotGoalV0();
        act.carHitTime = carHitTime;
        act.ballHitTime = ballHitTime;
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (currentSession.Mode == GameSession.Mode.Multiplayer || currentSession.Mode == GameSession.Mode.SingleFree)
        {
            PoolShotCount++;
        }
    }
    public static void OvertimeGoal()
    {
        if (!Enable) return;
        Current._OvertimeGoal();
    }
    void _OvertimeGoal()
    {
        if (!Enable) return;
        OvertimeGoalV0 act = new OvertimeGoalV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);

        if (currentSession.Mode == GameSession.Mode.Multiplayer || currentSession.Mode == GameSession.Mode.SingleFree)
        {
            OverTimeGoalsCount++;
        }
    }
    public static void LongGoal(Vector3 hitPos)
    {
        if (!Enable) return;
        Current._LongGoal(hitPos);
    }
    void _LongGoal(Vector3 hitPos)
    {
        if (!Enable) return;
        LongGoalV0 act = new LongGoalV0();
        act.hitPos = hitPos;
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (currentSession.Mode == GameSession.Mode.Multiplayer || currentSession.Mode == GameSession.Mode.SingleFree)
        {
            LongGoalCount++;
        }
    }
    public static void ExtraTimeAdded(float period)
    {
        if (!Enable) return;
        Current._ExtraTimeAdded(period);
    }
    void _ExtraTimeAdded(float period)
    {
        if (!Enable) return;
        ExtraTimeAddedV0 act = new ExtraTimeAddedV0();
        act.period = period;
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (currentSession.Mode == GameSession.Mode.Multiplayer || currentSession.Mode == GameSession.Mode.SingleFree)
        {
            ExtraTimeAddedCount++;
        }
    }
    /// <summary>
    /// Item ids: 0 adds 10 nos, 1 adds 10 smoke, 2 adds 10 XP and 3 adds 10 effect. Any other id is
    /// recorded with no reward.
    /// </summary>
    void _ItemCollectedAt(Vector3 pos, int item)
    {
        if (!Enable) return;
        ItemCollectedV0 act = new ItemCollectedV0();
        act.pos = pos;
        act.item = item;
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (item == 0)
        {
            if (rInput)
            {
                rInput.AddNos(10);
            }
        }
        else if (item == 1)
        {
            if (rInput)
            {
                rInput.AddSmoke(10);
            }
        }
        else if (item == 2)
        {
            // Credits Current, which is this instance when called through ItemCollectedAt.
            Current.addXP(10);
        }
        else if (item == 3)
        {
            if (rInput)
            {
                rInput.AddEffect(10);
            }
        }
    }
    public static void ItemCollectedAt(Vector3 pos, int item)
    {
        if (!Enable) return;
        Current._ItemCollectedAt(pos, item);
    }
    /// <summary>
    /// Records the event only; the FireDrift counters come from Load or SetData.
    /// </summary>
    void _FireDrift()
    {
        if (!Enable) return;
        FireDriftV0 act = new FireDriftV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
    }
    public static void FireDrift()
    {
        if (!Enable) return;
        Current._FireDrift();
    }
    /// <summary>
    /// Milestones use the session donut count. The 20th donut gives Donut20 and Donut10 with +1 XP.
    /// The 100th matches 50, 20 and 10, giving all three counters and 5 + 1 = 6 XP. The first donut
    /// ever adds 500.
    /// </summary>
    void _Donut()
    {
        if (!Enable) return;
        if (currentSession == null)
            return;
        DonutV2 act = new DonutV2();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        currentSession.Donut++;
        if (currentSession.Donut % 50 == 0)
        {
            Donut50++;
            addXP(5);
        }
        if (currentSession.Donut % 20 == 0)
        {
            Donut20++;
            addXP(1);
        }
        if (currentSession.Donut % 10 == 0)
        {
            Donut10++;
        }
        if (!done_Doughnut)
        {
            addXP(500);
            done_Doughnut = true;
        }
        // Once done_Doughnut is set, Unlock is called on every donut.
        if (done_Doughnut)
        {
            AchievementsHandler.Unlock(AchievementsHandler.Achievements.Doughnut);
        }
    }

    public static void Donut()
    {
        if (!Enable) return;
        Current._Donut();
    }
    /// <summary>
    /// Every wheelie adds its length to WheeliePeriod. Only those of at least 1 s grant 1 XP and
    /// raise wheelie_v1.
    /// </summary>
    void _Wheelie(float period)
    {
        if (!Enable) return;
        WheelieV1 act = new WheelieV1();
        act.Time = DateTime.UtcNow.ToOADate();
        act.period = period;
        AddAction(act);

        WheeliePeriod += period;
        if (period >= 1.0f)
        {
            addXP(1);
            wheelie_v1++;
        }

    }
    public static void Wheelie(float period)
    {
        if (!Enable) return;
        Current._Wheelie(period);
    }
    /// <summary>
    /// Bursts under 1 s record nothing and change no total. Longer ones add to AirTimeTotal, may
    /// replace AirTimeBest, and the first grants 500 XP.
    /// </summary>
    void _AirTime(float period)
    {
        if (!Enable) return;
        if(period >= 1.0f)
        {
            AirTimeV0 act = new AirTimeV0();
            act.Time = DateTime.UtcNow.ToOADate();
            act.period = period;
            AddAction(act);
            AirTimeTotal += period;
            if(period > AirTimeBest)
            {
                AirTimeBest = period;
            }
            
            if (!done_AirTime)
            {
                addXP(500);
                done_AirTime = true;
            }
        }
        if(done_AirTime)
        {
            AchievementsHandler.Unlock(AchievementsHandler.Achievements.AirTime);
        }
     
    }
    public static void AirTime(float period)
    {
        if (!Enable) return;
        Current._AirTime(period);
    }
    /// <summary>
    /// All wall walks add to WallWalkPeriod. Multiplayer ones also add to the online total, and
    /// wallRun unlocks at 300 s.
    /// </summary>
    void _Wall_Walk(float period)
    {
        if (!Enable) return;

        WallWalkV0 act = new WallWalkV0();
        act.Time = DateTime.UtcNow.ToOADate();
        act.period = period;
        AddAction(act);
        WallWalkPeriod += period;
        if (currentSession.Mode == GameSession.Mode.Multiplayer)
        {
            WallWalkPeriodOnline += period;
            if (!wallRun && WallWalkPeriodOnline / 60f >= 5f)
            {
                wallRun = true;
                addXP(500);
                AchievementsHandler.Unlock(AchievementsHandler.Achievements.WallRun);
            }
            
        }
    }
    public static void Wall_Walk(float period)
    {
        if (!Enable) return;
        Current._Wall_Walk(period);
    }
    /// <summary>
    /// Front and rear share done_Wheelie, so whichever qualifying wheelie comes first earns the 500
    /// XP.
    /// </summary>
    void _Wheelie_Front(float period)
    {
        if (!Enable) return;
        if (period >= 1.0f)
        {
            WheelieFrontV0 act = new WheelieFrontV0();
            act.Time = DateTime.UtcNow.ToOADate();
            AddAction(act);
            currentSession.WheelieFront++;
            if (!done_Wheelie)
            {
                addXP(500);
                done_Wheelie = true;
            }
        }
        if (done_Wheelie)
        {
            AchievementsHandler.Unlock(AchievementsHandler.Achievements.Wheelie);
        }
        
    }
    /// <summary>
    /// One call goes through both the specific and the general handler. For example, period 1.5
    /// yields WheelieFrontV0 and WheelieV1, raises the session WheelieFront, adds 1.5 to
    /// WheeliePeriod, raises wheelie_v1 and grants 1 XP.
    /// </summary>
    public static void Wheelie_Front(float period)
    {
        if (!Enable) return;
        Current._Wheelie_Front(period);
        Current._Wheelie(period);
    }
    void _Wheelie_Rear(float period)
    {
        if (!Enable) return;
        if (period >= 1.0f)
        {
            WheelieRearV0 act = new WheelieRearV0();
            act.Time = DateTime.UtcNow.ToOADate();
            AddAction(act);
            currentSession.WheelieRear++;
            if (!done_Wheelie)
            {
                addXP(500);
                done_Wheelie = true;
            }
        }
        if (done_Wheelie)
        {
            AchievementsHandler.Unlock(AchievementsHandler.Achievements.Wheelie);
        }
    }
    public static void Wheelie_Rear(float period)
    {
        if (!Enable) return;
        Current._Wheelie_Rear(period);
        Current._Wheelie(period);
    }
    /// <summary>
    /// Side wheelies have their own flag, done_SideWheel, and their own achievement.
    /// </summary>
    void _Wheelie_Side(float period)
    {
        if (!Enable) return;
        if (period >= 1.0f)
        {
            WheelieSideV0 act = new WheelieSideV0();
            act.Time = DateTime.UtcNow.ToOADate();
            AddAction(act);
            currentSession.WheelieSide++;
            if (!done_SideWheel)
            {
                addXP(500);
                done_SideWheel = true;
            }
        }
        if (done_SideWheel)
        {
            AchievementsHandler.Unlock(AchievementsHandler.Achievements.SideWheel);
        }
    }
    public static void Wheelie_Side(float period)
    {
        if (!Enable) return;
        Current._Wheelie_Side(period);
        Current._Wheelie(period);
    }
    /// <summary>
    /// Milestones use the session burst count. The 2nd gives TyreBurst2 and +1 XP; the 4th matches
    /// both 4 and 2, giving 2 + 1 = 3 XP.
    /// </summary>
    void _TyreBurst(int count)
    {
        if (!Enable) return;
        TyreBurstV2 act = new TyreBurstV2();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        currentSession.TyreBurst++;
        if (currentSession.TyreBurst % 4 == 0)
        {
            TyreBurst4++;
            addXP(2);
        }
        if (currentSession.TyreBurst % 2 == 0)
        {
            TyreBurst2++;
            addXP(1);
        }
        if (!done_BlownTire)
        {
            addXP(500);
            done_BlownTire = true;
        }
        if (done_BlownTire)
        {
            AchievementsHandler.Unlock(AchievementsHandler.Achievements.BlownTire);
        }
    }
    public static void TyreBurst(int count)
    {
        if (!Enable) return;
        Current._TyreBurst(count);
    }
    /// <summary>
    /// The 5th burst only raises BulbBurst5. The 20th adds BulbBurst20 and 1 XP. The 200th matches
    /// 200, 20 and 5, giving 10 + 1 = 11 XP.
    /// </summary>
    void _BulbBurst()
    {
        if (!Enable) return;
        BulbBurstV2 act = new BulbBurstV2();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        currentSession.BulbBurst++;
        if (currentSession.BulbBurst % 200 == 0)
        {
            BulbBurst200++;
            addXP(10);
        }
        if (currentSession.BulbBurst % 20 == 0)
        {
            BulbBurst20++;
            addXP(1);
        }
        if (currentSession.BulbBurst % 5 == 0)
        {
            BulbBurst5++;
        }
        if (!done_BulbBurstSingle)
        {
            addXP(500);
            done_BulbBurstSingle = true;
        }
        if (done_BulbBurstSingle)
        {
            AchievementsHandler.Unlock(AchievementsHandler.Achievements.BulbBurstSingle);
        }
    }
    public static void BulbBurst()
    {
        if (!Enable) return;
        Current._BulbBurst();
    }
    /// <summary>
    /// The first hit grants 500 XP and later hits grant 1. Every hit raises snowman_hit.
    /// </summary>
    void _SnowManBursted()
    {
        if (!Enable) return;
        SnowManBurstedV2 act = new SnowManBurstedV2();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (!done_SnowManBursted)
        {
            addXP(500);
            done_SnowManBursted = true;
        }
        else
        {
            addXP(1);
        }
        snowman_hit++;
        if (done_SnowManBursted)
        {
            AchievementsHandler.Unlock(AchievementsHandler.Achievements.SnowManBursted);
        }
    }
    public static void SnowManBursted()
    {
        if (!Enable) return;
        Current._SnowManBursted();
    }
    void _MogaInitialized()
    {
        if (!Enable) return;
        MogaInitializedV0 act = new MogaInitializedV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
    }
    public static void MogaInitialized()
    {
        if (!Enable) return;
        Current._MogaInitialized();
    }
    /// <summary>
    /// The first hat knocked off grants 500 XP and later ones grant 5.
    /// </summary>
    void _HatsOff()
    {
        if (!Enable) return;
        HatsOffV1 act = new HatsOffV1();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (!done_HatsOff)
        {
            addXP(500);
            done_HatsOff = true;
        }
        else
        {
            addXP(5);
        }
        snowman_hat_off++;
        if (done_HatsOff)
        {
            AchievementsHandler.Unlock(AchievementsHandler.Achievements.HatsOff);
        }
    }
    public static void HatsOff()
    {
        if (!Enable) return;
        Current._HatsOff();
    }
    /// <summary>
    /// The handlers from here to _EffectUsed only record an action and change no statistic.
    /// </summary>
    void _NosUsed()
    {
        if (!Enable) return;
        NosUsedV0 act = new NosUsedV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
    }
    public static void NosUsed()
    {
        if (!Enable) return;
        Current._NosUsed();
    }
    void _SupplyUsed()
    {
        if (!Enable) return;
        SupplyUsedV0 act = new SupplyUsedV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);


    }
    public static void SupplyUsed()
    {
        if (!Enable) return;
        Current._SupplyUsed();
    }

    void _LikeUsed(string id, string bundle)
    {
        if (!Enable) return;
        LikeUsedV0 act = new LikeUsedV0();
        act.Time = DateTime.UtcNow.ToOADate();
        act.id = id;
        act.bundle = bundle;
        AddAction(act);


    }
    public static void LikeUsed(string id, string bundle)
    {
        if (!Enable) return;
        Current._LikeUsed(id, bundle);
    }

    void _SmokeUsed()
    {
        if (!Enable) return;
        SmokeUsedV0 act = new SmokeUsedV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
    }
    public static void SmokeUsed()
    {
        if (!Enable) return;
        Current._SmokeUsed();
    }
    void _EffectUsed()
    {
        if (!Enable) return;
        EffectUsedV0 act = new EffectUsedV0();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
    }
    public static void EffectUsed()
    {
        if (!Enable) return;
        Current._EffectUsed();
    }
    /// <summary>
    /// Dune and race actions are stamped with Time.time, seconds since the game started, not an OA
    /// date, so their times are not comparable with the other actions.
    /// </summary>
    void _DuneStart()
    {
        if (!Enable) return;
        DuneStartV0 act = new DuneStartV0();
        act.Time = Time.time;
        AddAction(act);

        duneTimeStart = Time.time;
    }
    public static void DuneStart()
    {
        if (!Enable) return;
        Current._DuneStart();
    }
    /// <summary>
    /// The cast to short keeps the low 16 bits, so a count of 40000 becomes -25536.
    /// </summary>
    void _DuneFinish(Vector3[] _recordPos, Vector3[] _recordVel, int _recordCount)
    {
        if (!Enable) return;
        DuneFinishV1 act = new DuneFinishV1();
        act.Time = Time.time;
        act.recordCount = (short)_recordCount;
        act.recordPos = _recordPos;
        act.recordVel = _recordVel;
        AddAction(act);

        if (duneTimeStart == -1f) return;
        float period = Time.time - duneTimeStart;
        // XP bands by run length: under 2 s gives 7, under 3 s 4, under 4 s 2, under 5 s 1, and 5
        // s or more nothing. For example, 2.5 s gives 4. The start time is not reset, so a second
        // finish measures from the same start.
        if (period < 2)
        {
            addXP(7);
        }
        else if (period < 3)
        {
            addXP(4);
        }
        else if (period < 4)
        {
            addXP(2);
        }
        else if (period < 5)
        {
            addXP(1);
        }
    }
    public static void DuneFinish(Vector3[] _recordPos, Vector3[] _recordVel, int _recordCount)
    {
        if (!Enable) return;
        Current._DuneFinish(_recordPos, _recordVel, _recordCount);
    }

    /// <summary>
    /// Same pattern as the dune: the start time feeds the XP bands in _RaceFinish.
    /// </summary>
    void _RaceStart()
    {
        if (!Enable) return;
        RaceStartV0 act = new RaceStartV0();
        act.Time = Time.time;
        AddAction(act);
        raceTimeStart = Time.time;
    }
    public static void RaceStart()
    {
        if (!Enable) return;
        Current._RaceStart();
    }

    void _RaceFinish(Vector3[] _recordPos, Vector3[] _recordVel, int _recordCount)
    {
        if (!Enable) return;
        RaceFinishV1 act = new RaceFinishV1();
        act.Time = Time.time;
        act.recordCount = (short)_recordCount;
        act.recordPos = _recordPos;
        act.recordVel = _recordVel;
        AddAction(act);
        if (raceTimeStart == -1f) return;
        float period = Time.time - raceTimeStart;
        if (period < 2)
        {
            addXP(7);
        }
        else if (period < 3)
        {
            addXP(4);
        }
        else if (period < 4)
        {
            addXP(2);
        }
        else if (period < 5)
        {
            addXP(1);
        }
    }
    public static void RaceFinish(Vector3[] _recordPos, Vector3[] _recordVel, int _recordCount)
    {
        if (!Enable) return;
        Current._RaceFinish(_recordPos, _recordVel, _recordCount);
    }
    /// <summary>
    /// Race2 keeps its own start field, so it can overlap a regular race without either affecting
    /// the other's timing.
    /// </summary>
    void _Race2Start()
    {
        if (!Enable) return;
        Race2StartV0 act = new Race2StartV0();
        act.Time = Time.time;
        AddAction(act);
        race2TimeStart = Time.time;
    }
    public static void Race2Start()
    {
        if (!Enable) return;
        Current._Race2Start();
    }

    void _Race2Finish(Vector3[] _recordPos, Vector3[] _recordVel, int _recordCount)
    {
        if (!Enable) return;
        Race2FinishV1 act = new Race2FinishV1();
        act.Time = Time.time;
        act.recordCount = (short)_recordCount;
        act.recordPos = _recordPos;
        act.recordVel = _recordVel;
        AddAction(act);

        if (race2TimeStart == -1f) return;
        float period = Time.time - race2TimeStart;
        if (period < 2)
        {
            addXP(7);
        }
        else if (period < 3)
        {
            addXP(4);
        }
        else if (period < 4)
        {
            addXP(2);
        }
        else if (period < 5)
        {
            addXP(1);
        }
    }
    public static void Race2Finish(Vector3[] _recordPos, Vector3[] _recordVel, int _recordCount)
    {
        if (!Enable) return;
        Current._Race2Finish(_recordPos, _recordVel, _recordCount);
    }
    /// <summary>
    /// Adds the same amount to all five XP totals; a negative count lowers them. None of the event
    /// methods here save the profile, so these totals reach .profile only when SaveProfile runs.
    /// </summary>
    public void addXP(int count)
    {
        MYXP += count;
        day_xp += count;
        week_xp += count;
        month_xp += count;
        competition_xp += count;

        if (OnAddXP != null)
        {
            OnAddXP(this, count);
        }
    }
    /// <summary>
    /// Signature of OnAddXP: the sender and an untyped payload.
    /// </summary>
    public delegate void OnEventHandler(object self ,object data);
    /// <summary>
    /// The first hit grants 500 XP and later ones grant 1. Unlock is called on every hit.
    /// </summary>
    void _TigerHits()
    {
        if (!Enable) return;
        TigerHitsV1 act = new TigerHitsV1();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (!done_TigerHits)
        {
            addXP(500);
            done_TigerHits = true;
        }
        else
        {
            addXP(1);
        }
        tiger_hits++;
        AchievementsHandler.Unlock(AchievementsHandler.Achievements.TigerHits);
    }
    public static void TigerHits()
    {
        if (!Enable) return;
        Current._TigerHits();
    }
    void _VideoAdWatched(string car, bool nosReward, string adNetwork)
    {
        if (!Enable) return;
        VideoAdWatchedV2 act = new VideoAdWatchedV2();
        act.Time = DateTime.UtcNow.ToOADate();
        act.car = car;
        act.nosReward = nosReward;
        act.adNetwork = adNetwork;
        AddAction(act);
    }
    /// <summary>
    /// An empty car id means a generic ad: it raises ad_video_watched and, with nosReward, adds one
    /// NOS to the stored count and shows the reward GUI. Otherwise the ad counts toward that car.
    /// </summary>
    public static void VideoAdWatched(string car, bool nosReward, string adNetwork)
    {
        if (!Enable) return;
        Current._VideoAdWatched(car, nosReward, adNetwork);


        if (string.IsNullOrEmpty(car))
        {
            Current.ad_video_watched++;
            if (nosReward)
            {
                int nos = PlayerPrefsWrapper.GetInt("NOS");
                PlayerPrefsWrapper.SetInt("NOS", ++nos);
                var go = GuiManager.ShowYouGotNosFromVideoAd();
                GuiManager.SetGui(go, string.Empty);
            }
        }
        else
        {
            // The key is created with 0 even when no product matches, but the count rises only for
            // a known product.
            if (!Current.ad_video_watched_cars.ContainsKey(car))
            {
                Current.ad_video_watched_cars[car] = 0;
            }

            ProductConfiguration product = NetworkChecker.Instance.GetProductConfigById(car);
            if (product != null)
            {
                int maxAdCount = product.maxAdCount;
                Current.ad_video_watched_cars[car]++;
                // With maxAdCount 3, the third ad reaches 3 and UnlockCar is called. Every later
                // ad for that car calls it again.
                if (Current.ad_video_watched_cars[car] >= maxAdCount && ToggleUnlockButton.Instance != null)
                {
                    ToggleUnlockButton.Instance.UnlockCar();
                }
            }
            else
            {
                Debug.LogError("Car is not found = " + car);
            }
        }
    }
    /// <summary>
    /// The first recording grants 500 XP and later ones grant 1. Every recording raises
    /// VideoRecordedCount and calls Unlock.
    /// </summary>
    void _VideoRecorded()
    {
        if (!Enable) return;
        VideoRecordedV1 act = new VideoRecordedV1();
        act.Time = DateTime.UtcNow.ToOADate();
        AddAction(act);
        if (!done_RecordVideo)
        {
            addXP(500);
            done_RecordVideo = true;
        }
        else
        {
            addXP(1);
        }
        VideoRecordedCount++;
        AchievementsHandler.Unlock(AchievementsHandler.Achievements.RecordVideo);
    }
    public static void VideoRecorded()
    {
        if (!Enable) return;
        Current._VideoRecorded();
    }
}
