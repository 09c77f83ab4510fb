/*
 * Projects decal images onto a car body's textures on the GPU and also applies the body finish and
 * the wheel models. Init groups every usable mesh material slot by its main texture into
 * DecalableTexture entries, and each entry renders into a pooled render texture that replaces the
 * material's texture. calculateTextures repaints each one: it blits the original texture tinted by
 * the body color, then draws every enabled decal through its projection matrix, with a depth
 * texture rendered from the decal's view passed to the decal shader. Edit mode redraws on Repaint
 * and caches layers around the active decal; EndEditMode frees the working targets and doBake
 * copies the results into Texture2Ds. Snapshots carry body color, body type, wheel type and decals
 * for Save and Load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;


public class TextureProjector : MonoBehaviour
{
	/// <summary>
	/// Cast to and from the int stored in snapshots; SetCubeMap maps Metal to
	/// BodyTypeParameteres[0] and Matt to [1], and None leaves materials untouched.
	/// </summary>
	internal enum BodyType
	{
		None ,
		Metal ,
		Matt
	}

	/// <summary>
	/// Shared by every projector, so render targets released by one instance can be reused by
	/// another.
	/// </summary>
	static RenderTexturePool rt_pool = new RenderTexturePool();

	/// <summary>
	/// One source texture and every render target derived from it; all mesh slots that share the
	/// same main texture paint into one entry.
	/// </summary>
	[Serializable]
	public class DecalableTexture
	{
		/// <summary>
		/// Original texture the repaint starts from; it also sets the size of every target here
		/// (width and height times resolutionFactor).
		/// </summary>
		public Texture2D old;							
		[NonSerialized]
		public RenderTexture rt_before;
		[NonSerialized]
		public RenderTexture rt;
		[NonSerialized]
		public RenderTexture rt_after;
		/// <summary>
		/// Composited result that the materials display while editing; doBake returns it to the
		/// pool and sets it to null.
		/// </summary>
		public RenderTexture final;
		[NonSerialized]
		public Texture2D baked;

		[NonSerialized]
		public List<ProjectableMesh> meshes = new List<ProjectableMesh>();

		/// <summary>
		/// Size of one texel of the original texture, not of the scaled target, e.g. (1/1024,
		/// 1/512) for a 1024x512 source.
		/// </summary>
		[NonSerialized]
		public Vector4 pixelSize;
		[NonSerialized]
		internal int index;

		[NonSerialized]
		internal Material mat;

		public bool enabled = true;
		/// <summary>
		/// Index of the active decal when the before and after caches were last filled; -1 forces
		/// them to be rebuilt.
		/// </summary>
		internal int lastActiveRenderer = -1;
	}

	/// <summary>
	/// One material slot of one renderer; subMesh holds only that slot's triangles, so drawing it
	/// paints only the UV area this slot uses.
	/// </summary>
	[Serializable]
	public class ProjectableMesh
	{
		public Material material;
		public Renderer renderer;
		public Mesh subMesh;
		public int materialIndex;
		public Mesh ownerMesh;
		/// <summary>
		/// Strip of quads along the owner mesh's UV borders, shared by every slot of the same mesh.
		/// </summary>
		public Mesh seemsMesh;
		public bool paintThrough;

		[NonSerialized]
		public DecalableTexture dt;

		public bool enabled = true;
	}

	/// <summary>
	/// Mesh drawn into a decal's depth pass so it occludes the body from that decal's view.
	/// </summary>
	public class DecalBlocker
	{
		public Mesh mesh;
		public Renderer renderer;
	}

	/// <summary>
	/// Edge of a triangle in UV space; v1/v2 are UV ends, p1/p2 the matching positions, n and
	/// normal the outward directions in UV and 3D, and referenceCount how many triangles use it.
	/// </summary>
	public class MeshEdge
	{
		public Vector2 v1;
		public Vector2 v2;
		public Vector2 n;
		public Vector3 p1;
		public Vector3 p2;
		public Vector3 normal;
		public int referenceCount;
	}

	public int wheelType;
	public bool BakeOnStart;
	public LayerMask mask;
	public List<TextureDecal> Decals;
	[NonSerialized]
	public TextureDecal Active;
	public Plane Mirror;
	public bool DestroyWhenDone;
	public List<DecalableTexture> decalableTextures = new List<DecalableTexture>();
	public List<ProjectableMesh> ProjectableMeshes = new List<ProjectableMesh>();
	public bool editMode = true;

	public bool debugSeems2D = true;
	public bool debugSeems3D;
	[Range(0, 10)]
	public float outline = 1;

	public bool drawSeems = true;
	public bool drawMesh = true;
	public bool drawBlockers = true;
	/// <summary>
	/// When true one shared depth texture is redrawn for each decal and each texture; when false
	/// each decal keeps its own depth texture until isDepthCalculated is cleared.
	/// </summary>
	public bool useOneDepth = true;
	
	/// <summary>
	/// Set in Awake, so it refers to the most recently awoken projector.
	/// </summary>
	public static TextureProjector Instance;
	
	internal BodyType bodyType;
	
	[Serializable]
	public class BodyTypeParameter
	{
		public Color specularColor = Color.gray;
		[Range(0.03f, 1.0f)]
		public float shininess = 0.5f;
		public Color reflectionColor = Color.gray;
	}
	/// <summary>
	/// Indexed by body type minus one; EditorInit pads the list to at least two entries so both
	/// Metal and Matt have parameters.
	/// </summary>
	public List<BodyTypeParameter> BodyTypeParameteres;
	public static float Version = 0.3f;
	public GameObject FL_Wheel;
	public GameObject FR_Wheel;
	public GameObject BL_Wheel;
	public GameObject BR_Wheel;
	
	[NonSerialized]
	public TextureProjectorSnapshot lastSaved;
	public TextureProjectorSnapshot Snapshot
	{
		// Builds a fresh snapshot each time it is read; each decal contributes its own Snapshot.
		get
		{
			TextureProjectorSnapshot snapshot = new TextureProjectorSnapshot();
			snapshot.BodyColor = bodyColor;
			snapshot.Decals = new List<TextureDecalSnapshot>();
			for (int i = 0; i < Decals.Count; i++)
			{
				snapshot.Decals.Add(Decals[i].Snapshot);
			}

			snapshot.BodyType = (int)bodyType;
			snapshot.WheelType = wheelType;
			return snapshot;
		}
		// Replaces the whole decal list with new decals owned by this projector, then applies the
		// body type and reloads the wheels; the garage scene loads the garage wheel variant.
		set
		{
			TextureProjectorSnapshot snapshot = value;
			this.bodyColor = snapshot.BodyColor;
			this.Decals = new List<TextureDecal>();
			for (int i = 0; i < snapshot.Decals.Count; i++)
			{
				TextureDecal decal = new TextureDecal();
				decal.Snapshot = snapshot.Decals[i];
				decal.owner = this;
				Decals.Add(decal);
			}
			
			this.bodyType = (BodyType) snapshot.BodyType;
			this.wheelType = snapshot.WheelType;
			
			SetCubeMap(bodyType);

			if(NetworkChecker.IsGarage(Application.loadedLevelName))
				SetWheel(wheelType, false,true);
			else
				SetWheel(wheelType, false, false);

		}
	}
	
	public List<DecalableMesh> decalableMeshes = new List<DecalableMesh>();
	public List<DecalBlocker> blockers = new List<DecalBlocker>();
	private List<MeshEdge> edges = new List<MeshEdge>();

	/// <summary>
	/// Depth-pass materials keyed by image name, mesh index and decal index, so each combination
	/// keeps its own matrix.
	/// </summary>
	private Dictionary<string, Material> materialD = new Dictionary<string, Material>(); 
	/// <summary>
	/// Decal-pass materials; drawDecal builds keys from image name, texture, mesh and decal index,
	/// prefixed for mirror copies.
	/// </summary>
	internal Dictionary<string, Material> materials = new Dictionary<string, Material>();
	
	/// <summary>
	/// 4x4 target cleared once to the paint-through color at depth 0.99, the same values drawDepth
	/// uses for paint-through decals; these decals sample it in place of a real depth pass.
	/// </summary>
	public static RenderTexture PaintThroughDB;
	public static RenderTexture db;

	private Color clearColor = new Color(0f, 0f, 0f, 0f);
	/// <summary>
	/// Also used as the clear color and depth 0.99 for paint-through decals in drawDepth.
	/// </summary>
	private Color paintThroughColor = new Color(0.99f, 0f, 0f);

	internal bool releaseOnDestroy = true;
	internal RenderTextureFormat depth_format;
	internal RenderTextureFormat color_format;
	internal int depthValue;
	Shader depthShader;
	Shader decalShader;
	float resolutionFactor;
	float timeScale;
	bool initialized;

	void Awake ( )
	{
		Instance = this;
		depthShader = Shader.Find("TTT/TextureProjectorD");
		decalShader = Shader.Find("TTT/TextureProjector");
		
		
		// Bit depth passed with every depth render texture requested below.
		depthValue = 16;
		if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth))
			depth_format = RenderTextureFormat.Depth;
		else if(SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.R8))
			depth_format = RenderTextureFormat.R8;
		else
		{
			depth_format = RenderTextureFormat.Default;
		}
		
		Debug.Log("Supported format = ==================== depth_format == "+depth_format+" , depth value == "+depthValue+" depthShader supported == "+depthShader.isSupported+" decalShader supported == "+decalShader.isSupported);

		color_format = RenderTextureFormat.Default;

		depth_format = RenderTextureFormat.Default;
		
		// The static target outlives this instance, so it is created only by the first projector
		// that awakes.
		if (
			PaintThroughDB == null
		    )
		{
			PaintThroughDB = RenderTexture.GetTemporary(4, 4, depthValue, depth_format);
			// Restores the previously active target after clearing, so callers keep their render
			// state.
			RenderTexture old = RenderTexture.active;
			RenderTexture.active = PaintThroughDB;
			GL.Clear (true, true, paintThroughColor , 0.99f);
			RenderTexture.active = old;
		}
	}

	void Start()
	{
	}


	/// <summary>
	/// Init must run first, since Load and Repaint use the materials and texture entries it
	/// creates; EndEditMode then swaps the finished textures onto the decalable renderers.
	/// </summary>
	public void Set(string data, float resolutionFactor = 1)
	{
		Debug.Log("TextureProjector.Set resolutionFactor is "+resolutionFactor);
		this.resolutionFactor = resolutionFactor;
		this.Init();
		this.Load(data);
		this.Repaint();
		this.EndEditMode();
	}

	/// <summary>
	/// Drops only the reference to each source texture; later repaints or StartEditMode calls read
	/// dt.old and need it to be present.
	/// </summary>
	public void ReleaseOld()
	{
		for (int k = 0; k < decalableTextures.Count; k++)
		{
			var dt = decalableTextures[k];
			dt.old = null;
		}
	}

	public void Update ()
	{
	}
	
	public Color bodyColor;
	/// <summary>
	/// Gets a new final target for entries that were baked, points every material back at it and
	/// clears isDepthCalculated so each decal's depth is redrawn on the next repaint.
	/// </summary>
	public void StartEditMode ()
	{
		for (int i = 0; i < decalableTextures.Count; i++) {
			var dt = decalableTextures[i];
			dt.baked = null;
			if (dt.final == null)
				dt.final = rt_pool.Get((int)(dt.old.width*resolutionFactor), (int)(dt.old.height * resolutionFactor), 0, color_format);
			for(int j=0;j<dt.meshes.Count;j++){
				var pm = dt.meshes[j];
				pm.material.mainTexture = dt.final;
			}
			
		}
		for (int k = 0; k < Decals.Count; k++)
		{
			TextureDecal decal = Decals[k];
			decal.isDepthCalculated = false;
		}
		this.editMode = true;
		this.Repaint();
		this.enabled = true;
	}

	/// <summary>
	/// Returns the three cache layers to the pool, frees per-decal and shared depth targets and
	/// drops the cached materials, so the next edit session starts from empty caches.
	/// </summary>
	public void EndEditMode()
	{
		var old = RenderTexture.active;

		for (int i = 0; i < decalableTextures.Count; i++) {
			var dt = decalableTextures[i];
			rt_pool.Destroy(dt.rt_before);
			rt_pool.Destroy(dt.rt);
			rt_pool.Destroy(dt.rt_after);
			dt.rt_before = null;
			dt.rt = null;
			dt.rt_after = null;
			// -1 forces the before and after layers to be rebuilt on the next edit.
			dt.lastActiveRenderer = -1;
		}

		for (int k = 0; k < Decals.Count; k++)
		{
			TextureDecal decal = Decals[k];
			if (decal.db != null)
			{
				RenderTexture.ReleaseTemporary(decal.db);
				decal.db = null;
			}
		}

		materials.Clear();
		materialD.Clear();
		if (db != null)
		{
			db.Release();
			db = null;
		}
		RenderTexture.active = old;
		editMode = false;
		this.enabled = false;

		// Matches each DecalableMesh texture to its entry by the original texture; a texture with
		// no entry is logged and left as is.
		for(int i=0;i<decalableMeshes.Count;i++){
			for(int j=0;j<decalableMeshes[i].textures.Count;j++){
				var t = decalableMeshes[i].textures[j]; 
				var dt = decalableTextures.Find(x=>x.old == t);
				if(dt == null)
				{
					Debug.LogError("Can not find dt for "+t.name);
					continue;
				}
				this.replaceMaterials(t,dt.final,decalableMeshes[i]);
			}
			
		}
	}

	/// <summary>
	/// Copies each final target into a new ARGB32 Texture2D of the same size, with mipmaps only
	/// when the source had more than one level.
	/// </summary>
	internal void doBake()
	{
		var old = RenderTexture.active; 
		for (int i = 0; i < decalableTextures.Count; i++) {
			var dt = decalableTextures[i];
			RenderTexture.active = dt.final;
			// The baked texture matches the scaled render target size.
			var genMipMaps = dt.old.mipmapCount > 1;
			dt.baked = new Texture2D (dt.final.width, dt.final.height , TextureFormat.ARGB32, genMipMaps);
			
			
			// Reads from RenderTexture.active, which was set to dt.final above.
			dt.baked.ReadPixels (new Rect (0, 0, dt.final.width, dt.final.height), 0, 0, genMipMaps);
			dt.baked.Apply ();

			for(int j=0;j<dt.meshes.Count;j++){
				var pm = dt.meshes[j];
				pm.material.mainTexture = dt.baked;
			}
			
			RenderTexture.active = old;
			
			// The final render target goes back to the pool once it has been baked. StartEditMode
			// later gets a new one and points materials back at it.
			rt_pool.Release(dt.final);
			dt.final = null;
		}
	}
	
	/// <summary>
	/// Returns every target to the pool and empties the list; Init will not refill it, since it
	/// runs only once per instance.
	/// </summary>
	public void Release()
	{
		for (int i = 0; i < decalableTextures.Count; i++) {
			var dt = decalableTextures[i];
			rt_pool.Release(dt.final);
			if(dt.rt!=null){
				rt_pool.Release(dt.rt);
			}if(dt.rt_before!=null){
				rt_pool.Release(dt.rt_before);
			}if(dt.rt_after!=null){
				rt_pool.Release(dt.rt_after);
			}
			
		}
		decalableTextures.Clear();
	}

	void OnDestroy()
	{
		if (releaseOnDestroy)
		{
			this.Release();
		}
	}

	/// <summary>
	/// Walks only the direct children of the DecalableMesh and changes each material slot whose
	/// main texture is the old texture.
	/// </summary>
	void replaceMaterials(Texture old,Texture newT , DecalableMesh dm)
	{

		foreach(var t in dm.transform)
		{
			var trans = t as Transform;
			for(int i=0;i<trans.renderer.sharedMaterials.Length;i++)
			{
				var m = trans.renderer.sharedMaterials[i];
				if(m.mainTexture == null)continue;
				
				if(m.mainTexture == old)
				{
					// Uses the renderer's material array so the change applies to this renderer,
					// then assigns the array back.
					Material[] mats = trans.renderer.materials; 

					mats[i].mainTexture = newT;
					
					trans.renderer.materials = mats;
				}
				
			}
		}
	}

	/// <summary>
	/// Rebuilds ProjectableMeshes from this object and all children; addMesh skips objects without
	/// a MeshFilter, mesh, Renderer or DecalableMesh.
	/// </summary>
	public void EditorInit()
	{
		ProjectableMeshes.Clear();
		MeshFilter mf = this.gameObject.GetComponent<MeshFilter>();
		this.addMesh(mf);
		
		MeshFilter[] filters = this.gameObject.GetComponentsInChildren<MeshFilter>();
		for (int i = 0; i < filters.Length; i++)
		{
			this.addMesh(filters[i]);
		}
		while (BodyTypeParameteres.Count<2)
		{
			BodyTypeParameteres.Add(new BodyTypeParameter());
		}

	


		// Wheel anchors are found by child name; SetWheel stops with an error if any of them is
		// null.
		BL_Wheel = utiles.findChildByName(this.gameObject, "Rearwheel_left", false);
		BR_Wheel = utiles.findChildByName(this.gameObject, "Rearwheel_right", false);
		FL_Wheel = utiles.findChildByName(this.gameObject, "Frontwheel_left", false);
		FR_Wheel = utiles.findChildByName(this.gameObject, "Frontwheel_right", false);

	}
	Material blitMaterial;
	Material blitMaterial2;
	Material clearAlpha1, clearAlpha0;
	/// <summary>
	/// Runs once per instance; later calls return at once because initialized stays true.
	/// </summary>
	void Init()
	{
		if (initialized)
			return;
		initialized = true;
		
		if (blitMaterial == null)
		{
			blitMaterial = new Material(Shader.Find("Telvabex/BlitColor"));
		}
		if (blitMaterial2 == null)
		{
			blitMaterial2 = new Material(Shader.Find("Telvabex/BlitColor2"));
		}
		if (clearAlpha0 == null)
		{
			clearAlpha0 = new Material(Shader.Find("Telvabex/BlitColor_Alpha0"));
		}
		if (clearAlpha1 == null)
		{
			clearAlpha1 = new Material(Shader.Find("Telvabex/BlitColor_Alpha1"));
		}

		decalableMeshes.AddRange(GetComponentsInChildren<DecalableMesh>());
		for (int n = 0; n < decalableMeshes.Count; n++)
		{
			DecalableMesh dm = decalableMeshes[n];
			// With no slot indices listed every textured material counts; otherwise only the
			// listed slots are used, and slots that are empty or untextured are skipped.
			if (dm.materials == null || dm.materials.Length == 0)
			{
				var mats = dm.renderer.sharedMaterials;
				for(int i=0;i<mats.Length;i++){
					if(mats[i] == null || mats[i].mainTexture == null)continue;
					dm.textures.Add(mats[i].mainTexture);
				}
				continue;
			}
			var materials = dm.renderer.sharedMaterials;
			for (int i = 0; i < dm.materials.Length; i++)
			{
				var index = dm.materials[i];
				if (materials[index] == null || materials[index].mainTexture == null)
				{
					continue;
				}
				dm.textures.Add(materials[index].mainTexture);
			}
		}

		for (int n = 0; n < ProjectableMeshes.Count; n++)
		{
			ProjectableMesh pm = ProjectableMeshes[n];
			// Copies all vertices but only the triangles of this slot's submesh, so drawing it
			// covers only the slot's area of the UV layout.
			var subM = new Mesh();
			subM.vertices = pm.ownerMesh.vertices;
			subM.triangles = pm.ownerMesh.GetTriangles(pm.materialIndex);
			subM.uv = pm.ownerMesh.uv;	
			subM.normals = pm.ownerMesh.normals;
			pm.subMesh = subM;
			
			if (pm.renderer == null)
			{
				continue;
			}
			// renderer.materials gives this renderer its own material instances, and the entry's
			// texture is swapped on those below.
			pm.material = pm.renderer.materials[pm.materialIndex];
			
			if (pm.material.mainTexture == null) continue;
			// Slots with the same main texture share one entry, so their decals land on a single
			// render target.
			DecalableTexture dt = decalableTextures.Find(x=>x.old == pm.material.mainTexture);
			if(dt!=null)
			{
				dt.meshes.Add(pm);
			}
			else
			{
				dt = new DecalableTexture();
				dt.old = (Texture2D)pm.material.mainTexture;
				// Example: a 2048x1024 source with resolutionFactor 0.5 gives a 1024x512 final
				// target.
				var tw = (int)(dt.old.width*resolutionFactor);
				var th = (int)(dt.old.height * resolutionFactor);
				dt.final = rt_pool.Get(tw, th, 0, color_format);

				dt.meshes.Add(pm);
				dt.pixelSize = new Vector4(1.0f/dt.old.width, 1.0f/dt.old.height, 0, 0);
				dt.mat = pm.material;
				decalableTextures.Add(dt);
			}
			
			pm.dt = dt;
			pm.material.mainTexture = dt.final;
		}

		DontPaintThrough[] blockerObjects = GetComponentsInChildren<DontPaintThrough>();
		foreach(var blocker in blockerObjects)
		{
			MeshFilter mf = blocker.GetComponent<MeshFilter>();
			if (blocker.renderer != null && mf.sharedMesh!=null)
			{
				DecalBlocker db = new DecalBlocker();
				db.mesh = mf.sharedMesh;
				db.renderer = blocker.renderer;
				blockers.Add(db);
			}
		}
	}
	
	/// <summary>
	/// Linear search of all known edges; ends match within 0.00001 in either order, so an edge
	/// shared by two triangles is found whatever its winding.
	/// </summary>
	MeshEdge getEdge(Vector2 v1, Vector2 v2)
	{
		for (int i = 0; i < edges.Count; i++)
		{
			MeshEdge edge = edges[i];
			Vector2 dif1 = v1 - edge.v1;
			Vector2 dif2 = v2 - edge.v2;

			if (dif1.magnitude < 0.00001f && dif2.magnitude < 0.00001f)
			{
				return edge;
			}

			dif1 = v2 - edge.v1;
			dif2 = v1 - edge.v2;
			if (dif1.magnitude < 0.00001f && dif2.magnitude < 0.00001f)
			{
				return edge;
			}
		}
		

		
		return null;
	}
	
	
	
	void addEdge(Vector2 v1, Vector2 v2)
	{
		MeshEdge edge = this.getEdge(v1, v2);
		if (edge == null)
		{
			edge = new MeshEdge()
			{
				v1 = v1,
				v2 = v2,
			};
			this.edges.Add(edge);
		}
		// Counts every triangle that uses the edge; an inner UV edge reaches 2, a border edge
		// stays at 1.
		edge.referenceCount++;
	}
	
	/// <summary>
	/// Gives the direction from the third vertex to its foot on the edge line, so it points away
	/// from the triangle. Example: v1 (0,0), v2 (1,0), v (0.5,0.5) gives dir (0.5,0.5), projection
	/// (0.5,0), result (0,-1).
	/// </summary>
	Vector2 getEdgeNormal(Vector2 v1, Vector2 v2, Vector2 v)
	{
		Vector2 dir = v - v1;
		
		Vector2 edge = v2 - v1;
		edge.Normalize();
		
		float dot = Vector2.Dot(dir, edge);
		Vector2 projected_point = dot * edge;
		
		Vector2 projectedDir = projected_point - dir;
		projectedDir *= 1000;
		return projectedDir.normalized;
	}
	
	
	/// <summary>
	/// Same construction in 3D, so the direction lies in the triangle's plane and points out across
	/// the edge.
	/// </summary>
	Vector3 getEdgeNormal_p(Vector3 v1, Vector3 v2, Vector3 v)
	{
		Vector3 dir = v - v1;
		
		Vector3 edge = v2 - v1;
		edge.Normalize();
		
		float dot = Vector3.Dot(dir, edge);
		Vector3 projected_point = dot * edge;
		
		Vector3 projectedDir = projected_point - dir;
		return projectedDir.normalized;
	}
	
	
	/// <summary>
	/// Two passes: the first counts how many triangles use each UV edge, the second keeps edges
	/// used once, which are the UV islands' borders, and records their positions and outward
	/// directions. Any exception is logged and null is returned.
	/// </summary>
	List<MeshEdge> calculateSeems(Mesh mesh, int[] triangles, Vector2[] uv, Vector3[] verts)
	{
		try
		{
			// Edges are a shared field, so they must be cleared before each mesh is processed.
			edges.Clear();
			for (int j = 0; j < triangles.Length; j += 3)
			{
				int i1 = triangles[j];
				int i2 = triangles[j + 1];
				int i3 = triangles[j + 2];
				
				
				var uv1 = uv[i1];
				var uv2 = uv[i2];
				var uv3 = uv[i3];
				
				this.addEdge(uv1, uv2);
				this.addEdge(uv3, uv1);
				this.addEdge(uv2, uv3);
			}
			
			List<MeshEdge> seems = new List<MeshEdge>();
			
			for (int j = 0; j < triangles.Length; j += 3)
			{
				int i1 = triangles[j];
				int i2 = triangles[j + 1];
				int i3 = triangles[j + 2];
				
				var uv1 = uv[i1];
				var uv2 = uv[i2];
				var uv3 = uv[i3];
				
				var v1 = verts[i1];
				var v2 = verts[i2];
				var v3 = verts[i3];
				
				
				MeshEdge e = this.getEdge(uv1, uv2);
				if (e.referenceCount == 1)
				{
					Vector2 normal = this.getEdgeNormal(uv1, uv2, uv3);
					
					e.n = normal;
					e.p1 = v1;
					e.p2 = v2;
					e.normal = this.getEdgeNormal_p(v1, v2, v3);
					seems.Add(e);
				}
				
				e = this.getEdge(uv3, uv1);
				if (e.referenceCount == 1)
				{
					var normal = this.getEdgeNormal(uv3, uv1, uv2);
					e.n = normal;
					e.p1 = v3;
					e.p2 = v1;
					e.normal = this.getEdgeNormal_p(v3, v1, v2);
					seems.Add(e);
				}
				
				e = this.getEdge(uv2, uv3);
				if (e.referenceCount == 1)
				{
					var normal = this.getEdgeNormal(uv2, uv3, uv1);
					e.n = normal;
					e.p1 = v2;
					e.p2 = v3;
					e.normal = this.getEdgeNormal_p(v2, v3, v1);
					seems.Add(e);
				}
				
			}

			return seems; 

		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
		return null;
	}
	/// <summary>
	/// Adds one ProjectableMesh per material slot of a decalable mesh, sharing one seam mesh built
	/// from the whole mesh.
	/// </summary>
	void addMesh(MeshFilter meshFilter)
	{
		if (meshFilter == null)
		{
			return;
		}
		
		Mesh mesh = meshFilter.sharedMesh;
		
		if (mesh == null)
		{
			return;
		}
		Renderer renderer = meshFilter.gameObject.GetComponent<Renderer>();
		if (renderer == null)
		{
			return;
		}
		
		DecalableMesh dm = meshFilter.GetComponent<DecalableMesh>();
		if (dm == null)
		{
			return;
		}
		Material[] mats = renderer.sharedMaterials;
		int[] triangles = mesh.triangles;
		Vector3[] verts = mesh.vertices;
		Vector2[] uv = mesh.uv;
		
		
		
		List<MeshEdge> seems;
		seems = this.calculateSeems(mesh, triangles, uv, verts);
		Mesh seemsMesh = this.getSeemsMesh(seems);
		
		
		
		
		
		for (int n = 0; n < mats.Length; n++)
		{
			// Material slots without a matching submesh are logged and skipped.
			if (n >= mesh.subMeshCount)
			{
				Debug.LogError("mesh sub count " + mesh.subMeshCount+" but materials count is "+mats.Length+" for "+mesh.name);
				continue;
			}
			if (dm.materials.Length > 0)
			{
				if (!utiles.Find(dm.materials, n))
					continue;
			}
			
			// Materials already registered are skipped, so a material shared between slots or
			// objects gives a single entry.
			var pm = ProjectableMeshes.Find(x=>x.material == mats[n]); 
			if(pm != null)
				continue;

			
			
			
			pm = new ProjectableMesh();
			pm.material = mats[n];
			pm.renderer = renderer;
			pm.seemsMesh = seemsMesh;
			pm.ownerMesh = mesh;
			pm.materialIndex = n;
			pm.paintThrough = dm.PaintThrough;
			ProjectableMeshes.Add(pm);
			
		}
	}

	/// <summary>
	/// Turns each seam into a quad of four vertices and two triangles: positions are pushed 0.1
	/// units out along the 3D normal, and UVs are pushed outline/1024 along the UV normal. Example:
	/// with outline 1 the strip is 1/1024 of UV space wide, about one texel of a 1024 texture.
	/// </summary>
	Mesh getSeemsMesh(List<MeshEdge> seems)
	{
		Vector3[] verts = new Vector3[seems.Count * 4];
		int[] triangles = new int[seems.Count * 2 * 3];
		Vector2[] uv = new Vector2[seems.Count * 4];
		
		float uvStep = 1.0f / 1024;
		
		float range = 0.1f;
		float tempOutline = uvStep * outline;
		
		for (int n = 0; n < seems.Count; n++)
		{
			MeshEdge seem = seems[n];
			
			verts[n * 4] = seem.p1;
			verts[n * 4 + 1] = seem.p1 + seem.normal * range;
			verts[n * 4 + 2] = seem.p2;
			verts[n * 4 + 3] = seem.p2 + seem.normal * range;
			
			
			
			uv[n * 4] = seem.v1;
			
			
			uv[n * 4 + 1] = seem.v1 + seem.n * tempOutline;
			
			uv[n * 4 + 2] = seem.v2;
			
			
			uv[n * 4 + 3] = seem.v2 + seem.n * tempOutline;
			// Triangles (0,1,3) and (0,3,2) cover the quad between the edge and its offset copy.
			triangles[n * 6] = n * 4;
			triangles[n * 6 + 1] = n * 4 + 1;
			triangles[n * 6 + 2] = n * 4 + 3;
			triangles[n * 6 + 3] = n * 4;
			
			triangles[n * 6 + 4] = n * 4 + 3;
			triangles[n * 6 + 5] = n * 4 + 2;
		}
		
		
		var m = new Mesh();
		m.vertices = verts;
		m.triangles = triangles;
		m.uv = uv;	
		return m; 
	}
	/// <summary>
	/// The new decal goes to index 0, which calculateTextures draws last, so it appears above every
	/// existing decal; it also becomes the active decal.
	/// </summary>
	public TextureDecal AddDecal ( string image, bool isText, float minScale , float maxScale , bool colored , int groupId = 0 )
	{
		TextureDecal decal = new TextureDecal();
		decal.enabled = true;
		decal.owner = this;
		decal.imageFile = image;
		decal.isText = isText;
		decal.minScale = minScale;
		decal.maxScale = maxScale;
		decal.colored = colored;
		decal.groupId = groupId;
		decal.ForceFixAspect();
		Decals.Insert(0,decal);
		Active =  decal;
		return decal;
	}

	public void AddDecal(TextureDecal decal, int index)
	{
		Decals.Insert (index, decal);
		Active = decal;

	}

	public void Clear()
	{
		Decals.Clear();
		materials.Clear();
		materialD.Clear();
		Active = null;
	}

	/// <summary>
	/// Divides each component by the quaternion's length. Example: (0,0,0,2) has squared length 4,
	/// scale 0.5, result (0,0,0,1); a zero quaternion gives NaN components.
	/// </summary>
	public Quaternion Normalize(Quaternion q)
	{
		Quaternion result;
		
		float sqrLen = q.x * q.x;
		sqrLen += q.y * q.y;
		sqrLen += q.z * q.z;
		sqrLen += q.w * q.w;
		
		float len = 1 / Mathf.Sqrt(sqrLen);
		
		result.x = q.x * len;
		result.y = q.y * len;
		result.z = q.z * len;
		result.w = q.w * len;
		
		return result;
	}



	/// <summary>
	/// Layer caching is used only while editing with an active decal.
	/// </summary>
	bool enableCaching{
		get{
			return editMode && Active != null;
		}
	}
	
	public int renderCounts;
	RenderTexture old;
	Color tempColor;
	/// <summary>
	/// Repaints every decalable texture. Decals are drawn from the highest index down to 0, so
	/// lower indices end up on top. With caching, decals under the active one go to rt_before,
	/// those above to rt_after and the active one to rt; the outer layers are redrawn only when the
	/// active index changes, then the original and the layers are composited into final.
	/// </summary>
	public void calculateTextures()
	{
		
		
		this.old = RenderTexture.active;
		
		blitMaterial.color = this.bodyColor;
		
		clearAlpha0.color = this.bodyColor;
		clearAlpha1.color = this.bodyColor;
		// Example: with five decals and index 2 active, indices 4 and 3 go to rt_before, 2 to rt,
		// 1 and 0 to rt_after.
		int activeRenderer = Decals.IndexOf(Active);
		
		if (!useOneDepth)
		{
			for (int i = 0; i < Decals.Count; i++)
			{
				TextureDecal decal = Decals[i];
				decal.index = i;
				if (!decal.enabled)
				{
					continue;
				}

				if (decal.isDepthCalculated)
				{
					continue;
				}
				
				decal.calculateNormalPV();
				decal.calculateMirrorPV();
				
				if (decal.db == null)
				{
					decal.db = RenderTexture.GetTemporary(256, 256, depthValue, depth_format);
				}
				RenderTexture.active = decal.db;
				
				drawDepth(decal);
			}
		}


		for (int i = 0; i < decalableTextures.Count; i++)
		{
			DecalableTexture dt = decalableTextures[i];
			
			if (enableCaching)
			{
				var tw = (int)(dt.old.width*resolutionFactor);
				var th = (int)(dt.old.height * resolutionFactor);
				
				
				if (dt.rt_before == null)
				{
					dt.rt_before = rt_pool.Get(tw, th, 0, color_format);
				}
				if (dt.rt_after == null)
				{
					dt.rt_after = rt_pool.Get(tw, th, 0, color_format);
				}
				if (dt.rt == null)
				{
					dt.rt = rt_pool.Get(tw, th, 0, color_format);
				}
				
				if (dt.lastActiveRenderer != activeRenderer)
				{
					// rt_before is used only if some decal lies under the active one; it is
					// cleared with that decal's color at zero alpha.
					if(Decals.Count-1 > activeRenderer)
					{
						
						RenderTexture.active = dt.rt_before;
						
						tempColor = Decals[activeRenderer+1].color;
						tempColor.a = 0.0f;
						GL.Clear(true, true, tempColor);
					}
					
					// rt_after is used only when the active decal is not index 0.
					if(activeRenderer > 0)
					{
						RenderTexture.active = dt.rt_after;
						
						tempColor = Decals[0].color;
						tempColor.a = 0.0f;
						GL.Clear(true, true, tempColor);
					}
					
				}
				
				RenderTexture.active = dt.rt;
				tempColor = Active.color;
				tempColor.a = 0.0f;
				GL.Clear(true, true, tempColor);
			}
			else
			{
				// Without caching, final is rebuilt from the original texture tinted by
				// blitMaterial, whose color is the body color, and decals are drawn straight onto
				// it.
				RenderTexture.active = dt.final;
				GL.Clear(true, true, clearColor);
				Graphics.Blit(dt.old,dt.final,blitMaterial);				
			}
			
			dt.index = i;
			if (!dt.enabled)
			{
				continue;
			}
			
			for (int j = Decals.Count-1; j >= 0; j--)
			{
				TextureDecal decal = Decals[j];
				decal.index = j;
				if (!decal.enabled)
				{
					continue;
				}
				
				
				
				if (useOneDepth)
				{
					decal.calculateNormalPV();
					decal.calculateMirrorPV();
					
					if (db == null)
					{
						db = RenderTexture.GetTemporary(256, 256, depthValue, depth_format);
					}

					// The shared depth target is redrawn for every decal of every texture, then
					// final is made active again for drawing.
					RenderTexture.active = db;
					drawDepth(decal);

					RenderTexture.active = dt.final;                    
				}
				
				if (enableCaching)
				{
					if (j > activeRenderer)
					{
						// Once this texture's cache matches the current active index, decals other
						// than the active one are not drawn again.
						if (dt.lastActiveRenderer == activeRenderer)
							continue;
						
						RenderTexture.active = dt.rt_before;
					}else
					if (j < activeRenderer)
					{
						if (dt.lastActiveRenderer == activeRenderer)
							continue;
						
						RenderTexture.active = dt.rt_after;
					}else
					{
						RenderTexture.active = dt.rt;
					}
				}
				decal.ForceFixAspect();
				
				// Paint-through decals always use the static paint-through target in place of a
				// depth pass.
				var depth = useOneDepth? (decal.paintThrough ? PaintThroughDB : db): (decal.paintThrough ? PaintThroughDB : decal.db);
				drawDecal(dt, j, decal.GetImage(), decal.color, decal.pv, depth,decal.flipX, decal.flipY,decal.paintThrough,false,decal.colored);
				if(decal.mirror)
				{
					// The mirror copy uses the mirrored projection and inverts the horizontal
					// flip, except for text, which keeps its own flip.
					var flipX = !decal.flipX;
					var flipY = decal.flipY;
					if(decal.isText)
						flipX = decal.flipX;
					drawDecal(dt, j, decal.GetImage(), decal.color, decal.mirror_pv , depth ,flipX,flipY, decal.paintThrough,true , decal.colored);
				}
			}
			
			if (enableCaching)
			{
				
				
				var tw = (int)(dt.old.width*resolutionFactor);
				var th = (int)(dt.old.height * resolutionFactor);
				// A temporary target gets the tinted original followed by rt_before, rt and
				// rt_after in that order, so the layers stack the same way as uncached drawing.
				var rt = RenderTexture.GetTemporary(tw, th, 0, color_format);
				RenderTexture.active = rt;

				GL.Clear(true, true , clearColor);
				
				Graphics.Blit(dt.old, rt,blitMaterial);
				if (Decals.Count-1 > activeRenderer)
				{
					Graphics.Blit(dt.rt_before,rt,blitMaterial2);	
				}
				
				Graphics.Blit(dt.rt,rt,blitMaterial2);
				if (activeRenderer > 0)
				{
					
					Graphics.Blit(dt.rt_after, rt,blitMaterial2);	
				}
				
				Graphics.Blit(rt,dt.final,blitMaterial2);
				
				RenderTexture.ReleaseTemporary(rt);
				
				
				// Records which active index the cached layers belong to.
				dt.lastActiveRenderer = activeRenderer;
			}
		}
		
		RenderTexture.active = old;
	}




	/// <summary>
	/// Marks the decal's depth as done, then, unless it paints through, clears the active target to
	/// red at depth 1 and draws the blockers and all visible textured slots through the decal's
	/// projection.
	/// </summary>
	void drawDepth ( TextureDecal d ) 
	{
		d.isDepthCalculated = true;
		Color col = Color.red;
		float depth = 1;
		if (d.paintThrough)
		{
			col = paintThroughColor;
			depth = 0.99f;
		}

		if (d.paintThrough)
		{
		}else
		{
			GL.Clear (true, true, col, depth);
			if (drawBlockers)
			{
				for (int n = 0; n < blockers.Count; n++)
				{
					DecalBlocker b = blockers[n];
					Material m = null;
					// One blocker material per decal index, shared by all blockers, since each
					// blocker is drawn right after its matrix is set.
					string key = "blocker_" + d.index;
					if (!materialD.TryGetValue(key, out m))
					{
						m = new Material(depthShader);
						materialD[key] = m;
					}
					
					Matrix4x4 local2world = b.renderer.transform.localToWorldMatrix;
					Matrix4x4 localpv = d.pv * local2world;
					
					m.SetMatrix("MVP", localpv);
					m.SetInt("_paintThrought", 0);
					if (m.SetPass(0))
					{
						Graphics.DrawMeshNow(b.mesh, Vector3.zero, Quaternion.identity);
					}
				}
			}
			
			for (int n = 0; n < ProjectableMeshes.Count; n++)
			{
				ProjectableMesh pm = ProjectableMeshes[n];
				if (!pm.enabled)
				{
					continue;
				}
				if (pm.renderer == null)
				{
					continue;
				}

				if (!pm.renderer.gameObject.activeInHierarchy || !pm.renderer.enabled)
					continue;
				
				if (pm.material.mainTexture == null)
					continue;
				
				Matrix4x4 local2world = pm.renderer.transform.localToWorldMatrix;
				
				
				Material m = null;
				var image = d.GetImage();
				if (image == null)
					continue;
				// Key combines image name, mesh index and decal index; a decal without an image
				// draws no depth for any mesh.
				string key = image.name + "_" + n + "_" + d.index;
				if (!materialD.TryGetValue(key, out m))
				{
					m = new Material(depthShader);
					materialD[key] = m;
				}
				
				Matrix4x4 localpv = d.pv * local2world;
				
				m.SetMatrix("MVP", localpv);
				m.SetInt("_paintThrought", pm.paintThrough ? 1 : 0);
				if (m.SetPass(0))
				{
					Graphics.DrawMeshNow(pm.subMesh, Vector3.zero, Quaternion.identity);
				}
			}

		}
	}

	List<Mesh> cachedRendered = new List<Mesh>();

	/// <summary>
	/// Draws one decal onto the active target for every enabled, visible mesh of this texture,
	/// using a cached material per image, texture, mesh and decal, plus a mirror prefix.
	/// </summary>
	void drawDecal(DecalableTexture dt, int index, Texture2D image, Color color , Matrix4x4 pv ,  RenderTexture db, bool flipX, bool flipY , bool paintThrough,bool isMirror,bool colored)
	{
		cachedRendered.Clear();
		for (int i = 0; i < dt.meshes.Count; i++)
		{
			ProjectableMesh pm = dt.meshes[i];
			if (!pm.enabled)
			{
				continue;
			}
			
			if (!pm.renderer.gameObject.activeInHierarchy || !pm.renderer.enabled)
				continue;

			Matrix4x4 local2world = pm.renderer.transform.localToWorldMatrix;
			
			Matrix4x4 localpv = pv * local2world;
			
			Material m = null;
			if (image == null)
				continue;
			var key = image.name + "_" + dt.index +"_" + i  + "_"+ index;

            if(isMirror)
                key = "mirror_" + key;
			
			if (!materials.TryGetValue(key, out m))
			{
				m = new Material(decalShader);				
				materials[key] = m;
			}
			if(m.mainTexture == null)
				m.mainTexture = image;
			m.SetTexture("_OrginalText", dt.old);
			
			m.SetMatrix("MVP", localpv);
			m.SetTexture("_DBTex", db);
			
			m.SetFloat("_Outline", this.outline);
			m.SetVector("_PixelSize", dt.pixelSize);
			
			m.color = color;
			
			float x = flipX ? -1 : 1;
			float y = flipY ? -1 : 1;
			m.SetVector("_UVScale", new Vector4(x, y, 0, 0));
			m.SetInt("_IsMirror",isMirror? 1:0);
			
			
			
			// Pass 1 is used for colored decals and pass 0 for the rest.
			if(colored)
				m.SetPass(1);
			else
				m.SetPass(0);

			if (!cachedRendered.Contains(pm.ownerMesh))
			{
				// Drawing the seam strip lets the decal continue a little past the UV island
				// borders.
				if (drawSeems && pm.seemsMesh!=null)
				{					
					Graphics.DrawMeshNow(pm.seemsMesh, Vector3.zero, Quaternion.identity);
				}
			}
			else
			{
				cachedRendered.Add(pm.ownerMesh);
			}
			if (drawMesh)
			{
				Graphics.DrawMeshNow(pm.subMesh, Vector3.zero, Quaternion.identity);
			}
		}
	}

	/// <summary>
	/// Stores the string under the chosen car model's key plus "_projector"; exceptions are logged
	/// and not rethrown.
	/// </summary>
	public void Save(string data)
	{
		try
		{
			string key = PlayerPrefsWrapper.GetString("car_body_model",CreateCarAction.defaultCar);
			PlayerPrefsWrapper.SetString(key+"_projector", data);
			PlayerPrefsWrapper.Save();	
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}


	/// <summary>
	/// Empty or null input builds a snapshot with the current body color and wheel type and applies
	/// it; any read or apply error is logged, and lastSaved may then remain unchanged.
	/// </summary>
	public void Load(byte[] bytes)
	{
		try
		{
			if(bytes != null && bytes.Length>0)
			{
				MemoryStream memoryStream = new MemoryStream ( bytes);
				BinaryReader reader = new BinaryReader(memoryStream);
				TextureProjectorSnapshot snapShot = new TextureProjectorSnapshot();
				snapShot.Read(reader);
				this.Snapshot = snapShot;
				lastSaved = snapShot;
			}else
			{
				lastSaved = new TextureProjectorSnapshot();
				lastSaved.BodyColor = bodyColor;
				lastSaved.WheelType = wheelType;
				this.Snapshot = lastSaved;

			}
		}catch(Exception e)
		{
			Debug.LogException(e);
		}
	}
	/// <summary>
	/// Same as the byte overload but expects Base64 text; invalid Base64 is logged and leaves the
	/// state unchanged.
	/// </summary>
	public void Load(string data)
	{
		try 
		{
			if(!string.IsNullOrEmpty(data))
			{
				byte [] bytes = Convert.FromBase64String(data);
				MemoryStream memoryStream = new MemoryStream ( bytes);
				BinaryReader reader = new BinaryReader(memoryStream);
				TextureProjectorSnapshot snapShot = new TextureProjectorSnapshot();
				snapShot.Read(reader);
				this.Snapshot = snapShot;
				lastSaved = snapShot;
			}else
			{
				lastSaved = new TextureProjectorSnapshot();
				lastSaved.BodyColor = bodyColor;
				lastSaved.WheelType = wheelType;
				this.Snapshot = lastSaved;
			}
		}catch(Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// Stores the type, then for Metal or Matt sets specular color, shininess and reflection color
	/// on every projectable material.
	/// </summary>
	internal void SetCubeMap(BodyType bt)
	{
		bodyType = bt;

		if(bt == BodyType.None)
			return;

		int index = (int)bt - 1;
		
		var param = BodyTypeParameteres[index];
		
		
		for (int n = 0; n < ProjectableMeshes.Count; n++)
		{
			ProjectableMesh pm = ProjectableMeshes[n];
			if (pm.material == null)
			{
				continue;
			}
			pm.material.SetColor("_SpecColor", param.specularColor);
			pm.material.SetFloat("_Shininess", param.shininess);
			pm.material.SetColor("_ReflectColor", param.reflectionColor);
		}
	}

	/// <summary>
	/// Checks the four wheel anchors, loads the "Alloy_" prefab for the type, with a "_Garage"
	/// suffix in the garage, removes the old wheels and puts one copy under each anchor; with
	/// onlyVisual the stored wheelType is left unchanged.
	/// </summary>
	internal void SetWheel (int wheelType, bool onlyVisual = false, bool inGarage = false )
	{
		if (!onlyVisual)
			this.wheelType = wheelType;

        if (FR_Wheel == null)
        {
            Debug.LogError("Unable to find Front right wheel dummy");
            return;
        }

        if (FL_Wheel == null)
        {
            Debug.LogError("Unable to find Front left wheel dummy");
            return;
        }

        if (BR_Wheel == null)
        {
            Debug.LogError("Unable to find back right wheel dummy");
            return;
        }

        if (BL_Wheel == null)
        {
            Debug.LogError("Unable to find Back left wheel dummy");
            return;
        }

        GameObject wheelModel = null;
        if (inGarage)
        {
            wheelModel = Resources.Load<GameObject>("Alloy_" + wheelType + "_Garage");
        }
        else
        {
            wheelModel = Resources.Load<GameObject>("Alloy_" + wheelType);
        }
		
		if (wheelModel == null)
		{
			if (inGarage)
				Debug.LogError("Unable to load wheel prefab Alloy_" + wheelType+"_Garage");
			else
				Debug.LogError("Unable to load wheel prefab Alloy_" + wheelType);
			return;
		}
		cleanChilds(FR_Wheel);
		cleanChilds(FL_Wheel);
		cleanChilds(BR_Wheel);
		cleanChilds(BL_Wheel);
		
		var fr_child = (GameObject)Instantiate(wheelModel);
		var fl_child = (GameObject)Instantiate(wheelModel);
		var br_child = (GameObject)Instantiate(wheelModel);
		var bl_child = (GameObject)Instantiate(wheelModel);
		
		
		fr_child.transform.parent = FR_Wheel.transform;
		fl_child.transform.parent = FL_Wheel.transform;
		br_child.transform.parent = BR_Wheel.transform;
		bl_child.transform.parent = BL_Wheel.transform;
		
		fr_child.transform.localPosition = Vector3.zero;
		fl_child.transform.localPosition = Vector3.zero;
		br_child.transform.localPosition = Vector3.zero;
		bl_child.transform.localPosition = Vector3.zero;
		
		
		fr_child.transform.localScale = Vector3.one;
		fl_child.transform.localScale = Vector3.one;
		br_child.transform.localScale = Vector3.one;
		bl_child.transform.localScale = Vector3.one;
		
		
		// Right-side wheels are turned 180 degrees around Y and left-side wheels keep the prefab's
		// rotation.
		fr_child.transform.localEulerAngles = new Vector3(0, 180, 0);
		fl_child.transform.localEulerAngles = Vector3.zero;
		br_child.transform.localEulerAngles = new Vector3(0, 180, 0);
		bl_child.transform.localEulerAngles = Vector3.zero;
	}
	
	List<GameObject> tempObjects = new List<GameObject>();
	/// <summary>
	/// Collects the children first and then destroys them, so the loop does not index a list that
	/// changes while it is being read.
	/// </summary>
	void cleanChilds(GameObject obj)
	{
		tempObjects.Clear();
		for (int n = 0; n < obj.transform.childCount; n++)
		{
			tempObjects.Add(obj.transform.GetChild(n).gameObject);
		}
		for (int n = 0; n < tempObjects.Count;n++)
		{
			GameObject.Destroy(tempObjects[n]);
		}
	}
	
	
	/// <summary>
	/// Repainting is a full calculateTextures pass, with caching when in edit mode with an active
	/// decal.
	/// </summary>
	public void Repaint()
	{
		
		calculateTextures();
	}
}
