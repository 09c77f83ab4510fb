/*
 * Opens the shared ScoreCard on click, also calling NosOff on RelayGUIInput when present, and can
 * hide it again.
 */
using UnityEngine;

public class ScoreCardButton : MonoBehaviour {

	void OnClick()
	{
		Show();
	}
	
	public void Show()
	{ 
		if(ScoreCard.Instance != null)
			ScoreCard.Instance.Show();
        
        if (RelayGUIInput.instance != null)
            RelayGUIInput.instance.NosOff();
	}
	
	public void Hide()
	{
		if(ScoreCard.Instance != null)
			ScoreCard.Instance.Hide();
	}
}
