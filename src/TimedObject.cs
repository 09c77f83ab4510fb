/*
 * A timed popup with a label and an optional texture. Set fills them, restarts the countdown at
 * onScreenTime, shows the object and sends LaserOnPlayer to the MAIN object. Update counts down
 * and then hides the popup and clears both fields.
 */
using UnityEngine;

public class TimedObject : MonoBehaviour {
	public UILabel label;
	public UITextureDynamic texture;
	public float onScreenTime = 2f;
	private LookAtTarget[] laserLookAtTarget;
	private GameObject MAIN;
	
	private float elapsedTime = 0;
	// Use this for initialization
	void Start () 
	{
		label = GetComponentInChildren<UILabel>();
		texture = GetComponentInChildren<UITextureDynamic>();
		MAIN = GameObject.Find("MAIN");
	}
	
	public void Set(string title, string texture)
	{
		SetLabel(title);
		SetTexture(texture);
		elapsedTime = onScreenTime;
		gameObject.SetActive(true);

		if(MAIN)
		{
			MAIN.SendMessage("LaserOnPlayer");
		}
	}
	
	public void SetLabel(string value)
	{
		if(label.text == value)
		{
			return;
		}
		label.text = value;
		label.gameObject.SetActive(true);
	}
	
	public void SetTexture(string value)
	{
		// A null or empty texture name keeps the previous image.
		if(string.IsNullOrEmpty(value) || texture.File == value)
			return;
		
		texture.File = value;
		texture.gameObject.SetActive(true);
	}
	
	// Update is called once per frame
	void Update () {
		elapsedTime -= Time.deltaTime;
		if(elapsedTime <= 0)
		{
			gameObject.SetActive(false);
			label.text = string.Empty;
			texture.File = string.Empty;
		}
	}
}
