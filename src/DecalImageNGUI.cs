/*
 * Catalog entry: a click reads the image file from the first UITextureDynamic found on this object
 * or its children. It then asks the projector UI to add a decal with this entry's text, color,
 * scale-range and group settings.
 */
using UnityEngine;

public class DecalImageNGUI : MonoBehaviour {
    public bool isText;
    public bool colored;
    public int groupId;

    public float minScale = 0.1f;
    public float maxScale = 15f;

    public void OnClick() {
        UITextureDynamic ui = GetComponentInChildren<UITextureDynamic>();
        string file = ui.File;
        
        ProjectorNGUI.Instance.AddDecal(file, isText, minScale, maxScale, colored, groupId);
    }

    void OnPress(bool isPressed) {
        CameraRotate.instance.DisableRotating = 0.5f;
    }

    void OnDrag(Vector2 delta) {
        CameraRotate.instance.DisableRotating = 0.5f;
    }
}
