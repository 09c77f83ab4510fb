/*
 * Fades a radial blur in while Blur(true) is set and out after Blur(false), only on devices whose
 * stored quality is above 50. The blur rises 0.01 per second to a 0.02 cap, which takes about two
 * seconds. It then falls at the same rate and is disabled at zero.
 */
using UnityEngine;

public class JumpBlur : MonoBehaviour
{

	private bool shouldCamBoost;
	
	private CC_RadialBlur blur;
	
	private int deviceQuality;
	
	void Start()
	{

       
        deviceQuality = EncryptedPlayerPrefs.GetInt("DeviceQuality", -1);
		if (deviceQuality > 50)
		{
			blur = (CC_RadialBlur)EffectsManager.instance.fects[9];
		}
	}
	
	

	
	public void Blur(bool ff)
	{

	
		shouldCamBoost = ff;
	}
	

	
	
	// Update is called once per frame
	void Update ()
	{
		if (!enabled)
			return;

		if (shouldCamBoost)
		{
			if (deviceQuality > 50)
			{
				if (!blur.enabled)
				{
					blur.enabled = true;
					blur.amount = 0.0f;
				}
				if (blur.amount < 0.02f)
				{
					blur.amount += Time.deltaTime * 0.01f;
				}
				else 
				{
					blur.amount = 0.02f;
				}
			}
		}
		else
		{
			if (deviceQuality > 50)
			{
				if (blur.amount > 0.0f && blur.enabled)
				{
					blur.amount -= Time.deltaTime * 0.01f;
				}
				else 
				{
					blur.enabled = false;
					blur.amount = 0.0f;
				}
			}
		}
	}
}
