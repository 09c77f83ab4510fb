/*
 * While the parent NetworkRigidbody reports nitro in use, casts a ray along this object's forward
 * to the plane y = 0. It moves ProjectedObject to the hit point and emits particles only while the
 * hit is closer than DisableDistance. Start disables the component when there is no such parent.
 */
using UnityEngine;

public class GroundEmitterProjector : MonoBehaviour {
	public GameObject ProjectedObject;
	public float DisableDistance = 25.0f;

	private ParticleEmitter[] emitters;
	private bool isOn;
	private NetworkRigidbody car;
	// Use this for initialization
	void Start () {
		emitters = ProjectedObject.GetComponentsInChildren<ParticleEmitter>();
		switchParticles(false);

		car = GetComponentInParent<NetworkRigidbody>();
		if (car == null)
		{
			enabled = false;
		}
	}

	void switchParticles(bool state)
	{
		isOn = state;
		for (int i = 0; i < emitters.Length; ++i)
		{
			emitters[i].emit = state;
		}
	}

	void Update()
	{
		if (car == null)
		{
			return;
		}

		float distance;

		if (!car.NosUsed)
		{
			distance = 100;
		}
		else
		{
			if (Mathf.Abs(transform.forward.y) < 0.1f)
			{
				distance = 100;
			}
			else
			{
				// From height 2 facing down with forward.y -0.5 the distance is 4, landing at y 0;
				// facing upward it is negative and emission stops.
				distance = -transform.position.y / transform.forward.y;
			}
		}
		if (distance > 0 && distance < DisableDistance)
		{
			if (!isOn)
			{
				switchParticles(true);
			}
			Vector3 projected = transform.position + transform.forward * distance;
			ProjectedObject.transform.position = projected;
		}
		else
		{
			if (isOn)
			{
				switchParticles(false);
			}
		}
		
	}

}
