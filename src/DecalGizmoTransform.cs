/*
 * Relays the transform gizmo's press, drag and release to the projector UI. The press call always
 * passes Vector2.zero.
 */
using UnityEngine;

public class DecalGizmoTransform : MonoBehaviour {

    void OnPress(bool state) {
        if (state)
            ProjectorNGUI.Instance.GizmoTransformClicked(Vector2.zero); 
        else
            ProjectorNGUI.Instance.GizmoTransformDone();
    }

    void OnDrag(Vector2 delta) {
        ProjectorNGUI.Instance.GizmoTransformDraged(delta);
    }
}
