/*
 * Holds a list of per-car configurations with ad counts and exposes the last awakened manager
 * through the static Instance.
 */
using UnityEngine;

using System.Collections.Generic;

public class CarConfiguration
{
	public string id;
	public int maxAdCount;
	public int currentAdCount;
	public string extraInfo;
}

public class CarConfigurationManager : MonoBehaviour {

	public static CarConfigurationManager Instance = null;
	
	public List<CarConfiguration> CarConfigs;
	
	// Use this for initialization
	void Awake()
	{		
		Instance = this;
	}

	void Start () 
	{
	
	}

}
