/*
 * Holds a car customization (body colour, body type, wheel type and a list of decals) as plain
 * data that can be copied, compared and saved. Write produces a binary layout that Read parses
 * field by field. Read uses the leading version float to skip fields that older saves lack, and
 * GetString wraps the binary form in Base64. LoadRandom picks one of the stored AI presets for a
 * named car from Resources.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
/// <summary>
/// this class is used for copying and saving customizations.
/// </summary>

public class TextureDecalSnapshot 
{
	internal bool Enabled;
	internal string Image;
	internal Color Color;
	internal bool IsText;
	internal bool PaintThrough;
	internal bool Mirror;
	internal bool FlipX;
	internal bool FlipY;
	internal Vector3 Position;
	internal Quaternion Rotation;
	internal Vector3 Scale;
	internal float MinScale;
	internal float MaxScale;
	internal bool Colored;
	internal int groupId = 0;

    
	/// <summary>
	/// The field order here must match Read exactly. Colored and groupId are always written, so
	/// every new save carries them.
	/// </summary>
	public void Write(BinaryWriter w)
	{
		w.Write (Image);
		w.Write (Color.r);
		w.Write (Color.g);
		w.Write (Color.b);
		w.Write (Color.a);
			
		w.Write (Enabled);

		w.Write (IsText);
		w.Write (PaintThrough);
		w.Write (Mirror);
		w.Write (FlipX);
		w.Write (FlipY);

		w.Write (Position.x);
		w.Write (Position.y);
		w.Write (Position.z);

		w.Write (Rotation.x);
		w.Write (Rotation.y);
		w.Write (Rotation.z);
		w.Write (Rotation.w);

		w.Write (Scale.x);
		w.Write (Scale.y);
		w.Write (Scale.z);

		w.Write (MinScale);
		w.Write (MaxScale);

		w.Write (Colored);

		w.Write (groupId);

	}

	public void Read(BinaryReader r, float version)
	{
		Image = r.ReadString ();
		Color.r = r.ReadSingle ();
		Color.g = r.ReadSingle ();
		Color.b = r.ReadSingle ();
		Color.a = r.ReadSingle ();

		Enabled = r.ReadBoolean ();
		
		IsText = r.ReadBoolean ();
		
		PaintThrough = r.ReadBoolean ();
		Mirror = r.ReadBoolean ();
		FlipX = r.ReadBoolean ();
		FlipY = r.ReadBoolean ();
		
		Position.x = r.ReadSingle ();
		Position.y = r.ReadSingle ();
		Position.z = r.ReadSingle ();
		
		Rotation.x = r.ReadSingle ();
		Rotation.y = r.ReadSingle ();
		Rotation.z = r.ReadSingle ();
		Rotation.w = r.ReadSingle ();
		
		Scale.x = r.ReadSingle ();
		Scale.y = r.ReadSingle ();
		Scale.z = r.ReadSingle ();
		
		MinScale = r.ReadSingle ();
		MaxScale = r.ReadSingle ();

		// Version 0.1 saves store scale limits that are not used, so they are replaced with the
		// fixed 0.1–20 range after being read.
		if (version == 0.1f) {
			MinScale = 0.1f;
			MaxScale = 20.0f;
		}

		// Colored exists only from versions above 0.1 and groupId only above 0.2. For a 0.2 save,
		// Colored is read and groupId keeps its default of 0.
		if (version > 0.1f) {
			Colored = r.ReadBoolean ();
		}

		if(version > 0.2f)
		{
			groupId = r.ReadInt32 ();
		}
		
	}


	/// <summary>
	/// Two nulls are equal, and a null never equals a non-null. Otherwise the decals are compared
	/// on enabled state, image, colour, flags, position, rotation and scale. MinScale, MaxScale,
	/// Colored and groupId are not compared.
	/// </summary>
	public static bool operator ==(TextureDecalSnapshot l, TextureDecalSnapshot r)
	{
		if (object.ReferenceEquals(l, null) && object.ReferenceEquals(r, null))
		{
			return true;
		}
		if (object.ReferenceEquals(l, null) && !object.ReferenceEquals(r, null))
		{
			return false;
		}
		if (!object.ReferenceEquals(l, null) && object.ReferenceEquals(r, null))
		{
			return false;
		}
		//next we do the futher comparison
		if (l.Enabled != r.Enabled)
			return false;
		if (!string.Equals (l.Image, r.Image))
			return false;
		if (l.Color != r.Color)
			return false;
		
		if (l.IsText != r.IsText)
			return false;
		
		if (l.PaintThrough != r.PaintThrough)
			return false;
		
		if (l.Mirror != r.Mirror)
			return false;
		if(l.FlipX != r.FlipX)
			return false;
		if(l.FlipY != r.FlipY)
			return false;
		if(l.Position != r.Position)
			return false;
		if(l.Rotation != r.Rotation)
			return false;
		if(l.Scale != r.Scale)
			return false;


		return true;
	} 
	
	public static bool operator !=(TextureDecalSnapshot l, TextureDecalSnapshot r)
	{
		return !(l == r);
	} 
	
	
} 


public class TextureProjectorSnapshot
{
	/// <summary>
	/// Decal order matters: the == operator compares decals index by index.
	/// </summary>
	internal List<TextureDecalSnapshot> Decals = new List<TextureDecalSnapshot>();
	internal Color BodyColor;
	internal int BodyType = 1;
	internal int WheelType;
	
	public void Write(BinaryWriter w)
	{
		// The version is written first because Read needs it before parsing any decal.
		w.Write (TextureProjector.Version);

		w.Write (BodyColor.r);
		w.Write (BodyColor.g);
		w.Write (BodyColor.b);
		w.Write (BodyColor.a);
		
		w.Write (Decals.Count);
		for (int i = 0; i < Decals.Count; i++) {
			Decals[i].Write (w);	
		}

		w.Write (BodyType);
		w.Write (WheelType);
	}

	public void Read(BinaryReader r)
	{
		// Any exception while reading is logged and swallowed. The snapshot keeps whatever was
		// parsed up to that point, including a partly filled decal list.
		Decals = new List<TextureDecalSnapshot> ();

		try {
			float version = r.ReadSingle ();

			BodyColor.r = r.ReadSingle ();
			BodyColor.g = r.ReadSingle ();
			BodyColor.b = r.ReadSingle ();
			BodyColor.a = r.ReadSingle ();
		
			int count = r.ReadInt32 ();
			
			for (int i = 0; i < count; i++) {
				TextureDecalSnapshot decal = new TextureDecalSnapshot ();
				decal.Read (r, version);
				Decals.Add (decal);
			}
			BodyType = r.ReadInt32 ();
			WheelType = r.ReadInt32 ();
		} catch (Exception e) {
			Debug.LogException(e);
		}

	}

	public string GetString()
	{
		MemoryStream mem = new MemoryStream ();
		BinaryWriter w = new BinaryWriter (mem);
		Write (w);
		byte[] mss = mem.ToArray ();
		// The Base64 string is the Write output as it stands, version first.
		string s = Convert.ToBase64String (mss);
		return s;
	}


	Color getRandomColor()
	{
		Color c = Color.white;
		c.r = UnityEngine.Random.Range (0.0f, 1.0f);
		c.g = UnityEngine.Random.Range (0.0f, 1.0f);
		c.b = UnityEngine.Random.Range (0.0f, 1.0f);
		
		return c;
	}
	
	public void CreateRandom()
	{
		BodyColor = getRandomColor ();
		// Integer Random.Range excludes its upper bound, so WheelType falls in 1..13 and BodyType
		// comes out as 0.
		WheelType = UnityEngine.Random.Range(1, 14);
		
		BodyType = UnityEngine.Random.Range(0, 1);
	}

	public static string LoadRandom(string car)
	{
		try {
			   string save;
			   int aiIndex = 0;

			if(car == "Jetfire")
			{
				// With the exclusive upper bound, Jetfire picks preset 1 or 2, and Lunchbox and
				// SpeedBack always pick preset 1. For example, "Jetfire" with index 2 loads
				// SavedDecals/Jetfire_AI2.
				aiIndex = UnityEngine.Random.Range (1, 3);
				
			}else if(car == "Lunchbox")
			{
				aiIndex = UnityEngine.Random.Range (1, 2);
				
			}else if(car == "SpeedBack")
			{
				aiIndex = UnityEngine.Random.Range (1, 2);
			}else 
			{
				Debug.LogError("Unable to find car "+car);
				return null;
			}
			
			string name = car+"_AI"+aiIndex;
			
			TextAsset text = (TextAsset)Resources.Load ("SavedDecals/"+name);
			
			if (text == null) {
				Debug.LogError("Unable to load customization " + name);
				return null;
			}
			save = text.text;

			//cut first symbol
			save = save.Remove(0,1);
			return save;
		} 
		catch (Exception e) {
			Debug.LogException(e);
			return null;
		}
		
		
	}

	public static bool operator ==(TextureProjectorSnapshot l, TextureProjectorSnapshot r)
	{
		if (object.ReferenceEquals(l, null) && object.ReferenceEquals(r, null))
		{
			return true;
		}
		if (object.ReferenceEquals(l, null) && !object.ReferenceEquals(r, null))
		{
			return false;
		}
		if (!object.ReferenceEquals(l, null) && object.ReferenceEquals(r, null))
		{
			return false;
		}
		//next we do the futher comparison
		if (l.BodyColor != r.BodyColor)
			return false;
		if (l.BodyType != r.BodyType)
			return false;
		if (l.WheelType != r.WheelType)
			return false;
		// Body fields are checked first, then the decal count, and then each decal pair through
		// the decal == operator.
		if (l.Decals.Count != r.Decals.Count)
			return false;
		
		for (int i = 0; i < l.Decals.Count; i++) {
			if(l.Decals[i] != r.Decals[i])
				return false;
		}
		
		return true;
	} 
	
	public static bool operator !=(TextureProjectorSnapshot l, TextureProjectorSnapshot r)
	{
		return !(l == r);
	} 

} 
