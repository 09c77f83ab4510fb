/*
 * Reuses render textures. Get returns a released texture with matching width, height and depth, or
 * else takes a new temporary one from Unity. Release puts a texture back on the free list, and
 * Destroy drops it from the list and hands it to ReleaseTemporary.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenderTexturePool {

	List<RenderTexture> free = new List<RenderTexture>();
	public RenderTexturePool()
	{
	}

	public RenderTexture Get(int width, int height, int depth, RenderTextureFormat format)
	{
		for (int i = 0; i < free.Count; i++)
		{
			RenderTexture rt = free[i];
			// Format is not part of the match.
			if (rt.width == width && rt.height == height && rt.depth == depth) {
				// Removing while looping is harmless here because the method returns straight
				// afterwards.
				free.Remove(rt);
				Debug.Log("<color=green>RenderTexturePool : reassign " + rt.name + "</color>");
				return rt;
			}
		}
		RenderTexture t = RenderTexture.GetTemporary(width, height, depth, format);
		Debug.Log("<color=green>RenderTexturePool : Create New Texture " + t.name + "</color>");
		return t;
	}

	public void Release(RenderTexture rt)
	{
		if (rt == null)
			return;
		
		// A second release of the same texture is logged and ignored, so the free list holds each
		// texture at most once.
		for (int i = 0; i < free.Count; i++)
		{
			if (free[i] == rt)
			{
				Debug.LogError("<color=blue>================= RenderTexture " + rt.name + " Already released</color>");
				return;
			}
		}
		
		Debug.Log("<color=green>RenderTexturePool : Release " + rt.name + "</color>");
		free.Add(rt);
	}

	public void Destroy(RenderTexture rt)
	{
		if (rt == null)
			return;

		for (int i = 0; i < free.Count; i++)
		{
			if (free[i] == rt)
			{
				free.RemoveAt(i);
				break;
			}
		}
		
		RenderTexture.ReleaseTemporary(rt);
	}
}
