/*
 * Tutorial checkpoint volume that marks itself reached when the locally owned car's collider named
 * carcolider enters it and TutorialChecker accepts the order. It then shows enableObject, which
 * Awake hides.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BoxCollider))]
public class TutorialCheckPointTrigger	: MonoBehaviour {
	
	public bool hasReached = false;
	
	MeshRenderer meshRenderer;
	public GameObject enableObject;
	
	void Awake(){
		
		meshRenderer = GetComponent<MeshRenderer>();
		if(meshRenderer){
		}
		
		if(enableObject)
			enableObject.SetActive(false);
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter(Collider other){
		// The car collider's grandparent must carry NetworkRigidbody; the parent is null-checked
		// first so reading parent.parent cannot fail.
		if(other.transform.parent==null) return;
		if(!other.name.ToLower().Equals("carcolider")) return;
		// Once reached, later entries are ignored; hasReached is never reset here.
		if(hasReached) return;
		
		Transform root = other.transform.parent.parent;
		if(root==null) return;
		NetworkRigidbody player = root.GetComponent<NetworkRigidbody>();
		if(player==null) return;
		
		if(player.IsMine)
		{
			Debug.Log("TutorialCheckPointTrigger::OnTriggerEnter -> "+other.name);
			
			if(TutorialChecker.Instance.ReachedCheckpoint(this))
			{
				hasReached = true;
				StartCoroutine(FadeCube());
			}
		}
	}
	
	IEnumerator FadeCube(){	
		if(enableObject)
			enableObject.SetActive(true);
		
		Color fadeColor = Color.green;
		yield break;
	}
	
	/// <summary>
	/// Applies the same car checks as entry but only logs; leaving does not undo a reached
	/// checkpoint.
	/// </summary>
	void OnTriggerExit(Collider other){
		if(other.transform.parent==null) return;
		if(!other.name.ToLower().Equals("carcolider")) return;
		
		Transform root = other.transform.parent.parent;
		if(root==null) return;
		NetworkRigidbody player = root.GetComponent<NetworkRigidbody>();
		if(player==null) return;
		
		if(player.IsMine)
		{
			Debug.Log("TutorialCheckPointTrigger::OnTriggerExit -> "+other.name);
		}
	}
}
