// Stand-in for the engine's Material and Shader: a material keeps its shader and property values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, object> props;
		public Shader shader;

		Material() : this((Shader)null) { }
		public Material(Shader shader)
		{
			this.shader = shader;
			props = new Dictionary<string, object> { { "_Color", Color.white }, { "_MainTex", null } };
		}
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			props = new Dictionary<string, object>(source.props);
		}

		internal override void AfterClone() { props = new Dictionary<string, object>(props); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string name) { object v; return props.TryGetValue(name, out v) && v is T ? (T)v : default(T); }
		public bool HasProperty(string name) { return props.ContainsKey(name); }
		public void SetColor(string name, Color value) { props[name] = value; }
		public Color GetColor(string name) { return Get<Color>(name); }
		public void SetFloat(string name, float value) { props[name] = value; }
		public void SetInt(string name, int value) { props[name] = (float)value; }
		public void SetVector(string name, Vector4 value) { props[name] = value; }
		public void SetMatrix(string name, Matrix4x4 value) { props[name] = value; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name); }
		public void SetTextureOffset(string name, Vector2 value) { props[name + "_Offset"] = value; }
		public void SetTextureScale(string name, Vector2 value) { props[name + "_Scale"] = value; }
		public bool SetPass(int pass) { return shader != null && shader.isSupported; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		public bool isSupported { get { return true; } }

		public static Shader Find(string name)
		{
			lock (found)
			{
				Shader s;
				// Any name gives a shader here, made on first request and reused after; Unity's
				// Shader.Find returns null for a name it cannot find.
				if (!found.TryGetValue(name, out s)) found[name] = s = new Shader { name = name };
				return s;
			}
		}
	}
}
