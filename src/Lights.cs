/*
 * Keeps a car's startup objects and light animation in step with CarControl.lightsOn. Start turns
 * the lights off when the scene has a Sun parameter and on when it does not. Each frame after
 * that, Update shows or hides the startup objects. It cross-fades the up or down clip only when
 * isLightOn differs from the requested state, so each clip starts once per change.
 */
using UnityEngine;

public class Lights : MonoBehaviour {
	
    CarControl carControl;
    public Transform startupObject;
    public Animation lightAnimation;
    public bool isLightOn = false;
    public string lightsUp = "lightsUp";
    public string lightsDown = "lightsDown";
	
    void Start () {
        if (carControl == null) {
            carControl = GetComponent<CarControl>();
        }
		
        if (startupObject == null) {
            startupObject = utiles.findChildByName<Transform>(transform , "Startupobjects");
        }
		
		if (lightAnimation == null)
		{
			lightAnimation = utiles.findChildByName<Animation>(transform , "Startuplights");
		}

		// so there is no lights on the mainmenu because there is no paramter called sun;
		bool hasSun = SceneParameters.ParamExist("Sun");
		// This needs both startupObject and a CarControl to be found above, because both are used
		// here without a null check.
		startupObject.gameObject.SetActive(!hasSun);
		carControl.lightsOn = !hasSun;

		if (lightAnimation != null)
		{
			if (hasSun)
			{
				if (isLightOn)
				{
					lightAnimation.CrossFade(lightsDown);
				}
			}
			else
			{
				if (!isLightOn)
				{
					lightAnimation.CrossFade(lightsUp);
				}
			}
		}
    }
	
    void Update() {
        if ( carControl == null || startupObject == null ) {
			return;
		}
		
		if ( carControl.lightsOn) {
			
			if(!startupObject.gameObject.activeSelf) {
				startupObject.gameObject.SetActive (true);
			}
			
			if ( lightAnimation != null && !isLightOn) {
				 lightAnimation.CrossFade(lightsUp);
				 isLightOn = true;
			}
		} else {
			
			if(startupObject.gameObject.activeSelf) {
				startupObject.gameObject.SetActive (false);
			}
			
			if ( lightAnimation != null && isLightOn) {
				 lightAnimation.CrossFade(lightsDown);
				 isLightOn = false;
			}
		}
    }
}
