/*
 * Swaps materials on child meshes when a body texture is chosen. ChangeBodyTo applies every Change
 * whose onChangeTo matches, replacing one material slot on each MeshRenderer whose name contains
 * meshName. Renderers are collected once, on Start or on the first lookup.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class Change
{

	public string onChangeTo;
	public string meshName;
	public int matIndex;
	public Material newMaterial;
	public Color color;
}
public class OnBodyTextureChanged : MonoBehaviour
{

	
	public List<Change> changes;

	private MeshRenderer[] renderers;
		
	void Start()
	{
		if (renderers == null)
			renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
	}
	 
	
	public void ChangeBodyTo(string bodyTexture)
	{ 
		for (int i = 0; i < changes.Count; i++)
		{
			if (changes[i].onChangeTo == bodyTexture)
			{
				// Every matching entry is applied, so several changes can share one key.
				apply(changes[i]);
			}
		} 
	}

	void apply(Change c)
	{

		try
		{ 
			List<MeshRenderer> meshs = getMeshs(c.meshName);
			for (int i = 0; i < meshs.Count; i++)
			{
				if (c.newMaterial != null)
				{
					Material[] mats = meshs[i].materials;

					// A copy of newMaterial is assigned. An out-of-range matIndex throws and is
					// logged below, which skips this change's remaining meshes.
					mats[c.matIndex] = new Material(c.newMaterial);
					
					meshs[i].materials = mats;
					CubemapSetter cm = meshs[i].GetComponent<CubemapSetter>();
					if (cm != null) cm.AssignCubemap();
					 
				}
			}
		}
		catch (System.Exception e)
		{ 
			Debug.LogException(e);
		}

	}
	List<MeshRenderer> getMeshs(string name)
	{
		List<MeshRenderer> l = new List<MeshRenderer>();
		if (renderers == null)
			renderers = gameObject.GetComponentsInChildren<MeshRenderer>();

		for (int i = 0; i < renderers.Length; i++)
		{
			// This is a substring test, so meshName "Arm" also matches "LeftArmGuard".
			if ((renderers[i]).name.Contains(name))
			{ 
				l.Add(renderers[i]);
			}
		}
		return l;
	}    

}
