// Stand-in for NGUI's widgets, panel and font: they hold their text, colour, alpha, depth and material; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center }

	Color mColor = Color.white;
	float mAlpha2 = 1f;
	public int depth;
	public Pivot pivot = Pivot.Center;

	public Color color { get { return mColor; } set { mColor = value; MarkAsChanged(); } }

	public float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public float alpha2 { get { return mAlpha2; } set { mAlpha2 = value; MarkAsChanged(); } }

	// Nothing is drawn, so there is no geometry to rebuild.
	public void MarkAsChanged() { }
}

public class UILabel : UIWidget
{
	public enum Effect { }

	string mText = "";
	public UIFont font;
	public Font trueTypeFont;
	public float lineWidth;
	public int maxLineCount;
	public bool password;
	public bool supportEncoding = true;
	public bool mFixArabic;
	public bool mFixHindi;
	public UIFont.SymbolStyle symbolStyle;
	public Effect effectStyle;
	public Color effectColor = Color.black;

	public string text { get { return mText; } set { mText = value ?? ""; MarkAsChanged(); } }

	// Size in units of the font size: x is the longest line in characters, y the number of lines
	// (explicit line breaks only, capped by maxLineCount).
	public Vector2 relativeSize
	{
		get
		{
			string[] lines = mText.Split('\n');
			int n = lines.Length;
			if (maxLineCount > 0 && n > maxLineCount) n = maxLineCount;
			int w = 0;
			for (int i = 0; i < n; i++) if (lines[i].Length > w) w = lines[i].Length;
			return new Vector2(w, n);
		}
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UISlicedSprite : UISprite
{
}

public class UITexture : UIWidget
{
	public Material material;
}

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { }
}

public class UIPanel : MonoBehaviour
{
	public void Refresh()
	{
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>()) w.MarkAsChanged();
	}
}
