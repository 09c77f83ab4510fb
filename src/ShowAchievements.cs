/*
 * Opens the platform achievements screen when clicked, or asks the player to sign in first if they
 * are not authenticated.
 */
using UnityEngine;

public class ShowAchievements : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
	
	}
	
	void OnClick()
	{
        if(! Social.localUser.authenticated)
        {
            // Returns without showing the screen; the player has to click again after signing in.
            NetworkChecker.Instance.AskSignIn();
            return;
        }
		Debug.Log("Showing Achievement");
		Social.ShowAchievementsUI();
	}
}
