// Stand-in for the engine's TextAsset and Font assets: a text asset keeps its text and bytes; a font is just its name.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; bytes = Encoding.UTF8.GetBytes(text); }
		public string text { get; }
		public byte[] bytes { get; }
	}

	public class Font : Object
	{
		public Font() { }
	}
}
