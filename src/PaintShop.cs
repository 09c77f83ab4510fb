/*
 * Toggles two paint panels, primary and secondary, and keeps their buttons' selections matched to
 * the car given to Setup. Opening the panels refreshes the selections and hides the camera arrow.
 * Closing them or disabling the component shows the arrow again.
 */
using UnityEngine;

public class PaintShop : MonoBehaviour {


		// == == == == == == == == == == == == == == == == == == == == == == == == == == == == == == == == 
		public static PaintShop Instance;

		public  GameObject primaryPaint;
		public  GameObject secondaryPaint;

		bool paintsVisible;

        CarInformations carInfo;
        // Use this for initialization
		void Awake()
		{
			// Static handle to the shop; each Awake overwrites it, so the last one to wake is the
			// one kept.
			Instance = this;
			
			primaryPaint.SetActive(false);
			secondaryPaint.SetActive(false);
			paintsVisible = false;

            Debug.Log("PaintPalette.instance.colors.Count" + PaintPalette.instance.colors.Count);

		}
		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		
		}

		void OnEnable()
		{
		}


		
		void OnDisable()
		{
			// Disabling forces the panels closed, so the next click opens them.
			paintsVisible = false;
			primaryPaint.SetActive (paintsVisible);
			secondaryPaint.SetActive (paintsVisible);

			if (CameraRotate.instance != null)
			{
				CameraRotate.instance.ShowArrow ();
			}
		}
		

		void OnClick()
		{
			
			paintsVisible = !paintsVisible;
			primaryPaint.SetActive (paintsVisible);
			secondaryPaint.SetActive (paintsVisible);

            if (paintsVisible) {
                Refresh();
			}

			if (CameraRotate.instance != null)
			{
				if (paintsVisible)
				{
					CameraRotate.instance.HideArrow ();
				}else{
					CameraRotate.instance.ShowArrow ();
				}

			}
		}



		public void Refresh() {

            // its ok does't havebeen assigned yet
			if (carInfo == null)
			{
				// Nothing to show until Setup supplies a car; a later Refresh after Setup fills
				// the buttons.
				return;
			}

				PaintButton[] buttons = primaryPaint.GetComponentsInChildren<PaintButton>();
				foreach (PaintButton button in buttons)
				{
					// Primary buttons are matched to pColor and secondary buttons to sColor.
					button.makeSelection(carInfo.pColor);
				}
				PaintButton[] buttons1 = secondaryPaint.GetComponentsInChildren<PaintButton>();
				foreach (PaintButton button in buttons1)
				{
					button.makeSelection(carInfo.sColor);
				} 


		}


		public void Setup( CarInformations car )
		{
            // Unity's bool test also treats a destroyed car as null, so carInfo is cleared in that
            // case too.
            if (car)
			{
				carInfo = car;
			}else
			{
				carInfo = null;
			}
		}




}
