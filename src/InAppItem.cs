/*
 * A lock button for one purchasable item named by id. Clicking a locked item opens a buy screen,
 * or buys directly when no screen is returned, and the lock overlay follows isUnlocked.
 * Verification results arrive through a static ToggleUnlockButton event, which every enabled item
 * hears.
 */
using UnityEngine;

public class InAppItem : MonoBehaviour 
{
	#region Private Data Members
	/// <summary>
	/// Static so that, when the shared verification event reaches every item, only the item whose
	/// id started the purchase sends OnBuyDone.
	/// </summary>
	static string buy_id;
	#endregion
	
	#region MonoBehaviour Interface
	
	void OnEnable()
	{
		ToggleUnlockButton.OnInAppVerificationComplete += OnBuyCallback;
		SetState();
	}
	
	void OnDisable()
	{
		ToggleUnlockButton.OnInAppVerificationComplete -= OnBuyCallback;
	}
	
	void OnClick()
	{
		if( ! isUnlocked )
		{
            GameObject notGUI = null;
            if (id.Contains("tls_wheel"))
            {
                WheelButton buyWheelGUI = GetComponent<WheelButton>();
                notGUI = GuiManager.ShowBuyWheelGUI(gameObject, buyWheelGUI.WheelName);
            }
            else
            {
                notGUI = GuiManager.ShowBuyGUI(gameObject, "Buy_" + id);
            }
			if( notGUI != null )
			{
				GuiManager.PushGui( notGUI , string.Empty );
			}
			else
			{
				DoBuy();
			}
		}
		else
		{
			GuiManager.DestroyLastMessage();
		}
        if (ProjectorNGUI.Instance != null)
        {
            if (id.Contains("tls_wheel"))
                ProjectorNGUI.Instance.prepareScreenShot.SetActive(isUnlocked);
        }
	}
	#endregion
	
	#region Events
	void DoBuy()
	{
		buy_id = id;
		ToggleUnlockButton.Instance.OnBuyDecalCategory(id);
	}

	void OnBuyCallback()
	{
		SetState();
        if (buy_id == id)
            SendMessage("OnBuyDone", SendMessageOptions.DontRequireReceiver);
	}

	void SetState()
	{
		if( lockGUI )
		{
			lockGUI.SetActive( ! isUnlocked );
		}
	}
	#endregion
	
	#region Public Accessors
	public string id;
	public GameObject lockGUI;
	public bool unlock;
	#endregion
	
	#region Misc
	/// <summary>
	/// True when unlock is set, or when the prefs key named by id stores 1. A missing key or any
	/// other value counts as locked.
	/// </summary>
	public bool isUnlocked
	{
		get
		{
			if( unlock ) return true;
			if( PlayerPrefsWrapper.HasKey( id ) )
			{
				return PlayerPrefsWrapper.GetInt( id , 0 ) == 1;
			}
			return false;
		}
	}
	#endregion
}
