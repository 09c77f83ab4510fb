/// <summary>
/// Shows the subscription icon instead of the label when subscribed, or once ShowInfinate is
/// called.
/// </summary>
public class NosButton : ProgressButton
{

	public UITextureDynamic iconSubscription;

	void Start()
	{
		iconSubscription.enabled = ToggleUnlockButton.Subscribed;
		label.enabled = !ToggleUnlockButton.Subscribed;


	}

	public void ShowInfinate()
	{
		iconSubscription.enabled = true;
		label.enabled = false;
	}

}
