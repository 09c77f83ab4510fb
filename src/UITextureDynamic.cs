// The game's texture widget that loads its picture by file name from the resources (defaultFile when the file is missing); nothing is drawn.
using UnityEngine;

public class UITextureDynamic : UIWidget
{
	[SerializeField] string file = "";
	public string defaultFile = "";
	public Shader shader;
	public Texture mainTexture;

	public string File
	{
		get { return file; }
		set
		{
			file = value ?? "";
			Set();
		}
	}

	public Color TextureColor
	{
		get { return color; }
		set { color = value; }
	}

	void Start()
	{
		if (mainTexture == null) Set();
	}

	// Loads the picture again, e.g. after a language switch changed the file.
	public void Set()
	{
		Texture2D t = file.Length > 0 ? Resources.Load<Texture2D>(file) : null;
		if (t == null && !string.IsNullOrEmpty(defaultFile)) t = Resources.Load<Texture2D>(defaultFile);
		if (t != null) mainTexture = t;
	}

	public void SetTexture(Texture2D texture)
	{
		mainTexture = texture;
	}

	public void SetEnabled(bool value)
	{
		enabled = value;
	}

	public void ChangeHeightToAspectRatio()
	{
		if (mainTexture == null || mainTexture.width == 0) return;
		Vector3 s = transform.localScale;
		s.y = s.x * mainTexture.height / mainTexture.width;
		transform.localScale = s;
	}
}
