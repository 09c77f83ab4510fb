/*
 * On click, pushes ProfileRewardsGui over ProfilePage unless one already exists.
 */
using UnityEngine;

public class LoadWeeklyRewards : MonoBehaviour
{			
	void Start ()
	{
		
	}
		
	void OnClick()
	{
		if (GameObject.Find ("ProfileRewardsGui"))
			return;
		
		GuiManager.PushGui ("ProfileRewardsGui", "ProfilePage");
	}

}
