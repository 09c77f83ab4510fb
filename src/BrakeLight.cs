using UnityEngine;

public class BrakeLight : MonoBehaviour
{
	// This script activates and deactivates lights attached to the back of the car.
	
	public GameObject carBody;                     // The body mesh of the car with the lights.
	// The index refers to which material the light is attached to on the body mesh.
	public int brakeMaterialIndex;

	/// <summary>
	/// Index 0 is the light-off material and index 1 the light-on one; both must be set.
	/// </summary>
	public Material[] brakeMaterials;			// The Brake lights material
	 				// Reference to the CarController script.
	
	private CarControl car;
	void Start()
	{
		// Get the references.
		car = (CarControl)GetComponent("CarControl");									// The CarController script.
	}
	
	void Update()
	{
		if (carBody == null)
			return;
		
		// If there is an input for breaking or if the handbrake is activated, turn the back light on, otherwise off.
		if(car.brakeInput > 0 || car.handbrakeInput > 0)
		{
			// renderer.materials hands back a copy of the array, so the slot is changed there and
			// the array written back for it to take effect.
			Material[] mats = carBody.renderer.materials;
			mats[brakeMaterialIndex] = brakeMaterials[1];
			carBody.renderer.materials = mats;
		}
		else
		{
			Material[] mats = carBody.renderer.materials;
			mats[brakeMaterialIndex] = brakeMaterials[0];
			carBody.renderer.materials = mats;
		}
	}
}
