/*
 * Holds the ordered tutorial checkpoints; Instance is set by the last one to run Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialChecker : MonoBehaviour {
	
	public static TutorialChecker Instance;
	public List<TutorialCheckPointTrigger> checkpoints;
	
	void Awake(){
		Instance = this;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Accepts a checkpoint if it is first in the list or the one before it has been reached;
	/// triggers not in the list get false. Index 2, for example, needs checkpoints[1].hasReached.
	/// </summary>
	public bool ReachedCheckpoint(TutorialCheckPointTrigger checkTrigger)
	{
		int index = checkpoints.IndexOf(checkTrigger);
		if(index < 0 || index >= checkpoints.Count)
			return false;
		
		if(index == 0) return true;
		
		if(checkpoints[index-1].hasReached) return true;
		
		return false;
	}
}
