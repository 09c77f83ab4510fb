/*
 * Button for one decal already placed in the scene. SetDecal stores the decal and shows its image
 * with a shader chosen by its colored flag. A click makes the projector UI target this decal and
 * highlights the button. The static lastSelected is shared by all such buttons, so only the latest
 * one keeps selectionColor.
 */
using UnityEngine;

public class CreatedDecalButtonNGUI : MonoBehaviour {
    public UITextureDynamic background;
    public UITextureDynamic image;

    public Color selectionColor = Color.red;

    TextureDecal decal;

    internal static CreatedDecalButtonNGUI lastSelected;

    void Start() {
    }

    void Update() {

    }

    public TextureDecal GetDecal() {
        return decal;
    }

    public void SetDecal(TextureDecal decal) {
        this.decal = decal; 

        string path = decal.imageFile;
        // Colored decals get the full-color shader and all others get the 8Bit variant.
        image.shader = decal.colored ?
                        Shader.Find("Unlit/Transparent Colored") :
                        Shader.Find("Unlit/Transparent Colored_8Bit");
        image.File = path;
        image.TextureColor = decal.color;
    }

    // restore ImageUI file after image pack load
    public void ReloadImage() {
        image.File = decal.imageFile;
    }

    public void OnClick() {
        ProjectorNGUI.Instance.SetActive(this);

        CameraRotate.instance.DisableRotating = 0.5f;

        Select();
    }

    void OnPress(bool isPressed) {
        CameraRotate.instance.DisableRotating = 0.5f;
    }

    void OnDrag(Vector2 delta) {
        CameraRotate.instance.DisableRotating = 0.5f;
    }

    public void Select() {
        // The previously selected button goes back to white before this one is tinted. On the very
        // first selection lastSelected is null, so that step is skipped.
        if (lastSelected != null) {
            lastSelected.background.TextureColor = Color.white; 
        }
        background.TextureColor = selectionColor;
        lastSelected = this;
    }
}
