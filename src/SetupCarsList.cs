/*
 * Sets up the garage car-selection buttons from the unlocked cars in the garage grid. Start finds
 * the grid under the garage scene object and points every button's grid and handler at it. It then
 * walks the grid's sorted children and keeps the cars whose lock status is not "true". SetupCars
 * gives the first buttons those cars' ids in grid order and hides the rest.
 */
using UnityEngine;
using System.Collections.Generic;


public class SetupCarsList : MonoBehaviour {
	
	public GameObject CarsView;
	
	private UIGridSelected grid;
	
	List<CarInformations> MyCars;
	
	void Start () {
		MyCars = new List<CarInformations>();
		
		GameObject inst_garagescene = GameObject.Find("_Inst_GarageScene");
		// If the garage scene object is missing, MyCars stays empty and SetupCars hides every
		// button.
		if (inst_garagescene != null){
			GameObject carview = utiles.findChildByName (inst_garagescene,"carView",false);
			grid = utiles.findChildByName<UIGridSelected>(carview,"camera",false);
				
            if ( grid != null ) {
				CarButton[] car_buttons = CarsView.GetComponentsInChildren<CarButton>();
				
				for (int i = 0; i < car_buttons.Length; ++i)
				{
					CarButton car_btn = car_buttons[i];
					car_btn.grid = grid;
					car_btn.handler = gameObject;
				}
				
				for (int i=0; i < grid.SortedChilds.Count; i++) {
					GameObject car_go = grid.SortedChilds[i].gameObject;
					CarInformations carInfo_script = car_go.GetComponent<CarInformations>();
					
					string _lockKey = carInfo_script.carName+"_locked_status";
					// A car with no stored status defaults to "true", so it stays locked until
					// some other value is saved under its carName+"_locked_status" key.
					bool _locked = (PlayerPrefsWrapper.GetString(_lockKey,"true") == "true") ? true:false;
					
					
					if (!_locked){
						MyCars.Add (carInfo_script);	
					}
					
				}
			}
		}
		
		SetupCars();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void SetupCars() { 
		CarButton[] car_buttons = CarsView.GetComponentsInChildren<CarButton>();
		
		
		//Set active status and id
		int i = 0;
		// The index carries over into the next loop. With 5 buttons and 2 unlocked cars, buttons 0
		// and 1 get car ids and buttons 2 to 4 are deactivated.
		for (; i < MyCars.Count; ++i)
		{
			CarButton car_btn = car_buttons[i];
			car_btn.grid = grid;
			car_btn.CarId = MyCars[i].carID;
			car_btn.handler = gameObject;
		}
		
		//Disable un unselected 
		for (; i < car_buttons.Length; ++i)
			car_buttons[i].gameObject.SetActive(false);
	}
	
	void OnClick(CarButton car) { 
	}
	
	void OnSelect(CarButton car) { 
	}
		
}
