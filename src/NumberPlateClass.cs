/*
 * Shows the saved plate text on two child labels and opens the number-plate GUI when clicked.
 */
using UnityEngine;

public class NumberPlateClass : MonoBehaviour {
	// Use this for initialization
	void Start () {
        UILabel number_label = utiles.findChildByName<UILabel>(transform, "label(code)");
        // The label named label(number) gets car_numberplate, defaulting to DRIFT; label(code)
        // gets car_codeplate, defaulting to empty.
        UILabel code_label = utiles.findChildByName<UILabel>(transform, "label(number)");


        if (code_label != null)
        {
            code_label.text = PlayerPrefsWrapper.GetString("car_numberplate", "DRIFT");
        }

        if (number_label != null)
        {
            number_label.text = PlayerPrefsWrapper.GetString("car_codeplate", "");
        }
	}
	
	void Update () {
	
	}


    void OnClick(){
            // Clicks do nothing while a garage director instance exists.
            if (DirectorGarage.instance != null)
            {
                return;
            }
            if ((bool)CameraRotate.instance)
            {
                CameraRotate.instance.ShowNumberPlateGUI();
            }
    }
}
