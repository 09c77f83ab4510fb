using UnityEngine;

/// <summary>
/// Inspector-assigned prefab; this class only stores the reference.
/// </summary>
public class AttachRacer : MonoBehaviour
{

	public GameObject racerPrefab;
	// Use this for initialization
	void Start ()
	{
	}
}
