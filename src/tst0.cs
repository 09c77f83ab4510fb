using UnityEngine;

public class tst0 : MonoBehaviour
{
		public WHCameraRandomShaker randomShaker;
	// Use this for initialization
	void Start ()
	{
			// Uses a shaker on the same object when none is assigned.
			if (randomShaker == null)
				randomShaker = GetComponent<WHCameraRandomShaker>();
	}
	
	// Update is called once per frame
	void Update ()
	{
			// Each left mouse press triggers one random shake.
			if (Input.GetKeyDown(KeyCode.Mouse0))
				randomShaker.doRandomShake();
	}
}
