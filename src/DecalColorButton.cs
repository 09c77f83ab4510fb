/*
 * Color swatch: a click sends the icon's tint to the projector UI and moves the Selector highlight
 * onto this button. A press or drag sets DisableRotating to 0.5f.
 */
using UnityEngine;

public class DecalColorButton : MonoBehaviour {
    public UITextureDynamic icon;
    public MoveSelectionGUI Selector; 


    // Use this for initialization
    void Start() {
    }

    void OnClick() {
        ProjectorNGUI.Instance.OnColorPressed(icon.TextureColor);
        Selector.Select(gameObject);
    }

    void OnPress(bool pressed) {
        CameraRotate.instance.DisableRotating = 0.5f;
    }

    void OnDrag(Vector2 delta) {
        CameraRotate.instance.DisableRotating = 0.5f;
    }
}
