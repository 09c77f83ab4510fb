/*
 * Holds one decal projected by its owner TextureProjector: a pose relative to the owner's
 * transform, plus image and display settings. The position and rotation properties convert between
 * world space and owner space, and scale derives the decal's world-space size on each axis.
 * calculateNormalPV and calculateMirrorPV build orthographic view-projection matrices from the
 * normal pose and from a reflected one. Clone copies the state, and Snapshot converts it to and
 * from TextureDecalSnapshot.
 */
using System;
using UnityEngine;

[Serializable]
public class TextureDecal {

	internal int index;
	public TextureProjector owner;

	public bool 	enabled;
	public Color 	color = Color.white;
	public bool 	mirror;
	public bool 	flipX;
	public bool 	flipY;
	public string 		imageFile;
	public bool 		isText;
	public float 		minScale;
	public float 		maxScale;
	/// <summary>
	/// Cached texture, loaded lazily from Resources at "theme1/HD/" + imageFile.
	/// </summary>
	internal Texture2D 	image;
	bool imageChanged;

	public bool paintThrough;

	public Vector3 localPosition = Vector3.zero;
	public Quaternion localRotation = Quaternion.identity;
	public Vector3 localScale = Vector3.one;
    public bool colored;
    public int	groupId;

	/// <summary>
	/// Clone sets this to null, so a copy never shares it.
	/// </summary>
	public RenderTexture db;
	internal Matrix4x4 pv;
	internal Matrix4x4 mirror_pv;
	internal bool isDepthCalculated = false;

	public Texture2D GetImage()
	{
		if (image == null)
		{
			// If loading fails, an error is logged and null is returned.
			image = Resources.Load<Texture2D>("theme1/HD/" + imageFile);
		}
		if (image == null)
		{
			Debug.LogError("Unable to load " + imageFile);
		}

		return image;
	}

	public bool ImageChanged
	{
		get
		{
			return imageChanged;
		}
	}

	public void SetImageChanged(bool value)
	{
		if (value)
		{
			// The cached texture is always reloaded here, and the aspect refitted, so a changed
			// imageFile takes effect.
			image = Resources.Load<Texture2D>("theme1/HD/" + imageFile);
			ForceFixAspect();
		}
		imageChanged = value;
		// owner.materials is cleared on every call, whether value is true or false.
		owner.materials.Clear();
	}	

	public Vector3 position
	{
		get
		{
			return owner.transform.TransformPoint(localPosition);
		}
		set
		{
			localPosition = owner.transform.InverseTransformPoint(value);
		}
	}
	
	public Quaternion rotation
	{
		get
		{
			return owner.transform.rotation * localRotation;
		}
		set
		{
			// Storing the rotation relative to the owner makes the decal follow the owner's
			// movement.
			localRotation = Quaternion.Inverse(owner.transform.rotation) * value;
		}
		
	}
	
	public Vector3 right 
	{
		get
		{
			return rotation * Vector3.right;
		}
	}
	
	public Vector3 up 
	{
		get
		{
			return rotation * Vector3.up;
		}
	}
	
	public Vector3 forward 
	{
		get
		{
			return rotation * Vector3.forward;
		}
	}
	

	public Vector3 scale
	{
		get
		{
			Vector3 world_scale = Vector3.one;
			// Combines the decal's own TRS with the owner's local-to-world matrix, then takes the
			// length of each column. For example, localScale (2,1,17) under an owner scaled 0.5
			// uniformly gives (1,0.5,8.5).
			Matrix4x4 world_matrix = Matrix4x4.TRS(localPosition, localRotation, localScale);
			
			Transform t = owner.transform;
			if (t != null)
			{
				world_matrix = t.localToWorldMatrix * world_matrix;
			}
			world_scale.x = new Vector3(world_matrix.m00, world_matrix.m10, world_matrix.m20).magnitude;
			world_scale.y = new Vector3(world_matrix.m01, world_matrix.m11, world_matrix.m21).magnitude;
			world_scale.z = new Vector3(world_matrix.m02, world_matrix.m12, world_matrix.m22).magnitude;
			
			return world_scale;
		}
		// Assignments to scale have no effect.
		set
		{
			
		}
	}

	public void ForceFixAspect()
	{
		if (image == null)
		{
            image = Resources.Load<Texture2D>("theme1/HD/" + imageFile);
            if (image == null)
            {
                Debug.LogError("Unable to load : theme1/HD/" + imageFile);
                return;
            }
		}

        // y = x * height / width. For a 512x256 image with x = 2, y becomes 1.
        localScale.y = (image.height * localScale.x) / image.width;
	}

	public void calculateNormalPV()
	{
		pv = calculatePV(localPosition, localRotation, localScale);
	}

