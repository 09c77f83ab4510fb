/*
 * Lets the player pick a wheel type in the customization screen. It highlights itself when the
 * projector already uses its wheel type, reports clicks together with the InAppItem unlock state,
 * and rewards the first completed purchase.
 */
using UnityEngine;

public class WheelButton : MonoBehaviour {
	
	public int WheelType;
	public string WheelName;
	public MoveSelectionGUI Selector;
	private InAppItem inApp;
	
	void Awake()
	{
		inApp = GetComponent<InAppItem>();
	}
	
	void OnEnable()
	{
		// On enable, the selector highlights this button if the current projector already has this
		// wheel type.
		if(ProjectorNGUI.Instance.projector!=null)
		{
			if(ProjectorNGUI.Instance.projector.wheelType==WheelType)
			{
				Selector.Select(gameObject);
			}
		}
	}
	
	void OnClick()
	{
		ProjectorNGUI.Instance.OnWheelPressed(WheelType, inApp.isUnlocked);
		Selector.Select(gameObject);
	}
	
	void OnPress(bool isPressed)
	{
		// Each press or drag sets CameraRotate's DisableRotating to 0.5.
		CameraRotate.instance.DisableRotating = 0.5f;
	}
	void OnDrag(Vector2 delta)
	{
		CameraRotate.instance.DisableRotating = 0.5f;
	}	
	
	void OnBuyDone()
	{
		ProjectorNGUI.Instance.OnWheelPressed(WheelType, inApp.isUnlocked);
		if(inApp.isUnlocked)
		{
			// The WheelDeal flag limits the 500 XP and the achievement to the first unlocked wheel
			// purchase for the current game data.
			if(GameData.Current!=null&&!GameData.Current.WheelDeal)
			{
				GameData.Current.WheelDeal = true;
				GameData.Current.addXP(500);
				AchievementsHandler.Unlock(AchievementsHandler.Achievements.WheelDeal);
			}
		}
	}
}
