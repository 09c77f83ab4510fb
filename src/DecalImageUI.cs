/*
 * Unity UI catalog entry: a click passes the Image sprite's name as the decal file to ProjectorUI,
 * together with the text, scale-range and color settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class DecalImageUI : MonoBehaviour {

    public bool isText;
    public float  minSclae;
    public float maxScale;
    public bool colored;

    // Use this for initialization
    void Start() {

    }

    public void OnClicked() {
        string file = GetComponent<Image>().sprite.name;
        ProjectorUI.Instance.AddDecal(file, isText, minSclae, maxScale, colored);
    }
}
