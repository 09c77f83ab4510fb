/*
 * Shows the player's remaining NOS count, or a subscription marker instead when subscribed. A
 * click opens the purchase screen unless a garage director exists or the player is subscribed. The
 * display refreshes at start and whenever in-app verification completes.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyNos : MonoBehaviour 
{
    public UILabel nosLabel;
    public GameObject cameraObj;
    /// <summary>
    /// Holds the most recently awakened instance, while the all list tracks every live one from
    /// Awake until OnDestroy.
    /// </summary>
    public static BuyNos Instance;
    public GameObject nosObj;
    public GameObject nosSubsObj;

    public static List<BuyNos> all = new List<BuyNos>();

    void Awake()
    {
        Instance = this;
        all.Add(this);
    }

    void OnDestroy()
    {
        all.Remove(this);
    }
        

	void Start () 
    {
		UpdateLabel();
	}
	
    void OnEnable()
    {
        ToggleUnlockButton.OnInAppVerificationComplete += UpdateLabel;
    }

    void OnDisable()
    {
        ToggleUnlockButton.OnInAppVerificationComplete -= UpdateLabel;
    }

    void OnClick()
    {
        // Clicks are ignored while DirectorGarage.instance is set.
        if (DirectorGarage.instance != null)
        {
            return;
        }

        if (ToggleUnlockButton.Subscribed)
        {
            GuiManager.ShowYouAreOnSubscription(gameObject);
            return;
        }

        Debug.Log("Show Buy nos gui");
        if(cameraObj)
        cameraObj.SendMessage("ShowBuyNosGUI");
    }

    public void UpdateLabel()
    {
        if (ToggleUnlockButton.Subscribed)
        {
            nosSubsObj.SetActive(true);
            nosObj.SetActive(false);
            return;
        }

        nosSubsObj.SetActive(false);
        nosObj.SetActive(true);
        int nos = PlayerPrefsWrapper.GetInt("NOS", 0);
        int consumedNos = PlayerPrefsWrapper.GetInt("ConsumedNos");

        // Purchased minus consumed, clamped at zero: 10 bought and 12 consumed shows 0.
        int remaining = nos - consumedNos; 
        if (remaining < 0) remaining = 0;
        
        // Updates an object named NosCount found in the scene, in addition to nosLabel.
        GameObject go = GameObject.Find("NosCount");
        if (go != null)
            go.GetComponent<UILabel>().text = remaining.ToString();

        if (nosLabel)
            nosLabel.text = remaining.ToString();
    }
}
