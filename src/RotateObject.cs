/*
 * Spins the object every frame about axes at speed degrees per second.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{

	public float speed = 0.01f;
	public Vector3 axes = Vector3.up;
	private Vector3 temp;

	void Start()
	{
	}

	void Update()
	{
		this.transform.Rotate(axes, speed * Time.deltaTime);
	}

}
