/*
 * Sets the engine sound's pitch from an estimated RPM, and the skid sound's volume from the
 * handbrake and steering.
 */
using UnityEngine;

public class CarSound : MonoBehaviour
{
	public AudioSource engineAudio;
	public AudioSource skidAudio;
	public float engineIdleRPM = 800f;
	public float engineMaxRPM = 7000f;
	public float rpmPerMeterPerSecond = 150f;
	public float engineAudioMaxPitch = 1f;
	public float skidMaxVolume = 0.2f;
	public float engineRPM;

	private CarControl control;

	void Start()
	{
		control = GetComponent<CarControl>();
	}

	void Update()
	{
		float speed = rigidbody != null ? Mathf.Abs(Vector3.Dot(rigidbody.velocity, transform.forward)) : 0f;
		float throttle = control != null ? control.motorInput : 0f;
		// For example, 20 m/s forward at full throttle gives 800 + 3000 + 500 = 4300 RPM, a load
		// of 3500/6200, about 0.56.
		engineRPM = Mathf.Clamp(engineIdleRPM + speed * rpmPerMeterPerSecond + throttle * 500f, engineIdleRPM, engineMaxRPM);
		float load = (engineRPM - engineIdleRPM) / (engineMaxRPM - engineIdleRPM);
		if (engineAudio != null)
			engineAudio.pitch = Mathf.Lerp(0.5f, engineAudioMaxPitch, load);
		// Skid volume follows the larger of the handbrake input and the steering amount weighted
		// by engine load.
		if (skidAudio != null && control != null)
			skidAudio.volume = Mathf.Clamp01(Mathf.Max(control.handbrakeInput, Mathf.Abs(control.steerInput) * load)) * skidMaxVolume;
	}
}
