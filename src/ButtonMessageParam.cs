using UnityEngine;

public class ButtonMessageParam : MonoBehaviour
{
	/// <summary>
	/// What type of action should the OnClick event listen for?
	/// </summary>
	
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnHold,
	}
	
    /// <summary>
    /// Game object target to receive the message. If none is specified, the button's game object is used instead.
    /// </summary>
    public GameObject target;

    /// <summary>
    /// Name of the function invoked on the target.
    /// </summary>
    public string functionName;
    
	/// <summary>
    /// Value passed along with the message.
    /// </summary>
    public bool parameter;

    /// <summary>
    /// What triggers the click event? OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease or OnHold?
    /// </summary>

    public Trigger trigger;
    
	/// <summary>
    /// Should the message also be sent to children?
    /// </summary>
    public bool includeChildren = false;
    
	#region Private Fields

    // Private stuff.
    private bool isHolded = false;
    
	#endregion


    #region Functions

    void OnHover(bool isOver)
    {
		// Hover in sends for OnMouseOver, hover out for OnMouseOut.
		if ( (isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut) )
        {
            Send();
        }
    }

    void OnPress(bool isPressed)
    {
        // Tracks press state for OnHold whatever the trigger is.
        isHolded = isPressed;

        if ( (isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease) )
        {
            Send();
        }
    }

    void OnClick()
    {
        if (trigger == Trigger.OnClick)
        {
            Send();
        }
    }

    void Update()
    {
        // With OnHold the message is sent every frame while pressed, not once.
        if (isHolded && trigger == Trigger.OnHold)
        {
            Send();
        }
    }

    private void Send()
    {
        // Nothing is sent when disabled, inactive or with no function name.
        if (!enabled || !gameObject.activeSelf || string.IsNullOrEmpty(functionName))
        {
            return;
        }


		// An empty target is replaced by this object and kept for later sends.
		if (target == null)
		{
			target = gameObject;
		}


        // Send the message to the target object(s).
        if (includeChildren)
        {
            // Includes the target itself, so it also receives the message once.
            Transform[] transforms = target.GetComponentsInChildren<Transform>();

            foreach (Transform t in transforms)
            {
				// DontRequireReceiver lets objects without the method be skipped without an error.
				t.gameObject.SendMessage(functionName , parameter , SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
			target.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
        }
       
	}
	
	#endregion

}
