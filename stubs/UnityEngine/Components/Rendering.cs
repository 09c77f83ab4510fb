// Stand-in for the engine's renderers, camera, lights and particle components: they hold their values and draw nothing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Behaviour
	{
		Material[] mats = new Material[0];
		HashSet<Material> own = new HashSet<Material>();

		// Nothing is drawn, so a renderer counts as seen whenever it would be drawn.
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// material and materials hand out this renderer's own copies, made on first access, as the engine does.
		public Material material
		{
			get { return mats.Length > 0 ? Own(0) : null; }
			set { sharedMaterial = value; own.Add(value); }
		}
		public Material[] materials
		{
			get { for (int i = 0; i < mats.Length; i++) Own(i); return sharedMaterials; }
			set { sharedMaterials = value; own.UnionWith(mats); }
		}

		Material Own(int i)
		{
			Material m = mats[i];
			if (m != null && !own.Contains(m))
			{
				mats[i] = new Material(m) { name = m.name + " (Instance)" };
				own.Add(mats[i]);
			}
			return mats[i];
		}

		internal override void ResetClone()
		{
			base.ResetClone();
			mats = (Material[])mats.Clone();
			own = new HashSet<Material>();
		}
	}

	public class MeshRenderer : Renderer { }
	public class TrailRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Projector : Behaviour
	{
		public Material material;
		public float farClipPlane = 100f;
	}

	public class Light : Behaviour
	{
		public float intensity = 1f, range = 10f;
	}

	public class LensFlare : Behaviour { }
	public class FlareLayer : Behaviour { }

	public class LightmapData
	{
		public Texture2D lightmapFar;
	}

	public class LightProbes : Object { }

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Play only sets isPlaying here and emits nothing; Unity's Play starts emission, and
		/// isPlaying turns false again once the system stops.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, orthographicSize = 5f;
		public bool orthographic;
		public RenderTexture targetTexture;

		public static Camera main
		{
			get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.CompareTag("MainCamera")); }
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		// Pixels per world unit at distance 1 (perspective) or at any distance (orthographic).
		float Scale
		{
			get { return pixelHeight * 0.5f / (orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad)); }
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float k = orthographic ? Scale : Scale / l.z;
			return new Vector3(pixelWidth * 0.5f + l.x * k, pixelHeight * 0.5f + l.y * k, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float k = orthographic ? 1f / Scale : position.z / Scale;
			Vector3 l = new Vector3((position.x - pixelWidth * 0.5f) * k, (position.y - pixelHeight * 0.5f) * k, position.z);
			return transform.position + transform.rotation * l;
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
	}
}
