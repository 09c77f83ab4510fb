/*
 * One element of a message dialog: a label, button or input field. Pressing it forwards a named
 * command to the sender object, then closes the OK message through GuiManager.
 */
using UnityEngine;


public class message_button_element : MonoBehaviour
{
    public enum ElementType { Message, Button1, Button2, Extra, Icon, InputField }

    public ElementType type;
    private string text;
    [HideInInspector]
    public GameObject sender;

    public string command = string.Empty;

    [HideInInspector]
    public string Text
    {
        get
        {
            return text;
        }
        set
        {
            text = value;

            // GetComponentInChildren also checks this object, so the first UILabelDynamic on it or
            // below it shows the text.
            UILabelDynamic l = gameObject.GetComponentInChildren<UILabelDynamic>();
            if (l != null)
            {
                l.TextKey = text;
            }
        }
    }

    public void OnEnable()
    {
        Debug.Log("Enabled");
    }
    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            if (command != string.Empty)
            {
                if (type == ElementType.Button1 || type == ElementType.Button2)
                {
                    if (sender != null)
                    {
                        sender.SendMessage(command);
                    }
                }
            }
            // An input field sends its text as the command's argument; Message, Extra and Icon
            // elements send nothing.
            if (command != string.Empty && type == ElementType.InputField)
            {
                if (sender != null)
                {
                    sender.SendMessage(command, text);
                }
            }
        }
        // Runs on every OnPress call, press and release, for any element type.
        GuiManager.DestroyOkMessage();
    }
}
