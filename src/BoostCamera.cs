/*
 * Drives the camera's field of view, radial blur and a shake animation while a boost or shake is
 * requested. _BoostCamera and _ShakeCam set flags and the animator's "shaky" bool. During a boost,
 * Update widens the FOV toward finalCamFieldValue, and afterward it narrows it back to
 * originalCamFieldValue, or to inCarFOV in camera mode 2. In camera modes 2 and 3 it snaps the FOV
 * instead of easing it. Blur fades in and out only when the stored device quality is above 50. A
 * shake ends itself after one second through StopShake, which also stops controller rumble.
 */
using UnityEngine;

public class BoostCamera : MonoBehaviour
{
    private CameraControl cameraControl;

	private Camera _theCamera;
	public float originalCamFieldValue = 50.0f;
	public float finalCamFieldValue = 55.0f;
	public float camSpeed = 1.0f;
	private bool shouldCamBoost;
	
	public float MaxValue = 0.02f;
	
	private bool shouldCamShake = false;
	
	private Animator thisAnimator;	
	
	private CC_RadialBlur blur;
	
	private int deviceQuality;
	
	public float inCarFOV = 60.0f;
	
	void Start()
	{
		if (_theCamera == null)
			_theCamera = GetComponentInChildren(typeof(Camera)) as Camera;

		if (thisAnimator == null)
		{
			thisAnimator = GetComponentInParent<Animator>();
		}
        
        // Expects the CameraControl on this object's grandparent; with no grandparent, the lookup
        // throws.
        if (cameraControl == null)
        {
            cameraControl = transform.parent.parent.gameObject.GetComponent<CameraControl>();
        }
        
        // The default of -1 leaves blur unfetched, which is why every later blur access checks the
        // same threshold.
        deviceQuality = EncryptedPlayerPrefs.GetInt("DeviceQuality", -1);
		if (deviceQuality > 50)
		{
			blur = (CC_RadialBlur)EffectsManager.instance.fects[4];
		}
	}
	
	bool isDashCam() 
	{
		if (cameraControl != null && cameraControl.m_currCamera == 2)
        {
			return true;
        }
		return false;
	}
	
    bool isFixedCam()
    {
        if (cameraControl != null && cameraControl.m_currCamera == 3)
        {
            return true;
        }
        return false;
    }

	public void _ShakeCam(bool ff)
	{
		if (_theCamera == null)
			_theCamera = GetComponentInChildren(typeof(Camera)) as Camera;
        if (cameraControl == null)
        {
            cameraControl = transform.parent.parent.gameObject.GetComponent<CameraControl>();
        }
		shouldCamShake = ff;
		
		if (thisAnimator != null)
		{
			thisAnimator.SetBool("shaky", shouldCamShake);	
		}
		
		// Cancelling first restarts the one-second timer, so a repeated shake extends the current
		// shake instead of ending early.
		CancelInvoke("StopShake");
		Invoke("StopShake", 1);
		
		RelayGUIInput.instance.FFB_StartRumble();
	}

	
	public void _BoostCamera(bool ff)
	{
		
		if (_theCamera == null)
			_theCamera = GetComponentInChildren(typeof(Camera)) as Camera;
        if (cameraControl == null)
        {
            cameraControl = transform.parent.parent.gameObject.GetComponent<CameraControl>();
        }
		shouldCamBoost = ff;
		
		if (thisAnimator != null)
		{
			thisAnimator.SetBool("shaky", shouldCamBoost);	
		}
	}
	
	private void StopShake()
	{
		shouldCamShake = false;
		thisAnimator.SetBool("shaky", false);
		
		RelayGUIInput.instance.FFB_StopRumble();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!enabled || _theCamera == null)
			return;
		
		if (shouldCamBoost)
		{
			if (!isDashCam() && !isFixedCam())
			{
				if (_theCamera.fieldOfView < finalCamFieldValue)
				{
					// Eases by camSpeed degrees per second; with camSpeed 1, going from 50 to 55
					// takes about five seconds.
					_theCamera.fieldOfView += Time.deltaTime * camSpeed;
				}
				else
					_theCamera.fieldOfView = finalCamFieldValue;
			}
            else if (cameraControl != null && cameraControl.m_currCamera == 2)
			{
				_theCamera.fieldOfView = inCarFOV;
			}
			else
			{
				_theCamera.fieldOfView = originalCamFieldValue;
			}
			
			if (deviceQuality > 50)
			{
				if (!blur.enabled)
				{
					blur.enabled = true;
					blur.amount = 0.0f;
				}
				
				// Blur grows by 0.05 per second, capped at MaxValue, so the default 0.02 is
				// reached in 0.4 seconds.
				blur.amount = Mathf.Clamp(blur.amount + Time.deltaTime * 0.05f, 0.0f, MaxValue);
			}
			
			if (shouldCamShake)
			{
				if (!thisAnimator.enabled)
					thisAnimator.enabled = true;
			}
			else if (isDashCam() && isFixedCam() && thisAnimator.enabled)
			{
				thisAnimator.enabled = false;
			}
			else if (!isDashCam() && !isFixedCam() && !thisAnimator.enabled)
			{
				thisAnimator.enabled = true;
			}
		}
		else
		{
			float setFOV = originalCamFieldValue;
			if (cameraControl != null && cameraControl.m_currCamera == 2)
			{
                setFOV = inCarFOV;
			}
			
			if (deviceQuality > 50)
			{
				// Fades blur at the same rate it grew, then switches the effect off once it
				// reaches zero.
				if (blur.amount > 0.0f && blur.enabled)
				{
					blur.amount -= Time.deltaTime * 0.05f;
				}
				else 
				{
					blur.enabled = false;
					blur.amount = 0.0f;
				}
			}
						
			// Above the target FOV, this zooms back gradually. Modes 2 and 3 instead snap to
			// originalCamFieldValue, and mode 2 is corrected to inCarFOV on the next frame by the
			// branch below.
			if (_theCamera.fieldOfView > setFOV)
			{
				if (!isDashCam() && !isFixedCam())
				{
					_theCamera.fieldOfView -= Time.deltaTime * camSpeed;
				}
				else
				{
					_theCamera.fieldOfView = originalCamFieldValue;
				}
				
				if (shouldCamShake)
				{
					if (!thisAnimator.enabled)
						thisAnimator.enabled = true;
				}
				else if (isDashCam() && isFixedCam() && thisAnimator.enabled)
				{
					thisAnimator.enabled = false;
				}
				else if (!isDashCam() && !isFixedCam() && !thisAnimator.enabled)
				{
					thisAnimator.enabled = true;
				}
			}
			else
			{
				// At or below the target, the FOV is set directly, and the animator is switched
				// off unless a shake is still running.
				_theCamera.fieldOfView = originalCamFieldValue;
				
				if (cameraControl != null && cameraControl.m_currCamera == 2)
				{
					_theCamera.fieldOfView = inCarFOV;
				}

				if (shouldCamShake)
				{
					if (!thisAnimator.enabled)
						thisAnimator.enabled = true;
				}
				else
					thisAnimator.enabled = false;
			}
		}
	}
}
