/*
 * Exposes the scene's single Gravitron, found lazily, whose height sets gravity direction for
 * cars.
 */
using UnityEngine;

public class Gravitron : MonoBehaviour {

	private static Gravitron _instance;
	public static Gravitron instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<Gravitron>();
			}
			
			return _instance;
		}
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	}
