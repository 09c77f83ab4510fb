/*
 * Writes a log line with a long marker and this object's name for each Unity lifecycle callback
 * whose bool flag of the same name is set, so single callbacks can be traced per object from the
 * Inspector.
 */
using UnityEngine;

public class Debugger : MonoBehaviour {
	
	
	/// <summary>
	/// Each flag turns on logging for its matching callback; all of them start false.
	/// </summary>
	public bool awake;
	public bool start;
	public bool onEnable;
	public bool onDisable;
	public bool onDestroy;
	public bool onLevelWasLoaded;
	
	void Awake()
	{
		if (awake)
		{
			Debug.Log ( "========================" + this.gameObject.name + " Awake ");
		}
	}
	// Use this for initialization
	void Start () {

		if (start)
		{
			Debug.Log ( "========================" + this.gameObject.name + " Start ");
		}
	}
	
	void OnEnable()
	{
		
		if (onEnable)
		{
			Debug.Log ( "========================" + this.gameObject.name + " OnEnable ");
		}
	}
	
	void OnDisable()
	{
		if (onDisable)
		{
			Debug.Log ( "========================" + this.gameObject.name + " OnDisable ");
		}
	}
	
	void OnDestroy()
	{
		if (onDestroy)
		{
			Debug.Log ( "========================" + this.gameObject.name + " OnDestroy ");
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnLevelWasLoaded ()
	{
		if(onLevelWasLoaded)
		{
			// Also prints the name of the level that has just loaded.
			Debug.Log ( "========================" + this.gameObject.name + " OnLevelWasLoaded "+ Application.loadedLevelName);
		}
	}
}
