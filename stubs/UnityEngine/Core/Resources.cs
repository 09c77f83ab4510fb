// Stand-in for the engine's Resources: assets the host or a test provides, text and images from a Resources folder on disk,
// else a blank placeholder of the asked type; a game object that is neither provided nor on disk loads as null, as the engine's does.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			foreach (System.Reflection.MethodInfo m in Messages.FindAny(type, "OnEnable")) m.Invoke(so, null);
			return so;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> provided = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		// Folders searched for files, e.g. Resources/Translations.txt for Load<TextAsset>("Translations"); the setting GAME_RESOURCES adds one.
		public static readonly List<string> searchPaths = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };

		static Resources()
		{
			string extra = Environment.GetEnvironmentVariable("GAME_RESOURCES");
			if (!string.IsNullOrEmpty(extra)) searchPaths.Insert(0, extra);
		}

		// The host or a test hands in what a prefab or asset at this path holds; a game object given here leaves the scene.
		public static void Provide(string path, Object asset)
		{
			if (asset is GameObject go) go.MarkAsset();
			provided[path] = asset;
		}
		public static void ClearProvided() { provided.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(GameObject)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			if (provided.TryGetValue(path, out Object asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
			string file = FindFile(path);
			if (systemTypeInstance == typeof(TextAsset))
				return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			Object placeholder;
			if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object))
			{
				if (file == null) return null;
				var go = new GameObject(Path.GetFileName(path));
				go.MarkAsset();
				placeholder = go;
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance)) placeholder = ScriptableObject.CreateInstance(systemTypeInstance);
			else if (typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsAbstract) return null;
			else placeholder = (Object)Activator.CreateInstance(systemTypeInstance, true);
			placeholder.name = Path.GetFileName(path);
			if (placeholder is Texture2D tex && file != null) tex.LoadImage(File.ReadAllBytes(file));
			return placeholder;
		}

		static string FindFile(string path)
		{
			foreach (string dir in searchPaths)
				foreach (string ext in new[] { ".txt", ".json", ".bytes", ".xml", ".csv", ".png", ".jpg", "" })
				{
					string f = Path.Combine(dir, path + ext);
					if (File.Exists(f)) return f;
				}
			return null;
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(GameObject)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var request = new ResourceRequest();
			Host.Post(() => { request.asset = Load(path, type); request.Complete(); });
			return request;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
