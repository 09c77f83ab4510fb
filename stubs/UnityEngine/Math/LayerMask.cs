// Stand-in for the engine's LayerMask: a bit mask of layers, with a fixed table of built-in layer names; other names get free slots from 8 on first use.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
			null, null, null, null, null, null, null, null };
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

		public int value;

		public static implicit operator LayerMask(int intVal) { LayerMask m; m.value = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (layers)
			{
				int layer;
				if (layers.TryGetValue(layerName, out layer)) return layer;
				layer = System.Array.IndexOf(names, layerName);
				if (layer < 0)
				{
					layer = System.Array.IndexOf(names, null, 8);
					if (layer < 0) return -1;
					names[layer] = layerName;
				}
				layers[layerName] = layer;
				return layer;
			}
		}

	}
}
