/*
 * Logs an error on start and destroys its own GameObject.
 */
using UnityEngine;

public class SuitButton : MonoBehaviour
{
	CameraRotate r = null;
	DriverCustomizer customizer;

	void Start()
	{
		Debug.LogError("Is this used ---------------------");
		Destroy(gameObject);
	}
}
