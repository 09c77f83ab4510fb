/*
 * Holds a last-fine time and a list of fines, which Start replaces with an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarSpeedFines : MonoBehaviour {

	[HideInInspector]
	public float lastFineTime = 0.0f;
	public List< SpeedFine> fines;

	void Start () {
		fines = new List<SpeedFine>();
	}	

	void Update () {
		
	}

	public struct SpeedFine{
		public float speed;
	}
}
