using UnityEngine;

public class CarVisuals : MonoBehaviour
{
	public static bool tyreBurstable;

	public bool onGrass;
	public float smokeFactor = 1f;
	public float skidSmoke;

	private CarControl control;

	void Start()
	{
		control = GetComponent<CarControl>();
	}

	void Update()
	{
		if (control == null || !control.grounded || onGrass)
		{
			skidSmoke = 0f;
			return;
		}
		skidSmoke = Mathf.Max(control.handbrakeInput, control.brakeInput * 0.5f) * smokeFactor;
	}
}
