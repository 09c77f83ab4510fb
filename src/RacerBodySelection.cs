/*
 * Logs an error and destroys its whole game object as soon as it starts.
 */
using UnityEngine;

public class RacerBodySelection : MonoBehaviour {

	public Material[] body_textures;
	public GameObject bodyMesh;
	private string current_body_texture;
	
	void Start () {
		
		Debug.LogError("IsThis Used----------------");
		Destroy(this.gameObject);
	}

}
