using UnityEngine;

// Puts a copy of the prefab under this object when it wakes, e.g. the flag on a driver's car.
public class CreateOnAwake : MonoBehaviour
{
	public GameObject prefab;

	void Awake()
	{
		if (prefab == null) return;
		GameObject go = Instantiate(prefab, transform.position, transform.rotation);
		go.transform.parent = transform;
	}
}
