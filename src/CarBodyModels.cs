using UnityEngine;

public class CarBodyModels : MonoBehaviour {
	
	/// <summary>
	/// Car body names assigned in the Inspector. Nothing in this component reads them.
	/// </summary>
	public string[] cars;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
