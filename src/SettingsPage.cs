using UnityEngine;

/// The inbox's settings tab: the push-notification options, or the list of blocked players, one at a time.
public class SettingsPage : MonoBehaviour
{
    public GameObject pushSettings;
    public GameObject blockList;

    void OnEnable()
    {
        Show(false);
    }

    void OnBlockList()
    {
        Show(true);
    }

    void Show(bool blocked)
    {
        if (pushSettings != null) pushSettings.SetActive(!blocked);
        if (blockList != null) blockList.SetActive(blocked);
    }
}
