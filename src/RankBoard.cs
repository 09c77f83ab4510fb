/*
 * Fills a fixed set of RankItem rows from ranking lists of several kinds. Each refresh writes the
 * header title, shows one row per entry up to rankRows.Length and clears and hides the remaining
 * rows. The sums of Setup results go to the club score label, and the header background is shown
 * only when there are entries. Most overloads walk the list from its end, so the last entry fills
 * the first row. The PhotonPlayer team overload instead sorts by "stats_score" in descending order
 * and fills the rows in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RankBoard : MonoBehaviour
{
    public UITextureDynamic clubBg;
    public UILabel clubTitle;
    public UILabel clubScore;

    public RankItem[] rankRows;

    public UITextureDynamic winImage;

    void Awake()
    {
        if (clubBg == null)
        {
            // Only references left empty in the Inspector are looked up by child name, so assigned
            // ones take priority.
            clubBg = utiles.findChildByName<UITextureDynamic>(transform, "header", false);
        }
        if (clubTitle == null)
        {
            clubTitle = utiles.findChildByName<UILabel>(transform, "Club_Name", false);
        }
        if (clubScore == null)
        {
            clubScore = utiles.findChildByName<UILabel>(transform, "Club_Rank", false);
        }
    }

    void Start()
    {
    }

    public void Clear()
    {
        foreach (RankItem ri in rankRows)
            ri.Clear();
    }

    public void RefreshBoardWithTime(string headerTitle, List<PhotonPlayer> rankList)
    {
        // Calling Awake here fills the references even if Unity has not yet woken an inactive
        // board.
        Awake();

        if (clubTitle != null)
        {
            clubTitle.text = headerTitle;
        }

        if (clubScore != null)
        {
            clubScore.text = string.Empty;
        }

        for (int i = 0; i < rankRows.Length; i++)
        {
            if (i >= rankList.Count)
            {
                rankRows[i].Clear();
                rankRows[i].gameObject.SetActive(false);
                continue;
            }

            rankRows[i].gameObject.SetActive(true);

            // Reverse indexing: with 3 players, row 0 shows rankList[2] ranked 1, and row 2 shows
            // rankList[0] ranked 3.
            int ii = rankList.Count - i - 1;
            var player = rankList[ii];

            rankRows[i].SetupWithTime(player, i + 1);
        }
    }

    public void RefreshBoardWithTeam(string headerTitle, List<PhotonPlayer> rankList, int score)
    {
        // Writes a default of 0 into each player's property table so the cast in the sort cannot
        // fail on a missing key.
        foreach (var photonPlayer in rankList)
        {
            if (!photonPlayer.customProperties.ContainsKey("stats_score"))
            {
                photonPlayer.customProperties["stats_score"] = 0;
            }
        }
        // OrderByDescending is stable, so players with equal scores keep their input order.
        rankList = rankList.OrderByDescending(x => (int)x.customProperties["stats_score"]).ToList();

        if (clubTitle != null)
        {
            clubTitle.text = headerTitle;
        }
        
        for (int i = 0;i < rankRows.Length;i++)
        {
            // Null rows are skipped here; the other overloads without this check would throw on a
            // null row.
            if (rankRows[i] == null)
                continue;

            if (i >= rankList.Count)
            {
                rankRows[i].Clear();
                rankRows[i].gameObject.SetActive(false);
                continue;
            }

            rankRows[i].gameObject.SetActive(true);

            // This overload reads the sorted list forward, because the sort has already put the
            // best player first.
            int ii = i;
            var player = rankList[ii];

            rankRows[i].Setup(player, -1);
        }

        if (clubScore != null)
        {
            clubScore.text = score.ToString();
        }

        if (clubBg != null)
        {
            clubBg.gameObject.SetActive((rankList.Count > 0));
        }
    }

    public void RefreshBoardWithTeam(string headerTitle, List<NetworkRigidbody> rankList, int score)
    {
        Awake();

        if (clubTitle != null)
        {
            clubTitle.text = headerTitle;
        }

        for (int i = 0; i < rankRows.Length; i++)
        {
            if (rankRows[i] == null)
                continue;

            if (i >= rankList.Count)
            {
                rankRows[i].Clear();
                rankRows[i].gameObject.SetActive(false);
                continue;
            }

            rankRows[i].gameObject.SetActive(true);

            int ii = rankList.Count - i - 1;
            var player = rankList[ii];

            rankRows[i].Setup(player, -1);
        }

        if (clubScore != null)
        {
            clubScore.text = score.ToString();
        }

        if (clubBg != null)
        {
            clubBg.gameObject.SetActive((rankList.Count > 0));
        }
    }

    public void RefreshBoardWith(string headerTitle, List<PhotonPlayer> rankList, bool showTotalScore, bool clubsMatch = false)
    {
        Awake();

        if (clubTitle != null)
        {
            clubTitle.text = headerTitle;
        }

        int score = 0;
        for (int i = 0; i < rankRows.Length; i++)
        {
            if (i >= rankList.Count)
            {
                rankRows[i].Clear();
                rankRows[i].gameObject.SetActive(false);
                continue;
            }

            rankRows[i].gameObject.SetActive(true);

            int ii = rankList.Count - i - 1;
            var player = rankList[ii];

            // The values returned by Setup are summed for the total. For a clubs match, -1 is
            // passed instead of the row position.
            score += rankRows[i].Setup(player, clubsMatch ? -1 : i + 1);
        }

        if (clubScore != null)
        {
            if (showTotalScore)
            {
                clubScore.text = score.ToString();
            }
            else
            {
                clubScore.text = string.Empty;
            }
        }

        if (clubBg != null)
        {
            clubBg.gameObject.SetActive((rankList.Count > 0));
        }
    }

    public class RankedPlayer
    {
        public PhotonPlayer player;
        public int rank;
        public string clubID;
    }

    public void RefreshBoardWith(string headerTitle, List<RankedPlayer> rankList, bool showTotalScore, bool clubsMatch = false)
    {
        Awake();

        if (clubTitle != null)
        {
            clubTitle.text = headerTitle;
        }

        int score = 0;
        for (int i = 0; i < rankRows.Length; i++)
        {
            if (i >= rankList.Count)
            {
                rankRows[i].Clear();
                rankRows[i].gameObject.SetActive(false);
                continue;
            }

            rankRows[i].gameObject.SetActive(true);

            int ii = rankList.Count - i - 1;
            
            var rankPlayer = rankList[ii];
            var player = rankPlayer.player;

            score += rankRows[i].Setup(player, clubsMatch ? -1 : i + 1);
        }

        if (clubScore != null)
        {
            if (showTotalScore)
            {
                clubScore.text = score.ToString();
            }
            else
            {
                clubScore.text = string.Empty;
            }
        }

        if (clubBg != null)
        {
            clubBg.gameObject.SetActive((rankList.Count > 0));
        }
    }

    /// <summary>
    /// Unlike the other overloads, this one leaves the header background as it is.
    /// </summary>
    public void RefreshBoardWith(string headerTitle, FollowCone.AIPlayerInfo[] rankList, bool showTotalScore)
    {
        Awake();

        if (clubTitle != null)
        {
            clubTitle.text = headerTitle;
        }

        int score = 0;
        for (int i = 0; i < rankRows.Length; i++)
        {
            if (i >= rankList.Length)
            {
                rankRows[i].Clear();
                rankRows[i].gameObject.SetActive(false);
                continue;
            }

            rankRows[i].gameObject.SetActive(true);

            int ii = rankList.Length - i - 1;
            var player = rankList[ii];

            score += rankRows[i].Setup(player, i + 1);
        }

        if (clubScore != null)
        {
            if (showTotalScore)
            {
                clubScore.text = score.ToString();
            }
            else
            {
                clubScore.text = string.Empty;
            }
        }
    }
}
