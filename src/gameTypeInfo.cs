/*
 * On Activate, stores the chosen game type name in preferences and shows it on a label. For
 * practice it also shows zero for opponents, money, XP and stars. Start disables the component and
 * logs an error.
 */
using UnityEngine;

public class gameTypeInfo : MonoBehaviour
{
    public string key = "gameLogicType";
    /// <summary>
    /// This field hides the name inherited from UnityEngine.Object, so Activate uses the value set
    /// here.
    /// </summary>
    public string name;

    public bool clearPrefsOnStart = true;

    public UILabelDynamic gameTypeLabel;
    public UILabelDynamic oppLabel;
    public UILabelDynamic moneyLabel;
    public UILabelDynamic xpLabel;
    public UILabelDynamic starLabel;


    #region My Code
    // Use this for initialization
    void Start()
    {
        Debug.LogError("prepare to delete. should i keep this ");
        enabled = false;
    }

    void Activate()
    {
        if (!Manager.Instance.Release)
        {
            Debug.Log("OnClick");
        }
        PlayerPrefsWrapper.SetString(key, name);
        if (gameTypeLabel != null)
        {
            gameTypeLabel.TextKey = name;
        }
        // Only the labels change here; no preference is written for these values.
        if (name.ToLower() == "practice")
        {

            if (oppLabel != null)
            {
                oppLabel.TextKey = 0.ToString();
            }
            if (moneyLabel != null)
            {
                moneyLabel.TextKey = 0.ToString();
            }
            
            if (xpLabel != null)
            {
                xpLabel.TextKey = 0.ToString();
            }
            if (starLabel != null)
            {
                starLabel.TextKey = 0.ToString();
            }

        }
    }
    #endregion
}
