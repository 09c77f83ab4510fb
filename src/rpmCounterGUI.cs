/*
 * Each frame, while sourceObject is set, it clamps rpmValue to 0–9999 and has currentNumber redraw
 * its digit sprites from sourceObject. It also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class rpmCounterGUI : MonoBehaviour
{
	
	public int rpmValue = 100;
	public rpmNumber currentNumber;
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
		rpmValue = Mathf.Clamp(rpmValue, 0, 9999);
		lastSpeedValue = rpmValue;
		currentNumber.setNumberSpeed(rpmValue, sourceObject);
	}

	void Update()
	{
		if (sourceObject != null)
		{
			updateSpeed();
		}
	}
}
