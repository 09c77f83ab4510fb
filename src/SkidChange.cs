/*
 * Shows or hides a car's dirt projector for the scene's surface each time OnGrass is set.
 */
using UnityEngine;

public class SkidChange : MonoBehaviour {
	
	CarVisuals carVisuals = null;
	
	bool onGrass = false;
	public bool OnGrass
	{
		get
		{
			return onGrass;
		}
		set
		{
			// Mirrors the flag into CarVisuals before reapplying. carVisuals is only assigned in
			// Start, so the setter must not run before then.
			carVisuals.onGrass = onGrass = value;
			
			ApplySandAndSnow();		
		}
	}
	
	void Start()
	{
		carVisuals = GetComponent<CarVisuals>();
	}
	
	void ApplySandAndSnow()
	{
		bool sandExist = SceneParameters.ParamExist("Snow");
		// The projector is on when the scene has the "Snow" parameter, or the "Sand" parameter
		// while the car is not on grass.
		bool snowExist = SceneParameters.ParamExist("Sand") && !onGrass;
		
		
		
		// Toggles the children named Projector_Dirt first. The projector component is then looked
		// up again to set its tint.
		utiles.enableChildrenByName(gameObject.transform,sandExist || snowExist,"Projector_Dirt");
		
		if ( sandExist || snowExist)
		{			
			Projector projector = utiles.findChildByName<Projector>(gameObject.transform,"Projector_Dirt",false);
					
			if (projector != null && projector.material != null)
			{
				projector.enabled = true;
				
				// The "Snow" case gets the first colour. The "Sand"-only case gets the second.
				if (sandExist)
				{
					projector.material.color = new Color32(158,170,178,217);
				}
				else // Snow Exist
				{		
					projector.material.color = new Color32(204,120,66,200);
				}
			}
		}
		else
		{
			Projector projector = utiles.findChildByName<Projector>(gameObject.transform,"Projector_Dirt",false);
					
			if (projector != null && projector.material != null)
			{
				projector.enabled = false;				
			}
		}
	}
}
