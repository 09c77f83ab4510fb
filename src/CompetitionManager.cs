using System;
using UnityEngine;

/// The leaderboard's competition runs by calendar month (UTC), like the month table; its label shows the time left.
public class CompetitionManager : MonoBehaviour
{
    public static string updateCompetitionTime()
    {
        DateTime now = DateTime.UtcNow;
        TimeSpan left = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1) - now;
        return string.Format("{0}d {1:00}:{2:00}:{3:00}", left.Days, left.Hours, left.Minutes, left.Seconds);
    }
}
