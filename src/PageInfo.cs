using UnityEngine;

/// <summary>
/// Holds only a title string that other scripts can set and read.
/// </summary>
public class PageInfo : MonoBehaviour {

	private string title;

	public string Title {
		set{ title = value; }
		get{ return title; }
	}

	// Use this for initialization
	void Start()
	{
	
	}

}
