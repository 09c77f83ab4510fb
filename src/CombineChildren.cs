/*
 * At start, merges the meshes of the enabled child renderers into combined meshes, one per shared
 * material, and hides the source renderers. Each mesh is moved into this object's local space and
 * grouped by material. Each group is then passed to MeshCombineUtility.Combine. With a single
 * material the result is placed on this object; with several materials, each result goes on a new
 * child object.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {

	public bool generateTriangleStrips = true;
	
	
	void Start () {
		
		// GetComponentsInChildren also returns this object's own MeshFilter, so an existing mesh
		// here is merged too and then replaced in the single-material case.
		MeshFilter[] filters  = GetComponentsInChildren<MeshFilter>();
		// Multiplying this inverse world matrix by a child's localToWorld gives
		// child-to-this-local space, so the combined vertices line up when attached under this
		// transform.
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		// Keys are shared Material objects; each value is an ArrayList of the MeshInstance entries
		// drawn with that material.
		Hashtable materialToMesh = new Hashtable();
				
		for (int i=0;i<filters.Length;i++)		
		{
			MeshFilter filter   = filters[i];
			Renderer curRenderer = filters[i].renderer;
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
			instance.mesh = filter.sharedMesh;			
			// Filters with no renderer, a disabled renderer or no mesh are skipped and their
			// renderers stay as they are.
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null)
			{
				instance.transform = myTransform * filter.transform.localToWorldMatrix;

				Material[] materials = curRenderer.sharedMaterials;
				for (int m=0;m<materials.Length;m++)
				{
					// Clamps to the last submesh: three materials on a two-submesh mesh use
					// submesh indices 0, 1 and 1.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);

					ArrayList objects = (ArrayList)materialToMesh[materials[m]];
					if (objects != null)
					{
						objects.Add(instance);
					}
					else
					{
						objects = new ArrayList ();
						objects.Add(instance);
						materialToMesh.Add(materials[m], objects);
					}
				}
				
				// Hides the source so only the combined mesh draws.
				curRenderer.enabled = false;
			}
		}
		
		foreach (DictionaryEntry de in materialToMesh)
		{
			ArrayList elements = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
			
			// We have a maximum of one material, so just attach the mesh to our own game object
			if (materialToMesh.Count == 1)
			{
				// Make sure we have a mesh filter & renderer
				if (GetComponent(typeof(MeshFilter)) == null)
					gameObject.AddComponent(typeof(MeshFilter));
				
				if (!GetComponent("MeshRenderer"))
					gameObject.AddComponent("MeshRenderer");
					
				MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
				renderer.material = (Material)de.Key;
				renderer.enabled = true;
			}
			// We have multiple materials to take care of, build one mesh / gameobject for each material
			// and parent it to this object
			else
			{
				// The child gets an identity local transform because the vertices are already in
				// this object's local space.
				GameObject go = new GameObject ("Combined mesh");
				go.transform.parent = transform;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				go.AddComponent("MeshRenderer");
				go.renderer.material = (Material)de.Key;
				MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
			}
		}
	}
}
