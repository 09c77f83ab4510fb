/*
 * Applies a look to one material slot of this object's renderer, using a string stored under a
 * PlayerPrefsWrapper key, while PhotonNetwork reports no connection. A value beginning with color_
 * is read as six hex digits and set as the slot colour. Any other non-empty value is mapped
 * through TexturesReplacerListData.GetAlternativeTextureName and loaded from Resources as the main
 * texture. After either change, an OnBodyTextureChanged found in the parents is told the new name.
 * SetPrimaryColor and SetSecondaryColor instead write palette colours to the _Color or
 * _SecondaryColor shader properties.
 */
using System;
using UnityEngine;
using PlayerPrefs = PlayerPrefsWrapper;


public class SetTextureFromPlayerPref : MonoBehaviour
{

    public string key;
    public string tex;
    /// <summary>
    /// Index into renderer.materials that every setter writes; when it is not below the array
    /// length, the material is left alone.
    /// </summary>
    public int materialIndex = 0;
    
    void Start()
    {
		// Start and OnEnable both apply the stored value when offline, so the first activation
		// applies it twice.
		if (!PhotonNetwork.connected)
		{
			LoadLocal();			
		}
    }

	void OnEnable()
	{
		if ( !PhotonNetwork.connected )
		{
			 doSet( PlayerPrefs.GetString( key , string.Empty ) );
		}
	}

	public void LoadLocal()
	{
		tex = PlayerPrefs.GetString( key , string.Empty );
		doSet( tex );
	}

	public void doSet(string texName)
	{

		// When utiles.GetComponetInParent<AI4EdyVehiclePhysics> returns a truthy result for this
		// transform, nothing is changed, not even tex.
		if ( utiles.GetComponetInParent <AI4EdyVehiclePhysics>(transform) )
		{
			return;
		}

		tex = texName;

		if ( renderer.material == null )
		{
			renderer.material = new Material( Shader.Find( "Diffuse" ) );
		}
		
		
		// Colour strings use the text after the six-character prefix, so color_F0A000 gives
		// F0A000; only the slot colour changes and the texture stays as it was.
		if ( texName.StartsWith( "color_" ) )
		{
			Color c = GetColorFromString( texName.Substring(6) );

			if ( tex != string.Empty && renderer && renderer.materials != null && renderer.materials.Length > materialIndex )
			{
				renderer.materials[materialIndex].color = c;

				// Body Texture Changed Callback
				OnBodyTextureChanged onBodyTextureChanged = GetComponentInParent <OnBodyTextureChanged>();
				if ( onBodyTextureChanged != null )
				{
					onBodyTextureChanged.ChangeBodyTo( texName );
				}
			}
			
			return;
			
		}

	    // An empty value skips this block, so the material keeps whatever it had.
	    if (tex != string.Empty && renderer && renderer.materials != null && renderer.materials.Length > materialIndex)
	    {

		    // The stored name goes through GetAlternativeTextureName first, so the Resources path
		    // can differ from tex.
		    Texture2D t = (Texture2D)Resources.Load( TexturesReplacerListData.GetAlternativeTextureName( tex ) , typeof ( Texture2D ) );

		    // A missing texture clears the slot's main texture instead of keeping the previous
		    // one, and the parent callback is skipped.
		    if ( t == null )
		    {
			    Debug.LogError( "Can not find texture " + tex );
			    renderer.materials[materialIndex].mainTexture = null;
			    return;
		    }

		    renderer.materials[materialIndex].mainTexture = t;

		    // Body Texture Changed Callback
		    OnBodyTextureChanged onBodyTextureChanged = GetComponentInParent <OnBodyTextureChanged>();
		    if ( onBodyTextureChanged != null )
		    {
			    onBodyTextureChanged.ChangeBodyTo( texName );
		    }
	    }
    }

	public void SetPrimaryColor(string c)
	{
		Debug.Log("SetPrimaryColor -> " + c);
		Color actualc = PaintPalette.instance.GetColor(c);
		// Only writes when the shader has _Color; otherwise the palette lookup still runs and the
		// call only logs.
		if (renderer && renderer.materials != null && renderer.materials.Length > materialIndex&&renderer.materials[materialIndex].HasProperty("_Color"))
			renderer.materials[materialIndex].SetColor("_Color", actualc);
	}
	public void SetSecondaryColor(string c)
	{
		Debug.Log("SetSecondaryColor -> " + c);
		Color actualc = PaintPalette.instance.GetColor(c);
			if (renderer && renderer.materials != null && renderer.materials.Length > materialIndex && renderer.materials[materialIndex].HasProperty("_SecondaryColor"))
			renderer.materials[materialIndex].SetColor("_SecondaryColor", actualc);
	}

	/// <summary>
	/// Reads two hex digits per channel at positions 0, 2 and 4 and divides by 255, so "F0A000"
	/// gives r 240/255, g 160/255, b 0. FF reaches a full 1.0.
	/// </summary>
	Color GetColorFromString(string input)
	{
		// Returned as transparent black when parsing fails, for example on input shorter than six
		// characters.
		Color c = new Color( 0f , 0f , 0f , 0f );
		try
		{
			float r = (float)Convert.ToInt32(input.Substring(0,2),16) / 255;
			float g = (float)Convert.ToInt32(input.Substring(2, 2), 16) / 255;
			float b = (float)Convert.ToInt32(input.Substring(4, 2), 16) / 255;

			c = new Color(r , g , b );
		}
		catch
		{
			Debug.LogError("Invalid Color value provided");
		}

		return c;
	}
}
