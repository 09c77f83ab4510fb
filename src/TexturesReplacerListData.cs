using UnityEngine;

// Texture substitutions asset loaded from Resources/texturesReplacerList: a texture path listed there loads its
// replacement instead; any other path loads as it is.
public class TexturesReplacerListData : ScriptableObject
{
	[System.Serializable]
	public class Replacement
	{
		public string original;
		public string alternative;
	}

	public Replacement[] replacements = new Replacement[0];

	public static TexturesReplacerListData Get()
	{
		return Resources.Load("texturesReplacerList", typeof(TexturesReplacerListData)) as TexturesReplacerListData;
	}

	public static string GetAlternativeTextureName(string texture)
	{
		TexturesReplacerListData data = Get();
		if (data == null || data.replacements == null || texture == null) return texture;
		foreach (Replacement r in data.replacements)
			if (r != null && r.original == texture && !string.IsNullOrEmpty(r.alternative))
				return r.alternative;
		return texture;
	}
}
