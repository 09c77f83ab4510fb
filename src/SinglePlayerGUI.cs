/*
 * Keeps a static reference to the most recently awakened single-player GUI, which holds its mode
 * and arena selection objects.
 */
using UnityEngine;

public class SinglePlayerGUI : MonoBehaviour 
{	
	public static SinglePlayerGUI Instance  = null;
	
	void Awake()
	{		
		Instance = this;
	}
	
	
	public GameObject modeSelection;
	public GameObject arenaSelection;
	
	
	// Use this for initialization
	void Start ()
    {
	}
}
