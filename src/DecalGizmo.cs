/*
 * Forwards move-gizmo drag deltas to the projector UI and reports the end of the drag on release.
 */
using UnityEngine;

public class DecalGizmo : MonoBehaviour {

    void OnDrag(Vector2 delta) {
        ProjectorNGUI.Instance.GizmoMoveDrag(delta);
    }

    void OnPress(bool state) {
        if (!state)
            ProjectorNGUI.Instance.GizmoMoveDragDone();
    }
}
