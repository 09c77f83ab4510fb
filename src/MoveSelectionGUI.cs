using UnityEngine;

// "Move" selection gizmo to decal button in "decals" menu
// Attach this script to parent transform 
public class MoveSelectionGUI : MonoBehaviour {
    public GameObject selectionUI;
    public AudioClip selectionSound;
    GameObject oldSelected;
    public float volume = 1f;
    public float pitch = 1f;

    void Start() {
        selectionUI.SetActive(false);
    }

    void OnDisable() {
        selectionUI.SetActive(false);
    }

    /// <summary>
    /// Called from another script, selects button in "decal" menu.
    /// </summary>
    /// <param name="obj">New selected obj.</param>
    public void Select(GameObject obj) {
        // Toggling off and on restarts any enable-time effects on the marker.
        selectionUI.SetActive(false);
        selectionUI.SetActive(true);

        // Local transform is saved because reparenting keeps world values; restoring puts the
        // marker at the same offset on the new button.
        Vector3 p = selectionUI.transform.localPosition;
        Quaternion r = selectionUI.transform.localRotation;
        Vector3 s = selectionUI.transform.localScale;

        selectionUI.transform.parent = obj.transform;

        selectionUI.transform.localPosition = p;
        selectionUI.transform.localRotation = r;
        selectionUI.transform.localScale = s;

        // The sound plays only when the selection changes, not on re-clicking the same button.
        if (obj != oldSelected && selectionSound != null) {
            NGUITools.PlaySound(selectionSound, volume, pitch);
        }


        oldSelected = obj;
    }
}
