/*
 * Serializable bundle of label settings: bitmap or TrueType font, text, layout limits, depth,
 * flags, effect styling and pivot.
 */
using UnityEngine;

[System.Serializable]
public class LabelInfo
{
	public UIFont font;
	public Font trueTypeFont;
	public string text;
	public float lineWidth;
	public int lineCount;
	public int depth;
	public bool password;
	public bool encoding;
	public bool fixArabic;
	public bool fixHindi;
	public UIFont.SymbolStyle symbols;
	public UILabel.Effect effect;
	public UIWidget.Pivot pivot;
	public Color effectColor;
}
