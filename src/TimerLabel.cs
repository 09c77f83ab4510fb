/*
 * Shows a label for onScreenTime seconds and then hides and clears it. Passing the text already
 * shown returns early, so it does not extend the display time.
 */
using UnityEngine;

public class TimerLabel : MonoBehaviour {
	public UILabel label;
	public float onScreenTime = 2f;
	
	private float elapsedTime = 0;
	// Use this for initialization
	void Start () {
		if(label == null)
		{
			label = GetComponent<UILabel>();
		}
	}
	
	public void Set(string value)
	{
		if(label.text == value)
		{
			return;
		}
		
		label.text = value;
		elapsedTime = onScreenTime;
		gameObject.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () {
		elapsedTime -= Time.deltaTime;
		if(elapsedTime <= 0)
		{
			gameObject.SetActive(false);
			label.text = string.Empty;
		}
	}
}
