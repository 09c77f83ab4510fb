using UnityEngine;

/// One tab of a tab bar: a tap shows its page and its selected look, hides the other tabs' pages, and tells the
/// handler (or the objects above) OnTabSelect. A tab marked activateOnStart opens itself at start.
public class Tab : MonoBehaviour
{
    public GameObject page;
    public GameObject selected;
    public GameObject handler;
    public bool activateOnStart;

    void Start()
    {
        if (activateOnStart) OnClick();
    }

    void OnClick()
    {
        foreach (Tab t in transform.parent.GetComponentsInChildren<Tab>(true))
        {
            if (t != this) t.Show(false);
        }
        Show(true);
        if (handler != null) handler.SendMessage("OnTabSelect", gameObject, SendMessageOptions.DontRequireReceiver);
        else SendMessageUpwards("OnTabSelect", gameObject, SendMessageOptions.DontRequireReceiver);
    }

    void Show(bool on)
    {
        if (page != null) page.SetActive(on);
        if (selected != null) selected.SetActive(on);
    }
}
