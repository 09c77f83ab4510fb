/*
 * Keeps a selectable grid of PushState options in step with InboxManager's push state. A selection
 * made before initialisation only sets a flag, and the next Update runs Setup, which selects the
 * child matching the stored state and records it. After that, a selection sends its state to
 * InboxManager only when it differs from lastState. lastState is static, so it is shared across
 * instances. Disabling forces a re-sync.
 */
using UnityEngine;

public class PushNotificationSettings : MonoBehaviour {

    public UIGridSelected gridCamera;
    public UITable offset;
    bool initialzed = false;
    bool update = false;

    static int lastState = -1;

    void Start()
    {
    }

    void OnEnable()
    {
       
    }

    void OnDisable()
    {
        initialzed = false;
    }

    void Setup()
    {
        int state = InboxManager.instance.pushState;
        foreach (Transform child in offset.children)
        {
            PushState pushState = child.GetComponent<PushState>();
            if (pushState != null && (int)pushState.state == state)
            {
                lastState = state;
                initialzed = true;
                gridCamera.ForceSelected(pushState.gameObject);
                break;
            }
        }        
    }

    void OnSelectItem(GameObject go)
    {
        if (!initialzed)
        {
            update = true;            
            return;
        }
        PushState pushState = go.GetComponent<PushState>();
        if (pushState != null)
        {
            if (lastState != (int)pushState.state)
            {
                InboxManager.instance.SetPushNotificationState((int)pushState.state);
                lastState = (int)pushState.state;
            }
        }            
    }

    void Update()
    {
        if (update)
        {
            update = false;
            Setup();
        }
    }
}
