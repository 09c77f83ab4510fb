/*
 * Button of an OK/Cancel dialog: on press down it sends txt as a method name to the sender object.
 */
using UnityEngine;


public class ok_cancel_message_element : MonoBehaviour
{
    public enum ElementType { Message, OkButton, CancelButton }

    public ElementType type;

    private GameObject sender;

    [HideInInspector]
    public string txt = string.Empty;

    public GameObject Sender
    {
        get
        {
            return sender;
        }
        set
        {
            sender = value;
        }
    }

    void OnPress(bool isPressed)
    {
        // Nothing is sent for Message elements, when txt is empty, or when no sender is set, and
        // the dialog is not closed here.
        if (isPressed && txt != string.Empty)
        {
            if (type == ElementType.OkButton || type == ElementType.CancelButton)
            {
                if (sender != null)
                {
                    sender.SendMessage(txt);
                }
            }
        }
    }
}
