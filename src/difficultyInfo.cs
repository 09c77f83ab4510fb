/*
 * Holds one difficulty preset. On Activate it writes the preset to preferences together with the
 * lap count, opponent count, time and quick race rewards, and updates any assigned labels. Start
 * disables the component and logs an error.
 */
using UnityEngine;

public class difficultyInfo : MonoBehaviour
{
    public string diffkey = "difficulty";
    public string diffValue;
    public bool clearPrefsOnStart = true;

    public string lapKey = "LapNumber";
    public int lapValue = 1;
    public UILabelDynamic lapsLabel;

    public string oppKey = "gameAIPlayers";
    public int oppValue;
    public UILabelDynamic oppLabel;

    public string timeKey = "time";
    public int timeValue = 30;

    public string xpKey = "quickXP";
    public int xpValue = 10;
    public UILabelDynamic xpLabel;

    public string moneyKey = "quickMoney";
    public int moneyValue = 100;
    public UILabelDynamic moneyLabel;

    public string starKey = "quickStar";
    public int starValue = 15;
    public UILabelDynamic starLabel;

    // Use this for initialization
    void Start()
    {
        Debug.LogError("prepare to delete. should i keep this ");
        enabled = false;
    }

    void Activate()
    {
        // The game type defaults to "lap". In practice, matched in any case, the opponent, money,
        // XP and star labels are left as they are, though their values are still stored.
        string gameType = PlayerPrefsWrapper.GetString("selected_gameType", "lap");
        if (!Manager.Instance.Release)
        {
            Debug.Log("OnClick");
        }

        // Every key is an editable field, so these values land under whatever key names the
        // inspector sets.
        PlayerPrefsWrapper.SetString(diffkey, diffValue);

        PlayerPrefsWrapper.SetInt(lapKey, lapValue);
        // The lap label is updated in every game type.
        if (lapsLabel != null)
        {
            lapsLabel.TextKey = lapValue.ToString();

        }

        PlayerPrefsWrapper.SetInt(oppKey, oppValue);
        if (oppLabel != null && gameType.ToLower() != "practice")
        {
            oppLabel.TextKey = oppValue.ToString();
        }
        // Time is stored with no label to show it.
        PlayerPrefsWrapper.SetInt(timeKey, timeValue);

        PlayerPrefsWrapper.SetInt(xpKey, xpValue);
        PlayerPrefsWrapper.SetInt(moneyKey, moneyValue);
        if (moneyLabel != null && gameType.ToLower() != "practice")
        {
            moneyLabel.TextKey = moneyValue.ToString();
        }

        PlayerPrefsWrapper.SetInt(xpKey, xpValue);
        if (xpLabel != null && gameType.ToLower() != "practice")
        {
            xpLabel.TextKey = xpValue.ToString();
        }

        PlayerPrefsWrapper.SetInt(starKey, starValue);
        if (starLabel != null && gameType.ToLower() != "practice")
        {
            starLabel.TextKey = starValue.ToString();
        }
    }
}
