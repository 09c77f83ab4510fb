/*
 * Feeds the local player's car speed and engine RPM into a child speedometer each frame. Start
 * links number plates on AI-driven cars and then removes this component from them. On a networked
 * car the local client doesn't own, it disables itself. Update then turns the body's velocity into
 * km/h for the gauge.
 */
using UnityEngine;

public class AttachSpeedo : MonoBehaviour
{

	speedMeterGUI speedoMeter;
	CarSound carSound;

	public float speed;

	/// <summary>
	/// Removes each child FocusAreaClass object, plus any collider on that object's parent.
	/// </summary>
	void CleanNumberPlates()
	{
		FocusAreaClass[] fa = gameObject.GetComponentsInChildren<FocusAreaClass>();
		for (int i = 0; i < fa.Length; i++)
		{
			Collider n_collider = fa[i].transform.parent.collider;
			if (n_collider)
			{
				Destroy(n_collider);
			}
			DestroyObject(fa[i].gameObject);
		}
	}

	// Use this for initialization
	void Start ()
	{
		if (gameObject.GetComponent<AI4EdyVehiclePhysics>())
		{
			NumbersPlatesPrefabs p = NumbersPlatesPrefabs.Instance;
			if (p)
				p.LinkToCar(gameObject, "Abu Dhabi", "F", "21997");
			Destroy(this);
			return;
		}

		if (PhotonNetwork.connected)
        {
            Photon.MonoBehaviour view = GetComponent<Photon.MonoBehaviour>();
			if (view == null || view.photonView == null || view.photonView.isMine == false)
            {
                enabled = false;
                return;
            }
        }

		speedoMeter = gameObject.GetComponentInChildren<speedMeterGUI>();
		if (speedoMeter != null)
			speedoMeter.speedValue = 0;
		else Debug.Log("Speedo script is null...");

		carSound = GetComponent<CarSound>();
	}

	// Update is called once per frame
	void Update ()
	{
		Vector2	relVel = Vector2.zero;
        relVel.x = Vector3.Dot( rigidbody.velocity, transform.forward );
        relVel.y = Vector3.Dot( rigidbody.velocity, transform.right );
		// Planar speed in m/s times 3.6 gives km/h; for example, 10 m/s forward and 0 sideways
		// shows 36.
		speed = relVel.magnitude * 3.6f;

		if (PhotonNetwork.isMasterClient || Network.isClient)
        {
            Photon.MonoBehaviour view = GetComponent<Photon.MonoBehaviour>();
            if (view == null || view.photonView == null)
            {
                enabled = false;
                return;
            }
            else if (view.photonView.isMine == false)
            {
                return;
            }
        }

		if (speedoMeter != null)
		{
			speedoMeter.speedValue = (int)speed;
			// The gauge takes RPM in hundreds, so 3000 engine RPM shows as 30.
			if (carSound != null)
				speedoMeter.rpmValue = (int)((carSound.engineRPM / 100f) * 1f);
		}
	}
}
