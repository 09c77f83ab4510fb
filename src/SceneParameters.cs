/*
 * Parameters are looked up by exact name through Instance, which finds a scene object or creates
 * an empty one, so a lookup never lacks a component but may find nothing.
 */
using UnityEngine;

// Per-scene settings: named parameters (Snow, Sand, Sun, FuraiMaterial, ...), the cubemap and the space flag.
public class SceneParameters : MonoBehaviour
{
	[System.Serializable]
	public class Param
	{
		public string name;
		public Object value;
	}

	private static SceneParameters instance;

	public Param[] parameters = new Param[0];
	public Cubemap cubmap;
	public bool Interstellar;

	public static SceneParameters Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<SceneParameters>();
			if (instance == null)
				instance = new GameObject("SceneParameters").AddComponent<SceneParameters>();
			return instance;
		}
	}

	void Awake()
	{
		// The last object to wake takes over, replacing any instance found earlier.
		instance = this;
	}

	public static bool ParamExist(string name)
	{
		return Find(name) != null;
	}

	/// <summary>
	/// Returns null when the name is missing, and only DebugError also logs it.
	/// </summary>
	public static Object ParamValue(string name, ParamError onError)
	{
		Param p = Find(name);
		if (p == null && onError == ParamError.DebugError)
			Debug.LogError("Scene parameter not found: " + name);
		return p != null ? p.value : null;
	}

	private static Param Find(string name)
	{
		SceneParameters sp = Instance;
		foreach (Param p in sp.parameters)
			if (p != null && p.name == name)
				return p;
		return null;
	}
}
