// Stand-in for the engine's Mesh and MeshFilter: vertex data, submesh triangles, bounds and normals computed on the CPU.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Mesh : Object
	{
		List<int[]> subs = new List<int[]> { new int[0] };
		/// <summary>
		/// These are plain fields here, so changing an element of an array read from them changes
		/// the mesh at once; Unity's vertices, normals and uv hand out copies that must be assigned
		/// back.
		/// </summary>
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;

		public int subMeshCount
		{
			get { return subs.Count; }
			set
			{
				while (subs.Count < value) subs.Add(new int[0]);
				if (value < subs.Count) subs.RemoveRange(value, subs.Count - value);
			}
		}
		public int[] triangles { get { return subs.SelectMany(s => s).ToArray(); } set { subs = new List<int[]> { (int[])value.Clone() }; } }
		public int[] GetTriangles(int submesh) { return (int[])subs[submesh].Clone(); }

		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = default(Bounds); return; }
			Vector3 min = vertices[0], max = vertices[0];
			foreach (Vector3 v in vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void RecalculateNormals()
		{
			var n = new Vector3[vertices.Length];
			foreach (int[] t in subs)
				for (int i = 0; i + 2 < t.Length; i += 3)
				{
					Vector3 a = vertices[t[i]], face = Vector3.Cross(vertices[t[i + 1]] - a, vertices[t[i + 2]] - a);
					n[t[i]] += face;
					n[t[i + 1]] += face;
					n[t[i + 2]] += face;
				}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}

		internal Mesh Copy()
		{
			Mesh m = Instantiate(this);
			m.name = name + " Instance";
			m.vertices = (Vector3[])vertices.Clone();
			m.normals = (Vector3[])normals.Clone();
			m.uv = (Vector2[])uv.Clone();
			m.subs = subs.Select(s => (int[])s.Clone()).ToList();
			return m;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		Mesh own;

		// Reading mesh gives this filter its own copy of the shared mesh, as the engine does.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && !ReferenceEquals(sharedMesh, own)) sharedMesh = own = sharedMesh.Copy();
				return sharedMesh;
			}
			set { sharedMesh = own = value; }
		}
	}
}
