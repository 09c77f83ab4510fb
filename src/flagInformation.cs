using UnityEngine;

// One entry of the driver flag picker: the flag's texture name ("flag_" + country) and its picture.
public class flagInformation : MonoBehaviour
{
	public string fileName;

	public void createContent(GameObject flagPrefab)
	{
		GameObject content = Instantiate(flagPrefab);
		content.name = fileName;
		content.SetActive(true);
		utiles.AddAsRoot(content, gameObject);
		Texture2D tex = Resources.Load(TexturesReplacerListData.GetAlternativeTextureName("theme1/HD/flags/" + fileName), typeof(Texture2D)) as Texture2D;
		UITexture ui = content.GetComponentInChildren<UITexture>();
		if (ui != null)
		{
			ui.material = new Material(Shader.Find("Unlit/Transparent Colored"));
			ui.material.mainTexture = tex;
		}
	}
}
