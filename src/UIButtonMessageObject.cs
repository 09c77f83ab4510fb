using UnityEngine;

/// <summary>
/// Attach to a button and the specified UI object will receive the OnClick event when the button is clicked.
/// </summary>

public class UIButtonMessageObject : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    public GameObject parameter;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren = false;

    bool isHolded = false;

    void OnHover(bool isOver)
    {
        // && binds tighter than ||, so this sends on enter for OnMouseOver and on exit for
        // OnMouseOut.
        if (isOver && trigger == Trigger.OnMouseOver || !isOver && trigger == Trigger.OnMouseOut) Send();
    }

    void OnPress(bool isPressed)
    {
        isHolded = isPressed;
        if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Send();
    }

    void OnClick() { if (trigger == Trigger.OnClick) Send(); }
    /// <summary>
    /// With OnHold, the message is sent every frame while the button stays pressed.
    /// </summary>
    void Update() { if (isHolded && trigger == Trigger.OnHold) { Send(); } }

    void Send()
    {
        // Nothing is sent while this component or its object is inactive, or without a function
        // name.
        if (!enabled || !gameObject.active || string.IsNullOrEmpty(functionName)) return;
        // An empty target falls back to this object, and that fallback is kept for later sends.
        if (target == null) target = gameObject;
        if (includeChildren)
        {
            // The list includes the target itself, so it receives the message as well.
            Transform[] list = target.GetComponentsInChildren<Transform>();
            foreach (Transform t in list) t.gameObject.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
        }
        else target.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
    }

    //make sure to add new events types at the bottom of the list, to make sure you don't break existing button messages
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnHold,
    }
}
