using UnityEngine;

/// <summary>
/// Holds per-session counters. Only the base fields are handled through ActionV0, since no Write or
/// Read override is given here.
/// </summary>
public class SessionV0 : ActionV0
{
    public float version = 0.1f;

    /// <summary>
    /// The values are stored as a single byte by the SessionStarted records, so they must stay
    /// within 0 to 255.
    /// </summary>
    public enum GameDifficulty
    {
        None = 0,
        Easy = 1,
        Medium = 2,
        Hard = 3,
    }

    public GameSession.Mode Mode;

    public int StartTime;

    public int EndTime;

    public GameDifficulty Difficulty;

    public int CarOwn;

    /// <summary>
    /// FireDrift Count
    /// </summary>
    public int FireDrift;

    /// <summary>
    /// Donut Count
    /// </summary>
    public int Donut;

    /// <summary>
    /// Wheelie Time
    /// </summary>
    public float Wheelie;

    public int WheelieFront;

    public int WheelieRear;

    public int WheelieSide;

    /// <summary>
    /// Burst Tires
    /// </summary>
    public int TyreBurst;

    /// <summary>
    /// Burst Bulb
    /// </summary>
    public int BulbBurst;

    public int SnowManBursted;

    public int HatsOff;

    public int VideoRecorded;

    /// <summary>
    /// A float amount rather than a count.
    /// </summary>
    public float NosUsed;

    public int SmokeUsed;

    public int WallWalk;

    public int freeGoalCount;

    public int onlineGoalCount;


}
