/*
 * Fills the car details when a car GameObject arrives through OnSelectItem. It sets the name
 * label, preferring coloredName when that is set, and the handling, top speed and acceleration
 * bars. A car without CarInformations leaves the display unchanged.
 */
using UnityEngine;

public class CarInformationSetter : MonoBehaviour {

    public UILabel name;

    public progressBarGUI handling;
    public progressBarGUI topSpeed;
    public progressBarGUI acceleration;

    public PaintShop paintShop;

	// Use this for initialization
	void Start () {
	}

    void OnSelectItem(GameObject car) {

        CarInformations info = car.GetComponent <CarInformations>();
        if (info)
        {
			if(string.IsNullOrEmpty(info.coloredName)) {
				name.text = info.carName;
			}
			else {
				name.text = info.coloredName;
			}
            handling.progress = info.handling;
            topSpeed.progress = info.topSpeed;
            acceleration.progress = info.acceleration;

            if (info.unlocked)
            {
            }
        }
    }
}
