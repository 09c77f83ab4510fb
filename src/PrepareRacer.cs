/*
 * Dresses a racer model for its car. Init is exposed as a Photon RPC: it finds the CarControl two
 * levels up, locates the flag objects when they are unassigned, and replaces the helmet with a
 * fresh prefab instance. It then assigns new Mobile/Diffuse materials whose textures are loaded
 * through TexturesReplacerListData. SetTeamFlag textures the flag pole once per racer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrepareRacer : MonoBehaviour
{
	
	public List<SkinnedMeshRenderer> bodies;
	public Transform face;
	public Transform helmet;
	public Transform flag;
    public Transform[] flag2;
	
	private CarControl carControl;
	
	private NetworkLobby netLobby;
	
	private string current_body_texture; 
	private string current_face_texture;
	private string current_helmet_texture;
	private string current_flag_texture;
	
	private  AnimationState idle;
	private  AnimationState left;
	private  AnimationState right;
	
	private  AnimationState idleFlag;
	private  AnimationState leftFlag;
	private  AnimationState rightFlag;

	private AnimationState gearShift;
	private AnimationState cheeringUp;
	
	private bool isAnimationSetupDone;
	
	private bool teamWasSet = false;


	public string Current_body_texture {
		get {
			return this.current_body_texture;
		}
	}
	
	public string Current_face_texture {
		get {
			return this.current_face_texture;
		}
	}
	
	public string Current_helmet_texture {
		get {
			return this.current_helmet_texture;
		}
	}
	
	public string Current_flag_texture {
		get {
			return this.current_flag_texture;
		}
	}
	
	void Awake()
	{
		SetupAnimations();
	}
	
	void Start ()
	{
	}

	public void SetTeamFlag(string team)
	{
		// teamWasSet limits this to one run, but it is set only when a flag exists, so a call made
		// before the flag is found can run again later.
		if (teamWasSet)
		{
			return;
		}

		if (this.flag  != null)
		{
			var material = new Material(Shader.Find("Mobile/Diffuse"));
			// For team red the resource name is theme1/HD/flags/flag_red, which then passes
			// through the alternative-name lookup before loading.
			string flagRes = "theme1/HD/flags/flag_" +team;
			material.mainTexture = (Texture2D) Resources.Load(TexturesReplacerListData.GetAlternativeTextureName(flagRes), typeof(Texture2D));
			var mesh = utiles.findChildByName<SkinnedMeshRenderer>(flag,"pole", true);	
			if (material != null && mesh != null)
			{
				mesh.renderer.material = material;
			}

			teamWasSet = true;
		}
	}

	
	[PunRPC]
	public void Init(string c_body_t, string c_face_t, string c_helmet_t, string c_flag_t)
	{
		// The racer must sit two levels below the car object; without a CarControl there, Init
		// logs and stops before changing anything.
		carControl = transform.parent.parent.gameObject.GetComponent<CarControl> ();
		
		if ( carControl == null )
		{
			Debug.Log ("CarControl script not found on car.");
			return;
		}

		// With no flag assigned, the first child of a CreateOnAwake component below this object
		// becomes the flag, and the speed of its default clip is tripled.
		if (flag ==null)
		{
			CreateOnAwake createComp = this.gameObject.GetComponentInChildren<CreateOnAwake>();
			if (createComp != null)
			{
				flag = createComp.transform.GetChild(0);
				flag.animation[flag.animation.clip.name].speed *=3;
			}
		}

        // A missing or empty flag2 array is filled from every FlagAnimation under the car, in the
        // order GetComponentsInChildren returns them.
        if (flag2 == null || flag2.Length==0)
        {
            var flag2Animations = carControl.gameObject.GetComponentsInChildren<FlagAnimation>();
            if (flag2Animations != null && flag2Animations.Length > 0)
            {
                flag2 = new Transform[flag2Animations.Length];

                for (int i = 0; i < flag2.Length; ++i)
                {
                    flag2[i] = flag2Animations[i].transform;
                }
            }
        }
		
		var bodyMaterial = new Material(Shader.Find("Mobile/Diffuse"));	
		bodyMaterial.mainTexture = (Texture2D) Resources.Load(TexturesReplacerListData.GetAlternativeTextureName(c_body_t), typeof(Texture2D));
		
		GameObject helmetPrefab = null;

		// A load exception is logged, and the null result then ends Init below, before any
		// material is applied.
		try
		{
		   helmetPrefab = Resources.Load<GameObject>(c_helmet_t);
		}
		catch(System.Exception e)
		{
			Debug.LogError("helmet "+c_helmet_t+ " not found");
			Debug.LogException(e);
		}
	
		if (helmetPrefab == null)
		{
			Debug.LogError("Can not find prefab "+c_helmet_t);
			return;
		}

		// Old helmet children are removed before the new instance is parented, so only one helmet
		// remains; the instance sits at the holder's origin but keeps the prefab's local scale and
		// rotation.
		utiles.ClearChildren(helmet);
		
		var newHelmet = (GameObject) Instantiate(helmetPrefab);
		newHelmet.name = c_helmet_t;
		newHelmet.transform.parent = helmet;
		newHelmet.transform.localPosition =  Vector3.zero;
		newHelmet.transform.localScale = helmetPrefab.transform.localScale;
		newHelmet.transform.localRotation = helmetPrefab.transform.localRotation;

		var helmetMaterial = new Material(Shader.Find ("Mobile/Diffuse"));
		// This material takes its texture from the flag texture name and is applied to the flag
		// meshes below.
		helmetMaterial.mainTexture = (Texture2D) Resources.Load(TexturesReplacerListData.GetAlternativeTextureName(c_flag_t), typeof(Texture2D));
		// By this point flag must have been assigned or found above, because it is used here
		// without a null check.
		SkinnedMeshRenderer flagMesh = flag.GetComponentInChildren<SkinnedMeshRenderer>();
		
		if (bodyMaterial != null && bodies != null)
		{
			for(int i=0; i < bodies.Count; i++)
			{
				bodies[i].renderer.material = bodyMaterial;
			}
		}
		
		if ( helmetMaterial != null && flagMesh != null)
		{
			flagMesh.renderer.material = helmetMaterial;
		}

        // The main flag and every flag2 mesh share the same material instance.
        if (flag2 != null && flag2.Length > 0)
        {
            for (int i = 0; i < flag2.Length; ++i)
            {
                var f2Mesh = flag2[i].GetComponentInChildren<SkinnedMeshRenderer>();
                if (helmetMaterial != null && f2Mesh != null)
                {
                    f2Mesh.renderer.material = helmetMaterial;
                }
            }
        }
	}
	
	void Update ()
	{
		DoRacerAnimation ();
	}
	
	void SetupAnimations()
	{
	}

	AnimationState SetAnimation ( string animValue , bool flagValue )
	{
		return null;
	}
	void DoRacerAnimation ()
	{
	}
	
	public void showTheFlag()
	{
	}
	
	public void showTheFlag (Camera cam)
	{
	}
	
	/// <summary>
	/// Waits until the end of the current frame, then sets the given local position and rotation.
	/// </summary>
	IEnumerator hideTheFlag (Vector3 pos , Quaternion forward )
	{
		yield return new WaitForEndOfFrame();
		
		transform.localPosition = pos;
		transform.localRotation = forward;

	}
}
