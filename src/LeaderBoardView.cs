using UnityEngine;

/// The time-trial leaderboard panel: HideRows hides or shows its rows (the game hides them after a run; Top10 toggles).
public class LeaderBoardView : MonoBehaviour
{
    public GameObject rows;

    public bool HideRows
    {
        get { return rows != null && !rows.activeSelf; }
        set { if (rows != null) rows.SetActive(!value); }
    }
}
