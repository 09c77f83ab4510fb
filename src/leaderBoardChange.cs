using UnityEngine;

/// Switches the leaderboard between this game's tables and the other game's (driftWars); shows when it is the chosen one.
public class leaderBoardChange : MonoBehaviour
{
    public bool driftWars;
    public GameObject selectedMark;
    public LeaderBoardView2 view;

    public void doSelect(bool selected)
    {
        if (selectedMark != null) selectedMark.SetActive(selected);
    }

    void OnClick()
    {
        LeaderBoardView2 v = view != null ? view : FindObjectOfType<LeaderBoardView2>();
        if (v == null) return;
        if (driftWars) v.ChangeToDDG();
        else v.ChangeToDD();
    }
}