	private Matrix4x4 calculatePV(Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
	{
		Vector3 position = owner.transform.TransformPoint(localPosition);
		Quaternion rotation = owner.transform.rotation * localRotation;
		
		Vector3 worldScale = Vector3.one;
		Matrix4x4 worldMatrix = Matrix4x4.TRS(localPosition, localRotation, localScale);
		Transform t = owner.transform;
		if (t != null)
		{
			worldMatrix = t.localToWorldMatrix * worldMatrix;
		}
		worldScale.x = new Vector3(worldMatrix.m00, worldMatrix.m10, worldMatrix.m20).magnitude;
		worldScale.y = new Vector3(worldMatrix.m01, worldMatrix.m11, worldMatrix.m21).magnitude;
		worldScale.z = new Vector3(worldMatrix.m02, worldMatrix.m12, worldMatrix.m22).magnitude;
		
		Vector3 scale = worldScale;
		
		rotation = owner.Normalize(rotation);
		
		Matrix4x4 view = Matrix4x4.TRS(position, rotation, Vector3.one);
		// The view matrix is the inverse of the decal's world pose.
		view = view.inverse;
        // Reverse Forward
		view.m20 *= -1; view.m21 *= -1; view.m22 *= -1; view.m23 *= -1;
		
		// An orthographic box centred on the decal, scale.x wide and scale.y high, reaching from 0
		// to scale.z along forward. Passing true adapts it for rendering into a render texture on
		// the current graphics API.
		Matrix4x4 projection = GL.GetGPUProjectionMatrix(
			Matrix4x4.Ortho(	-scale.x * 0.5f, scale.x * 0.5f, 
			                -scale.y * 0.5f, scale.y * 0.5f, 
			                0, scale.z), true);
		
		Matrix4x4 viewProjection = projection * view;
		return viewProjection;
	}

	public void calculateMirrorPV()
	{
		Vector3 reflectedPos  = localPosition;
		reflectedPos = mathUtiles.MirrorPos(reflectedPos, Vector3.right);
		Vector3 reflectedForward = localRotation * Vector3.forward;
		// Forward and up are mirrored separately and rebuilt with LookRotation, because a rotation
		// alone cannot represent a reflection.
		reflectedForward = mathUtiles.MirrorVector(reflectedForward, Vector3.right);
		Vector3 reflectedUp = localRotation * Vector3.up;
		reflectedUp = mathUtiles.MirrorVector(reflectedUp, Vector3.right);
		Quaternion reflectedRot = Quaternion.LookRotation(reflectedForward, reflectedUp);
		Vector3 reflectedScale = localScale ;
		
		mirror_pv = calculatePV(reflectedPos, reflectedRot, reflectedScale);
		
	}

	public TextureDecal Clone()
	{
		TextureDecal newd = new TextureDecal();
		newd.index = index;
		newd.owner = owner;
		newd.enabled = enabled;
		newd.mirror = mirror;
		newd.flipX = flipX;
		newd.flipY = flipY;
		newd.imageFile = imageFile;
		newd.color = color;
		newd.isText = isText;
		newd.minScale = minScale;
		newd.maxScale = maxScale;
		newd.image = image;
		newd.imageChanged = imageChanged;
		
		newd.localPosition = localPosition;
		newd.localRotation = localRotation;
		newd.localScale = localScale;
		newd.paintThrough = paintThrough;
		newd.colored = colored;
		newd.groupId = groupId;

		newd.db = null;
		newd.pv = pv;
		newd.mirror_pv = mirror_pv;

		return newd;
	}

	/// <summary>
	/// The snapshot leaves out index, owner, the cached image, the change flag, db and the
	/// matrices.
	/// </summary>
	internal TextureDecalSnapshot Snapshot
	{
		get
		{
			return new TextureDecalSnapshot()
			{
				Enabled = enabled,
				Image = imageFile,
				Color = color,
				IsText = isText,
				PaintThrough = paintThrough,
				Mirror = mirror,
				FlipX = flipX,
                FlipY = flipY,
				Position = localPosition,
				Rotation = localRotation,
				Scale = localScale,
				MinScale = minScale,
                MaxScale = maxScale,
                Colored = colored,
                groupId = groupId
			};
		}
		set
		{
			TextureDecalSnapshot snap = value;
			enabled = snap.Enabled;
			imageFile = snap.Image;
			color = snap.Color;
			isText = snap.IsText;
			paintThrough = snap.PaintThrough;
			mirror = snap.Mirror;
			flipX = snap.FlipX;
			flipY = snap.FlipY;
			localPosition = snap.Position;
			localRotation = snap.Rotation;
			localScale = snap.Scale;
			minScale = snap.MinScale;
			maxScale = snap.MaxScale;
			colored = snap.Colored;
			groupId = snap.groupId;
		}
	}
}
