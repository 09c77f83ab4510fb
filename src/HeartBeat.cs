// A pulse on its object: DoPulse scales it up by pulseScale and back over pulseTime seconds.
using UnityEngine;

public class HeartBeat : MonoBehaviour
{
	public float pulseScale = 1.1f;
	public float pulseTime = 0.3f;
	Vector3 baseScale;
	float pulseLeft;

	void Awake()
	{
		baseScale = transform.localScale;
	}

	void DoPulse()
	{
		pulseLeft = pulseTime;
	}

	void Update()
	{
		if (pulseLeft <= 0f) return;
		pulseLeft = Mathf.Max(0f, pulseLeft - Time.deltaTime);
		float k = Mathf.Sin(Mathf.PI * (1f - pulseLeft / pulseTime));
		transform.localScale = baseScale * (1f + (pulseScale - 1f) * k);
	}
}
