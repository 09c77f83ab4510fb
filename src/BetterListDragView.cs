/*
 * Passes NGUI press, drag and scroll events on a widget to a BetterList, optionally dropping one
 * axis of each drag. It also holds off camera rotation for a short time while the widget is
 * touched. Awake finds the list once, either from a serialized target (adding a BetterList there
 * if it has none, then clearing target) or from the nearest parent.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BetterListDragView : IgnoreTimeScale
{
    ///<summary>
    /// Reference to the scroll view that will be dragged by the script.
    /// </summary>
    public BetterList draggableCamera;

    [SerializeField]
    [HideInInspector]
    Component target;

    void Awake()
    {
        if (target != null)
        {
            if (draggableCamera == null)
            {
                draggableCamera = target.GetComponent<BetterList>();
                if (draggableCamera == null) draggableCamera = target.gameObject.AddComponent<BetterList>();
            }


            target = null;
        }
        else if (draggableCamera == null)
        {
            // With no serialized target, the nearest BetterList on this object or a parent is
            // used.
            draggableCamera = NGUITools.FindInParents<BetterList>(gameObject);
        }
    }

    public UIGridSelected.Alighnment dragDir = UIGridSelected.Alighnment.Both;

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            var cameraRotate = CameraRotate.instance;

            if (cameraRotate == null)
                cameraRotate = FindObjectOfType(typeof(CameraRotate)) as CameraRotate;

            if (cameraRotate == null)
                return;

            // DisableRotating is only raised here, never lowered, so a longer hold already set is
            // kept; a press asks for at least 0.2 and a drag for at least 0.1.
            if (cameraRotate.DisableRotating < 0.2f)
                cameraRotate.DisableRotating = 0.2f;
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && gameObject.active && draggableCamera != null)
        {
            if (dragDir == UIGridSelected.Alighnment.Horizontal)
            {
                // BetterList.Drag reads only the y part of the delta.
                delta.y = 0f;
            } 
            else if (dragDir == UIGridSelected.Alighnment.Vertical)
            {
                delta.x = 0f;
            }
            draggableCamera.Drag(delta);
        }

        // This runs even when the drag wasn't forwarded, so any drag on this widget still holds
        // off camera rotation.
        var cameraRotate = CameraRotate.instance;

        if (cameraRotate == null)
            cameraRotate = FindObjectOfType(typeof(CameraRotate)) as CameraRotate;

        if (cameraRotate == null)
            return;

        if (cameraRotate.DisableRotating < 0.1f)
            cameraRotate.DisableRotating = 0.1f;
    }

    void OnScroll(float delta)
    {
        if (enabled && gameObject.active && draggableCamera != null)
        {
            draggableCamera.Scroll(delta);
        }
    }
}
