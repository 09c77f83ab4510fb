/// <summary>
/// Switches a button between four visual states, each showing exactly one of icon, icon_d,
/// icon_inuse and icon_notinuse. MakeEnabled shows icon and turns the collider on, while
/// MakeDisabled, InUse and NotInUse show their own icon and turn the collider off. Each enabled
/// flag is written only when it differs. SetLabel sets the label's text key. The int overload skips
/// a repeat of the last int, which starts at int.MaxValue, so any other first value is applied.
/// </summary>
public class ProgressButton : UnityEngine.MonoBehaviour
{
	public UITextureDynamic icon;
	public UITextureDynamic icon_d;
	public UITextureDynamic icon_inuse;
	public UITextureDynamic icon_notinuse;
	public UILabelDynamic label;
	int lastInt = int.MaxValue;
	 
	public void SetLabel(int t)
	{
		if (lastInt == t)
		{
			return;
		}
		lastInt = t;
		if (label)
		{
			label.TextKey = t.ToString();
		}
	}

	public void SetLabel(string t)
	{

		if (label)
		{
			label.TextKey = t;


		}
	}
	public void MakeDisabled()
	{
		if (icon.enabled) icon.enabled = false;
		if (!icon_d.enabled) icon_d.enabled = true;
		if (icon_inuse.enabled) icon_inuse.enabled = false;
		if (icon_notinuse.enabled) icon_notinuse.enabled = false;
		
		if (collider.enabled) collider.enabled = false;

		

	}

	public void MakeEnabled()
	{
		if (!icon.enabled) icon.enabled = true;
		if (icon_d.enabled) icon_d.enabled = false;
		if (icon_inuse.enabled) icon_inuse.enabled = false;
		if (icon_notinuse.enabled) icon_notinuse.enabled = false;
 
		if (!collider.enabled) collider.enabled = true;
	}
	
	
	public void InUse()
	{
		if (icon.enabled) icon.enabled = false;
		if (icon_d.enabled) icon_d.enabled = false;
		if (!icon_inuse.enabled) icon_inuse.enabled = true;
		if (icon_notinuse.enabled) icon_notinuse.enabled = false;

 
		if (collider.enabled) collider.enabled = false;

	}

	public void NotInUse()
	{
		if (icon.enabled) icon.enabled = false;
		if (icon_d.enabled) icon_d.enabled = false;
		if (icon_inuse.enabled) icon_inuse.enabled = false;
		if (!icon_notinuse.enabled) icon_notinuse.enabled = true;

 
		if (collider.enabled) collider.enabled = false;
	}

}
