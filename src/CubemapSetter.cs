/*
 * On Start it takes the cubemap from SceneParameters.Instance and sets it under propertyName on
 * every material of this object's renderer; with no cubemap or renderer, nothing changes.
 */
using UnityEngine;

// Gives this renderer's materials the scene's reflection cubemap.
public class CubemapSetter : MonoBehaviour
{
	public string propertyName = "_Cube";

	void Start()
	{
		AssignCubemap();
	}

	public void AssignCubemap()
	{
		Cubemap cube = SceneParameters.Instance.cubmap;
		if (cube == null || renderer == null)
			return;
		foreach (Material m in renderer.materials)
			if (m != null)
				m.SetTexture(propertyName, cube);
	}
}
