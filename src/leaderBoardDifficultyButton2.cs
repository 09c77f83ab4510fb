using System.Collections.Generic;
using UnityEngine;

/// A leaderboard table button: a tap shows its table (offset, the grid page holding the table's rows);
/// DoSelect marks the button of the table each view shows.
public class leaderBoardDifficultyButton2 : MonoBehaviour
{
    public LeaderBoardView2.LeaderboardType lType;
    public GameObject offset;
    public GameObject selectedMark;
    public LeaderBoardView2 view;

    static readonly List<leaderBoardDifficultyButton2> buttons = new List<leaderBoardDifficultyButton2>();

    void Awake()
    {
        buttons.Add(this);
    }

    void OnDestroy()
    {
        buttons.Remove(this);
    }

    LeaderBoardView2 View()
    {
        if (view == null) view = FindObjectOfType<LeaderBoardView2>();
        return view;
    }

    void OnClick()
    {
        LeaderBoardView2 v = View();
        if (v == null) return;
        v.LType = lType;
        if (v.grid != null) v.grid.ForceSelected(offset);
        DoSelect();
    }

    public static void DoSelect()
    {
        buttons.RemoveAll(b => b == null);
        foreach (leaderBoardDifficultyButton2 b in buttons)
        {
            LeaderBoardView2 v = b.View();
            if (v != null && b.selectedMark != null) b.selectedMark.SetActive(v.LType == b.lType);
        }
    }
}
