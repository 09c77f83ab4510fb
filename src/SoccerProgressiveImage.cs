/*
 * Feeds PixelIndex to the _PixelIndex float of this object's material every frame, in the editor
 * as well as in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SoccerProgressiveImage : MonoBehaviour {
	
	private Material _material = null;
	public float PixelIndex = 0;

	/// <summary>
	/// During play, the Renderer path uses renderer.material and the UITexture path instantiates
	/// and assigns a copy, so that UITexture's shared material is left unchanged. In the editor the
	/// shared material is edited directly.
	/// </summary>
	Material material
	{
		get
		{
			if(_material == null)
			{
				if(renderer)
				{	
					if(Application.isPlaying)
					{
						_material = renderer.material;
					}
					else
					{
						_material = renderer.sharedMaterial;
					}
				}
				else
				{
					UITexture texture = GetComponent<UITexture>();
					if(texture)
					{
						if(Application.isPlaying)
						{
							_material = Instantiate(texture.material) as Material;
							texture.material = _material;
						}
						else
						{
							_material = texture.material;
						}
					}
				}
			}
			
			return _material;
		}
	}
	
	void Reset()
	{
		_material = null;
	}
	
	void Update () {
		material.SetFloat("_PixelIndex", PixelIndex);
	}
}
