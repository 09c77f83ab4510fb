/*
 * On click, clears the GUI and then sets go active or inactive per enable, or logs an error if go
 * is unassigned.
 */
using UnityEngine;

public class SetActive : MonoBehaviour {
    public GameObject go;
    public bool enable = false;
    
    void Start () {
	
	}
	
	void OnClick () {
        GuiManager.ClearGui();
        if (go != null)
        {
            go.SetActive(enable);
        }
        else
        {
            Debug.LogError("EnableGameObject : go = null");
        }
	}
}
