using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// The paint shop's colours. A car's colour is saved as the colour's text ("RGBA(1.000, 0.000, 0.000, 1.000)"), so
// GetColor turns saved text back into a colour; an index into the palette ("3") is read as that palette colour.
public class PaintPalette : MonoBehaviour
{
	static PaintPalette current;
	public static PaintPalette instance
	{
		get
		{
			if (current == null)
			{
				current = FindObjectOfType<PaintPalette>();
				if (current == null) current = new GameObject("PaintPalette").AddComponent<PaintPalette>();
			}
			return current;
		}
	}

	public List<Color> colors = new List<Color>
	{
		Color.white, Color.black, Color.red, Color.green, Color.blue, Color.yellow, new Color(0f, 1f, 1f, 1f), new Color(1f, 0f, 1f, 1f), Color.gray,
	};

	void Awake() { if (current == null) current = this; }
	void OnDestroy() { if (current == this) current = null; }

	public string Name(int index) { return colors[index].ToString(); }

	public Color GetColor(string c)
	{
		int index;
		if (string.IsNullOrEmpty(c)) return colors.Count > 0 ? colors[0] : Color.white;
		if (int.TryParse(c, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && index >= 0 && index < colors.Count)
			return colors[index];
		string[] parts = c.Replace("RGBA", "").Replace("(", "").Replace(")", "").Split(',');
		if (parts.Length == 4)
		{
			float[] v = new float[4];
			for (int i = 0; i < 4; i++)
				if (!float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i]))
					return Color.white;
			return new Color(v[0], v[1], v[2], v[3]);
		}
		return Color.white;
	}
}
