/*
 * Opens a decal group when clicked, unless an attached InAppItem is still locked. It hides the
 * previously opened group, shows this one and swaps the group list for the sub-group panel.
 */
using UnityEngine;

public class DecalGroupButton : MonoBehaviour {
    public GameObject group;

    /// <summary>
    /// This field is static, so every group button shares it and any button can close a group that
    /// another button opened.
    /// </summary>
    static GameObject oldSelected;

    void OnPress(bool isPressed) {
        CameraRotate.instance.DisableRotating = 0.5f;
    }

    void OnClick() {
        InAppItem inAppItem = gameObject.GetComponent<InAppItem>();

		if ((inAppItem != null && inAppItem.isUnlocked == true) || (inAppItem == null))
        {
		    if(oldSelected != null)
                {
                    oldSelected.SetActive(false);
                }
            oldSelected = group;
            group.SetActive(true);
            ProjectorNGUI.Instance.DecalGroups.SetActive(false);
            ProjectorNGUI.Instance.DecalSubGroups.SetActive(true);
		}
        
    }

    void OnDrag(Vector2 delta) {
        CameraRotate.instance.DisableRotating = 0.5f;
    }
}
