/*
 * Each time the object is enabled, the subscription flag sets the button, its collider and the
 * enable/disable markers. A click opens the purchase dialog, and _OnBuy requests the three-month
 * subscription.
 */
using UnityEngine;

public class BuySubscription : MonoBehaviour 
{
    public GameObject button;

    public GameObject enable;
    public GameObject disable;

	// Use this for initialization
	void Start () 
    {
	
	}
	
    void OnEnable()
    {
        Setup();

    }
	
    void OnDisable()
    {
    
    }


    public void Setup()
    {
        Debug.Log("------Buy Subscription --- SETUP -- Subscribed ? "+ToggleUnlockButton.Subscribed.ToString());

        button.SetActive(!ToggleUnlockButton.Subscribed);
        // Turning the collider off while subscribed stops the object from receiving further
        // clicks.
        this.gameObject.collider.enabled = !ToggleUnlockButton.Subscribed;
        enable.SetActive(ToggleUnlockButton.Subscribed);
        disable.SetActive(!ToggleUnlockButton.Subscribed);



    }

    void OnClick()
    {
        GuiManager.ShowBuySubscription(gameObject);
    }

    void _OnBuy()
    {
        ToggleUnlockButton.Instance.OnSubscription(InAppProducts.Subscription3Months);
    }

}
