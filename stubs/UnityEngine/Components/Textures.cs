// Stand-in for the engine's textures: sizes, formats and CPU-side pixels; images are read and written as real PNG/JPEG bytes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum RenderTextureFormat { Depth = 1, Default = 7, R8 = 16 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public int mipmapCount { get; protected set; } = 1;
	}

	public class Cubemap : Texture { }

	public class Texture2D : Texture
	{
		Color[] pixels;
		byte[] loaded;
		bool loadedPng;

		public TextureFormat format { get; private set; }

		Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Init(width, height, mipmap);
		}

		void Init(int w, int h, bool mipmap)
		{
			width = w;
			height = h;
			pixels = new Color[w * h];
			mipmapCount = mipmap ? 1 + (int)Math.Log2(Math.Max(1, Math.Max(w, h))) : 1;
			loaded = null;
		}

		public void SetPixel(int x, int y, Color color)
		{
			// Coordinates outside the texture are dropped here; Unity's SetPixel clamps or repeats
			// them according to the texture's wrap mode.
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			pixels[y * width + x] = color;
			loaded = null;
		}
		/// <summary>
		/// Does nothing here, as pixels stay on the CPU; Unity's Apply uploads the changed pixels
		/// to the GPU.
		/// </summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

		// Nothing is ever drawn, so the screen or render target being read is black.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}

		// Takes the size from the PNG or JPEG header and keeps the bytes; the pixels are not decoded.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			bool png;
			if (!ImageCodec.ReadSize(data, out w, out h, out png)) return false;
			format = png ? TextureFormat.ARGB32 : TextureFormat.RGB24;
			Init(w, h, mipmapCount > 1);
			loaded = data;
			loadedPng = png;
			return true;
		}

		public byte[] EncodeToPNG()
		{
			return loaded != null && loadedPng ? (byte[])loaded.Clone() : ImageCodec.Png(width, height, pixels);
		}
		public byte[] EncodeToJPG(int quality = 75)
		{
			return loaded != null && !loadedPng ? (byte[])loaded.Clone() : ImageCodec.Jpeg(width, height, pixels, quality);
		}
	}

	public class RenderTexture : Texture
	{
		static readonly List<RenderTexture> free = new List<RenderTexture>();
		static int made;
		public static RenderTexture active;

		public int depth;
		public RenderTextureFormat format;
		bool created;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public bool Create() { return created = true; }
		public void Release() { created = false; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			RenderTexture rt = free.Find(t => t.width == width && t.height == height && t.depth == depthBuffer && t.format == format);
			if (rt != null) free.Remove(rt);
			else rt = new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer " + ++made + " " + width + "x" + height };
			rt.Create();
			return rt;
		}
		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null && !free.Contains(temp)) free.Add(temp);
		}
	}

	public class Sprite : Object
	{
		public Sprite() { }
	}
}
