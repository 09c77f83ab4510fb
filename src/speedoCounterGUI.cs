/*
 * Each frame, while sourceObject is set, it clamps speedValue to 0–999 and has currentNumber
 * redraw three digit sprites from sourceObject. It also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class speedoCounterGUI : MonoBehaviour
{
	
	public int speedValue = 100;
	public speedoNumber currentNumber;
	public GameObject sourceObject;
	private float lastSpeedValue;
	public Color color;
	
	// Use this for initialization
	void Start ()
	{
	}

	// Update list of sprites in children
	void updateSpeed()
	{
		speedValue = Mathf.Clamp(speedValue, 0, 999);
		lastSpeedValue = speedValue;
		currentNumber.setNumberSpeed(speedValue, sourceObject);
	}

	void Update()
	{
		if (sourceObject != null)
		{
			updateSpeed();
		}
	}
}
