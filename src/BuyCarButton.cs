/*
 * Shows or hides a car's buy button from the car's stored locked status, where only a stored
 * "false" counts as unlocked. Clicking while locked selects the car in the shared grid and starts
 * a purchase through ToggleUnlockButton. When the in-app verification event fires, the status is
 * reread and the button hides once unlocked. The grid and focus area are static, so all instances
 * share them, and each is looked up on first use.
 */
using UnityEngine;

public class BuyCarButton : MonoBehaviour {

	public string Car;
	private int unlocked;
	private static UIGridSelected grid = null;

	private static DrawFocuseArea focusArea;
	private bool isLocked;
	void Start () {
		// A missing key defaults to "true", so a car with no saved status reads as locked (0).
		unlocked = PlayerPrefsWrapper.GetString( Car + "_locked_status", "true" ) == "false" ? 1 : 0;
		
		if( unlocked == 0 )
		{
			ShowBuyButton();
		}
		else
		{
			HideBuyButton();
		}
		ToggleUnlockButton.OnInAppVerificationComplete += OnVerificationComplete;
	}
	
	void OnDestroy()
	{
		ToggleUnlockButton.OnInAppVerificationComplete -= OnVerificationComplete;
	}

	public void ShowBuyButton()
	{
	}
	
	public void HideBuyButton()
	{
		gameObject.SetActive(false);
	}
	void OnClick()
	{
		if( unlocked == 0 )
		{
			selectCar(Car);
			ToggleUnlockButton.Instance.OnBuy();
		}
		
	}
	
	private void OnVerificationComplete()
	{
		unlocked = PlayerPrefsWrapper.GetString( Car + "_locked_status", "true" ) == "false" ? 1 : 0;
		if( unlocked == 1 )
		{
			HideBuyButton();
		}
		else
		{
			ShowBuyButton();
		}
	}
	
	private void selectCar(string carId)
	{
		if(grid == null)
		{
			// This must run before getCarInfo, which logs an error and returns null while grid is
			// null.
			grid = RewardsChecker.instance.carsGrid;
		}
		
		CarInformations carInfo = getCarInfo( carId );
		if( carInfo == null )
			return;
		
		string car_locked_key = carInfo.carName +"_locked_status";
		isLocked = PlayerPrefsWrapper.GetString( car_locked_key, "true" ) == "true" ;

		if( carInfo != null )
		{
			string carStatusString = PlayerPrefsWrapper.GetString( car_locked_key, "true");
			if(focusArea == null)
			{
				focusArea = ( DrawFocuseArea ) GameObject.FindObjectOfType(typeof( DrawFocuseArea ));
			}
			
			// A locked car disables the focus area and any other status enables it.
			if( carStatusString.Equals("true") && focusArea != null )
			{
				focusArea.DisableFocus();
			}
			else if(focusArea != null)
			{
				focusArea.EnableFocus();
			}
			
			
			if( carInfo.gameObject != grid.Selected)
			{
				grid.Selected = carInfo.gameObject;
				
			}
		}
	}
	
	public CarInformations getCarInfo(string carId)
	{
		if(grid == null)
		{
			Debug.LogError("grid is null");
			return null;
		}
		if(grid.nodesParent == null)
		{
			Debug.LogError("grid.nodesParent is null");
			return null;
		}
		
		// The sorted child list is built on demand when it is empty.
		if(grid.SortedChilds.Count == 0)
			grid.CalculatedSorted();
		
		for(int i = 0 ; i < grid.SortedChilds.Count ; i++ )
		{
			if(grid.SortedChilds[i] == null)
			continue;
			
			GameObject carObj = grid.SortedChilds[i].gameObject;
			CarInformations carInfo = carObj.GetComponent(typeof(CarInformations)) as CarInformations;
			// Matching ignores case, the first match is returned, and null comes back when nothing
			// matches.
			if(carInfo.carID.ToLower() == carId.ToLower())
			{
				return carInfo;
			}
		}
		return null;
	}
}
