using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;			// For Reflection

#if UNITY_ANDROID
using Prime31;
#endif

public class ToggleUnlockButton : MonoBehaviour
{

	public delegate void _OnInAppVerificationComplete ();

	public static ToggleUnlockButton Instance;
	public static _OnInAppVerificationComplete OnInAppVerificationComplete;
	public GameObject unlockBackground;
	public GameObject GiftButton;
	public GameObject watchCarAds;
	public GameObject scrollNextCarButton;
	
	public UILabel messageLabel;
	public CarInformations currentCar;
	public CameraRotate cameraRotate;
	public static bool SoccerArena=true;
	public GameObject rewardButton;
	public GameObject garageButton;
	public GameObject airplaneButton;
	public GameObject soccerButton;
	
	private string lastCarKey ;
	
	public static bool Subscribed {
		get {
			return PlayerPrefs.GetInt ("Subscribed", 0) == 1;
		}
		set {
			PlayerPrefs.SetInt ("Subscribed", value ? 1 : 0);
		}
	}
	
	public GameObject infoPage;
	public GameObject garageInfoPage;
	public GameObject airplaneInfoPage;
	public GameObject soccerInfoPage;
	
	private string antiOfflineHackPurchaseMsg = "Purchase Successful! Please wait for verification";
	
	void Awake ()
	{
		Instance = this;
		allCamerasStates = new List<CameraState> ();
		
		GiftButton.SetActive (false);
	}
	
	UIButtonSendMessageToGridSelected si;
	
	void Start ()
	{
		if (si == null) {
			si = (UIButtonSendMessageToGridSelected)FindObjectOfType (typeof(UIButtonSendMessageToGridSelected));
		}
		
	}
    	
	void OnEnable ()
	{
		
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

		NetworkChecker.SignInCallBack += OnSignInStateChanged;
	}
	
	void OnDisable ()
	{
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;

		NetworkChecker.SignInCallBack -= OnSignInStateChanged;
	}
	
	
	private void OnSignInStateChanged ()
	{
		Debug.Log ("ToggleUnlock Button : OnSignInStateChanged");
		GetCarsFromServer ();
	}
	
	
	public void GetCarsFromServer ()
	{
		InAppRecieptManager.setListOfProductsCompletedDelegate (new InAppRecieptManager.ListOfProductsCompleted (OnListOfProductsComepleted));
		InAppRecieptManager.Instance.StartCoroutine (InAppRecieptManager.Instance.GetListOfCars ());
	}
	
	public void OnListOfProductsComepleted ()
	{
		UnlockCarsAndroid ();
		UnlockDecalItems ();
		InAppRecieptManager.Instance.StartCoroutine (InAppRecieptManager.Instance.GetConsumable ());
		InAppRecieptManager.setVerficationCompletedDelegate (new InAppRecieptManager.VerficationCompleted (OnVerficationComepleted));
		InAppRecieptManager.Instance.StartCoroutine (InAppRecieptManager.Instance.VerifyRecieptsToServer ());
	}
	
	public void OnVerficationComepleted ()
	{
		UnlockCarsAndroid ();
		UnlockDecalItems ();
		InAppRecieptManager.Instance.StartCoroutine (InAppRecieptManager.Instance.GetConsumable ());
		CreateClub.buyInProgress = false;
		if (OnInAppVerificationComplete != null) {
			OnInAppVerificationComplete ();
		}
	}
	
	void UnlockDecalItems ()
	{
		for (int i = 0; i < InAppProducts._nonConsumablesDecalCategoriesIdentifiers.Count; i++) {
			string key = InAppProducts._nonConsumablesDecalCategoriesIdentifiers [i];
			PlayerPrefsWrapper.SetInt (key, 0);
		}
		
		InAppReciepts Reciepts = InAppRecieptManager.Instance.GetVerifiedReciepts ();
		
		if (Reciepts != null) {
			
			for (int i = 0; i < InAppProducts._nonConsumablesDecalCategoriesIdentifiers.Count; i++) {
				string key = InAppProducts._nonConsumablesDecalCategoriesIdentifiers [i];
				
				if (Reciepts.Reciepts.Exists (x => x.ProductID.Equals (key) && x.Status != 2)) {
					PlayerPrefsWrapper.SetInt (key, 1);
				}
			}
		}
	}
	
	void OnSelectItem (GameObject obj)
	{
		CarInformations car = obj.GetComponent<CarInformations> ();
		currentCar = car;
		car.doUnlocking ();
		unlockBackground.SetActive (car.isLocked);
		rewardButton.SetActive(false);
		garageButton.SetActive(false);
		airplaneButton.SetActive(false);
		soccerButton.SetActive(false);
		messageLabel.text = string.Empty;
		
		if (car.rewardCar && car.isLocked) {
			rewardButton.SetActive(true);
			unlockBackground.SetActive(false);
			watchCarAds.SetActive(false);
		}

		if (car.burjArabCar && car.isLocked ) {
			garageButton.SetActive(true);
		}
		else if(car.burjArabCar && car.isLocked != true && PlayerPrefsWrapper.GetInt("FirstTimeCarAnim",0) == 0 && !Application.loadedLevelName.Equals("MainmenuAirplane")){
			PlayerPrefsWrapper.SetInt("FirstTimeCarAnim",1);
			InstantiateCars.Instance.PlayCarAnim(car.carInstance);
		}
		
		string key = car.carID;
		key=key.ToLower();
		
		if(car.airplaneGarageCar && car.isLocked ){
			airplaneButton.SetActive(true);
		}
		
		if(car.soccerGarageCar && car.isLocked ){
			soccerButton.SetActive(true);
		}

		GiftButton.SetActive (false);
		
		InAppReciept recieptObj = InAppRecieptManager.Instance.GetPurchasedItemByKey (key);
		if (recieptObj != null) {
			//Check For verified NOT Claimed reciept
			if (recieptObj.Status == 3) {
				int isClaimed = PlayerPrefsWrapper.GetInt (car.carID + "_Claim", 0);
				if (isClaimed == 0) {
					Invoke ("ShowGiftButton", 0.01f);
				}
			}
			messageLabel.text = recieptObj.Message;
		}
	}
	
	public void ShowGiftButton ()
	{
		if (currentCar == null) {
			Debug.Log ("currentCar : null....!!! ");
			return;
		}
		
		GiftButton.SetActive (true);
		for (int i = 0; i < currentCar.HideGuiObjectsIfLocked.Length; i++) {
			currentCar.HideGuiObjectsIfLocked [i].SetActive (false);
		}
	}
	
	public void OnClaim ()
	{
		if (currentCar == null) {
			Debug.Log ("currentCar : null....!!! ");
			return;
		}
		
		CarInformations selectedCar = currentCar;
		GiftButton.SetActive (false);
		PlayerPrefsWrapper.SetInt (selectedCar.carID + "_Claim", 1);
		Debug.Log ("Claimed car : " + selectedCar.carID);
		for (int i = 0; i < selectedCar.HideGuiObjectsIfLocked.Length; i++) {
			selectedCar.HideGuiObjectsIfLocked [i].SetActive (true);
		}
		
		GuiManager.ShowCongratulationsYouOwn (this.gameObject, selectedCar.carName);
	}
	
	public void OnBuy ()
	{
		if (!CheckInternetConnection ()) {
			GuiManager.ShowConnectThenTryAgain (this.gameObject);
			return;
		}
		
		Debug.Log ("buying car...");

		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview) {
			NetworkChecker.Instance.AskSignIn ();
			return;
		}
		
		GameObject selected = scrollNextCarButton.GetComponent<scrollerNextButton> ().grid.Selected;
		CarInformations car = selected.GetComponent<CarInformations> ();
		
		//To Remove the grounter while buing car
		InstantiateCars.Instance.RemoveDeliveryMan (car.carInstance);
				
		StartCoroutine (InAppBuy (car.carID));
	}
	
	public void OnNosBuy (string id)
	{
		Debug.Log ("Buy NOS : " + id);
		if (!CheckInternetConnection ()) {
			GuiManager.ShowConnectThenTryAgain (this.gameObject);
			return;
		}

		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview) {
			NetworkChecker.Instance.AskSignIn ();
			return;
		}

		StartCoroutine (InAppBuy (id));
	}

	public void OnBuyDecalCategory (string id)
	{
		Debug.Log ("Buy Decal Category : " + id);
		if (!CheckInternetConnection ()) {
			GuiManager.ShowConnectThenTryAgain (this.gameObject);
			return;
		}

		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview) {
			NetworkChecker.Instance.AskSignIn ();
			return;
		}

		StartCoroutine (InAppBuy (id));
	}

	public void OnSubscription (string id)
	{
		Debug.Log ("Buy Subscription  : " + id);
		if (!CheckInternetConnection ()) {
			GuiManager.ShowConnectThenTryAgain (this.gameObject);
			return;
		}
		
		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview) {
			NetworkChecker.Instance.AskSignIn ();
			return;
		}
		
		StartCoroutine (InAppBuy (id));
	}
	
	public void OnSmokeBuy ()
	{
		Debug.Log ("Buy SMOKE");
		if (!CheckInternetConnection ()) {
			GuiManager.ShowConnectThenTryAgain (this.gameObject);
			return;
		}

		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview) {
			NetworkChecker.Instance.AskSignIn ();
			return;
		}

		StartCoroutine (InAppBuy (InAppProducts.SmokeInApp));
	}

	public void OnEffectBuy ()
	{
		Debug.Log ("Buy Effect");
		if (!CheckInternetConnection ()) {
			GuiManager.ShowConnectThenTryAgain (this.gameObject);
			return;
		}
		
		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview) {
			NetworkChecker.Instance.AskSignIn ();
			return;
		}

		StartCoroutine (InAppBuy (InAppProducts.EffectInApp));
	}
	
	//IAP of Helmet
	public void OnHelmetBuy (string helmetId)
	{		
		Debug.Log ("Buy Helmet");
		if (!CheckInternetConnection ()) {
			GuiManager.ShowConnectThenTryAgain (this.gameObject);
			return;
		}

		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview) {
			NetworkChecker.Instance.AskSignIn ();
			return;
		}

		StartCoroutine (InAppBuy (helmetId));
	}

	public void OnSuitBuy ()
	{
		Debug.Log ("Buy Suit");
		if (!CheckInternetConnection ()) {
			GuiManager.ShowConnectThenTryAgain (this.gameObject);
			return;
		}
		
		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview) {
			NetworkChecker.Instance.AskSignIn ();
			return;
		}
	}
	
	public void OnArenaBuy (string key)
	{
		Debug.Log ("Buy OnSoccerArenaBuy");
		if (!CheckInternetConnection ()) {
			GuiManager.ShowConnectThenTryAgain (this.gameObject);
			return;
		}

		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview) {
			NetworkChecker.Instance.AskSignIn ();
			return;
		}
		
		StartCoroutine (InAppBuy (key));
	}
	
	public void OnClubBuy ()
	{
		Debug.Log ("Buy Club");
		if (!CheckInternetConnection ()) {
			GuiManager.ShowConnectThenTryAgain (this.gameObject);
			return;
		}

		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview) {
			NetworkChecker.Instance.AskSignIn ();
			return;
		}
		
		StartCoroutine (InAppBuy (InAppProducts.ClubInApp));
	}
	
	public void OnClubEventBuy (string key)
	{
		Debug.Log ("Buy Event "+key);
		if (!CheckInternetConnection ()) {
			GuiManager.ShowConnectThenTryAgain (this.gameObject);
			return;
		}

		if (!Social.localUser.authenticated && !ConfigFile.iOSUnderReview) {
			NetworkChecker.Instance.AskSignIn ();
			return;
		}
		
		StartCoroutine (InAppBuy (key));
	}
	
	void updateButton (string carId)
	{
		if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
			if (!carId.Contains ("DWS_") && !carId.Contains ("dws_"))
				carId = "DWS_" + carId;
		}
		
		CarButton[] carButtons = (CarButton[])FindObjectsOfType (typeof(CarButton));

		for (int i = 0; i < carButtons.Length; i++) {
			string key = carButtons [i].CarId;
			if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
				key = "DWS_" + key;
			}
			
			if (key.ToLower ().Equals (carId.ToLower ())) {
				carButtons [i].setInfo ();
				break;
			}
		}
		
		unlockBackground.SetActive (currentCar.isLocked);
	}

	
	IEnumerator InAppBuy (string key)
	{
		if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
			key = "DWS_" + key;
		}

		GuiManager.ShowConnectingToServer (this.gameObject);
		
		yield return InAppRecieptManager.Instance.StartCoroutine (InAppRecieptManager.Instance.GetConsumable ());

		bool serverOn = EncryptedPlayerPrefs.GetString ("IsServerOn", "true") == "true";
		
		if (!serverOn) {
			GuiManager.ShowServerNotRespondingTryLater (this.gameObject);
			yield break;
		}
		
		isRestoring = false;
		Debug.Log ("Preparing to buy : " + key);
		
#region Android
		if (GoogleInAppManager.Instance != null) {
			
			if (GoogleInAppManager.Instance._products == null || GoogleInAppManager.Instance._products.Count == 0) {
				Debug.Log ("Product list is null or empty");
				GoogleInAppManager.Instance.IH_requestProductData ();
				GuiManager.ShowFetchingData (this.gameObject);
			}
			
			while (GoogleInAppManager.Instance._products == null || GoogleInAppManager.Instance._products.Count == 0) {
				yield return new WaitForSeconds (1.0f);
			}
			
			GuiManager.ShowPreparingToPurchase (this.gameObject);
			GoogleInAppManager.Instance.IH_purchaseProduct (key.ToLower ());
		} else {
			Debug.Log ("SkManager not found");
		}
		yield break;
#endregion
	}
	
	public static void checkUnlockAirportGarage (string key)
	{
		
		for (int i = 0; i < InAppProducts.airplaneGarageCarInApp.Length; i++) {
			string instance = InAppProducts.airplaneGarageCarInApp [i];
			if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
				instance = "dws_" + instance;
			}
			
			if (instance.ToLower ().Equals (key.ToLower ())) {
				PlayerPrefsWrapper.SetInt ("MainmenuAirplane_Unlocked", 1);
				break;
			}
		}
	}
	
	public static void checkUnlockSoccerGarage (string key)
	{
		string instance = InAppProducts.soccerGarageCarInApp;
		if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
			instance = "dws_" + instance;
		}
		
		if (instance.ToLower ().Equals (key.ToLower ())) {
			PlayerPrefsWrapper.SetInt ("MainmenuSoccer_Unlocked", 1);
		}
	}
	
	public void RestoreAnroidInAPs ()
	{
		try {
			if (CheckInternetConnection () && GoogleInAppManager.Instance != null) {
				
				Debug.Log ("Restoring inapps");
				//set default one
				
				for (int j = 0; j < CarInformations.all.Count; j++) {
					CarInformations carInfo = CarInformations.all [j];
					if (InAppProducts.isInApp (carInfo.carID.ToLower ())) {
						string key_isLocked = carInfo.carName + "_locked_status";
						PlayerPrefsWrapper.SetString (key_isLocked, "true");
					}
				}
				
				
				GameObject FirstCar = scrollNextCarButton.GetComponent<scrollerNextButton> ().grid.Selected;
				CarInformations CarInfo = FirstCar.GetComponent<CarInformations> ();
				CarInfo.doUnlocking ();
				ShowLock (CarInfo.isLocked);
				
				string key = CarInfo.carID;
				
				if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
					key = "dws_" + key;
				}
				
				//check if current car inapp reciept exists
				Debug.Log ("Restoring inapps --- going to get purchases");
				if (GoogleInAppManager.Instance._purchases != null) {
					InAppReciepts Reciepts = null;
					
					if (InAppRecieptManager.IsInAppVerificationEnabled) {
						Reciepts = InAppRecieptManager.Instance.GetPurchasedReciepts ();
					}
					for (int i = 0; i < GoogleInAppManager.Instance._purchases.Count; i++) {
						GooglePurchase purchase = GoogleInAppManager.Instance._purchases [i];
						if (!InAppRecieptManager.IsInAppVerificationEnabled && (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Refunded || purchase.purchaseState == GooglePurchase.GooglePurchaseState.Canceled)) {
							continue;
						}

						bool isConsumable = false;
						for (int j = 0; j < InAppProducts._consumablesIdentifiers.Count; j++) {
							string consumableKey = InAppProducts._consumablesIdentifiers [j];
							if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
								consumableKey = "dws_" + consumableKey;
							}
							
							if (consumableKey.Contains (purchase.productId)) {	
								isConsumable = true;
								break;
							}
						}

						if (isConsumable) {
							Debug.Log ("consumales consumed success .... but restoring... ");
							if (InAppRecieptManager.IsInAppVerificationEnabled) {
								InAppReciept item = new InAppReciept ();
								item.ProductID = purchase.productId;
								item.Message = string.Empty;
								item.Reciept = purchase.originalJson;
								Reciepts.Reciepts.Add (item);
							}
							
							isRestoring = true;
							GoogleIAB.consumeProduct (purchase.productId); 
							
						} else if (purchase.productId.ToLower ().Contains ("helmet") || 
						           purchase.productId.ToLower ().Contains (InAppProducts.ClubInApp) || 
						           purchase.productId.ToLower ().Contains (InAppProducts.SoccerArenaInApp) || 
						           purchase.productId.ToLower ().Contains (InAppProducts.Subscription3Months) || 
						           InAppProducts._nonConsumablesDecalCategoriesIdentifiers.Contains (purchase.productId.ToLower ())) {

							//WHEN PRODUCT BOUGHT BUT OFFLINE . .  . WE NEED TO ASSIGN MESSAGE PROPERTY OF INAPPSTATUS TO CAR ......
							//ONE OF THIS CASE HELMET, CLUB, ARENA, DECAL ITEMS
							if (InAppRecieptManager.IsInAppVerificationEnabled) {
								InAppReciept item = Reciepts.Reciepts.Find (x => x.ProductID.Equals (purchase.productId)); 

								if (item == null) {
									item = new InAppReciept ();
									item.ProductID = purchase.productId;
									item.Message = string.Empty;
									item.Reciept = purchase.originalJson;
									Reciepts.Reciepts.Add (item);
								} else {
									item.Message = string.Empty;
									item.Reciept = purchase.originalJson;
									item.Status = 0;
								}
							}
							
						} else {
							Debug.Log ("CarInformations -- section");
							for (int j = 0; j < CarInformations.all.Count; j++) {
								CarInformations carInfo = CarInformations.all [j];
								
								string carInAppKey = carInfo.carID;
								
								if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
									carInAppKey = "DWS_" + carInAppKey;
								}
								
								if (carInAppKey.ToLower ().Equals (purchase.productId)
									&& purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
	
									string key_isLocked = carInfo.carName + "_locked_status";
									
									if (InAppRecieptManager.IsInAppVerificationEnabled) {
										InAppReciept item = Reciepts.Reciepts.Find (x => x.ProductID.Equals (purchase.productId));
										if (item == null) {
											item = new InAppReciept ();
											item.ProductID = purchase.productId;
											item.Message = string.Empty;
											item.Reciept = purchase.originalJson;
											Reciepts.Reciepts.Add (item);
										} else {
											item.Message = string.Empty;
											if (item.Reciept != purchase.originalJson) {
												item.Reciept = purchase.originalJson;
												//Mainatain Status incase of JSON changes
												item.Status = 0;
											}
										}
										
										//Check if its local most purchased car AND verified reciept, AND its NOT Claimed yet, then show gift button
										if (key.ToLower ().Equals (purchase.productId) && item.Status == 3) {
											int isClaimed = PlayerPrefsWrapper.GetInt (CarInfo.carID + "_Claim", 0);
											if (isClaimed == 0) {
												GiftButton.SetActive (true);
											}
										}
									}
									
									PlayerPrefsWrapper.Save ();
									
									if (key.ToLower ().Equals (purchase.productId)) {
										string model_car = CarInformations.all [j].GetCarName ();
										PlayerPrefsWrapper.SetString ("car_body_model", model_car);
									}
									
									CarInfo.doUnlocking ();
									ShowLock (CarInfo.isLocked);
									break;
								}else if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Refunded || purchase.purchaseState == GooglePurchase.GooglePurchaseState.Canceled) {
									if (InAppRecieptManager.IsInAppVerificationEnabled) {
										
										InAppReciept item = Reciepts.Reciepts.Find (x => x.ProductID.Equals (purchase.productId)); 
										if (item != null) {
											item.Message = "Canceled Or Refunded";
											item.Reciept = purchase.originalJson;
											item.Status = 0;
										}
									}
								}
							}
							Debug.Log ("CarInformations -- section finished");
						}
						
						
					}
					
					if (InAppRecieptManager.IsInAppVerificationEnabled) {
						InAppRecieptManager.Instance.SavePurchasedReciepts (Reciepts);
					}
				}
			}
		} catch (Exception ex) {
			Debug.LogException (ex);
		}
		if (InAppRecieptManager.IsInAppVerificationEnabled) {
			InAppRecieptManager.setListOfProductsCompletedDelegate (new InAppRecieptManager.ListOfProductsCompleted (OnListOfProductsComepleted));
			InAppRecieptManager.Instance.StartCoroutine (InAppRecieptManager.Instance.GetListOfCars ());
		}
		Debug.Log ("Restoring inapps -- finished");
	}
	
	float lastUnlockCarsTime = -1;
	
	void UnlockCarsAndroid ()
	{
		//For no repetitions
		if (Time.time - lastUnlockCarsTime < 1.0f) {
			Debug.Log ("============Time.time - lastUnlockCarsTime < 1f===========");
			return;
		}
		lastUnlockCarsTime = Time.time;
		//end no repetitions
		
		if (!NetworkChecker.IsGarage (Application.loadedLevelName)) {
			Debug.Log ("UnlockCarsAndroid returning... bcz scene is : " + Application.loadedLevelName);
			return;
		}
		
		InAppReciepts Reciepts = InAppRecieptManager.Instance.GetVerifiedReciepts ();
		
		for (int j = 0; j < CarInformations.all.Count; j++) {
			CarInformations carInfo = CarInformations.all [j];
			
			if (InAppProducts.isInApp (carInfo.carID.ToLower ())) {
				string key_isLocked = carInfo.carName + "_locked_status";
				PlayerPrefsWrapper.SetString (key_isLocked, "true");
			}
		}
		
		GameObject FirstCar = scrollNextCarButton.GetComponent<scrollerNextButton> ().grid.Selected;
		CarInformations CarInfo = FirstCar.GetComponent<CarInformations> ();
		CarInfo.doUnlocking (); //Set default 
		ShowLock (CarInfo.isLocked);	
		
		string key = CarInfo.carID;
		
		if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
			key = "dws_" + key;
		}
		
		
		//for airport garage
		PlayerPrefsWrapper.SetInt ("BurjAlArab_Garage_Unlocked", 0);
		Debug.Log ("Resetting burjalarab to 0");
		PlayerPrefsWrapper.SetInt ("MainmenuAirplane_Unlocked", 0);
		Debug.Log ("Resetting MainmenuAirplane_Unlocked to 0");
		PlayerPrefsWrapper.SetInt ("MainmenuSoccer_Unlocked", 0);
		Debug.Log ("Resetting MainmenuSoccer_Unlocked to 0");
		
		
		if (Reciepts != null) {
			
			string burjALAraBkey = InAppProducts.burjAlArabGarageCarInApp;
			if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
				burjALAraBkey = "dws_" + burjALAraBkey;
			}
			for (int i = 0; i < Reciepts.Reciepts.Count; i++) {
				InAppReciept reciept = Reciepts.Reciepts [i];
				
				//for burj al arab garage
				if (string.Equals (burjALAraBkey, reciept.ProductID, StringComparison.OrdinalIgnoreCase)) {
					Debug.Log ("Resetting burjalarab to 1");
					PlayerPrefsWrapper.SetInt ("BurjAlArab_Garage_Unlocked", 1);
				}
				//end burj al arab condition
				checkUnlockAirportGarage (reciept.ProductID);
				checkUnlockSoccerGarage (reciept.ProductID);
				
				for (int j = 0; j < CarInformations.all.Count; j++) {
					CarInformations carInfo = CarInformations.all [j];
					
					string carInAppKey = carInfo.carID;
					if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
						carInAppKey = "dws_" + carInAppKey;
					}
					
					if (string.Equals (carInAppKey, reciept.ProductID, StringComparison.OrdinalIgnoreCase)) {
						string key_isLocked = carInfo.carName + "_locked_status";
						PlayerPrefsWrapper.SetString (key_isLocked, "false");
						
						if (string.Equals (key, reciept.ProductID, StringComparison.OrdinalIgnoreCase)) {
							string model_car = carInfo.GetCarName ();
							PlayerPrefsWrapper.SetString ("car_body_model", model_car);
							
							//Check if its local most purchased car AND verified reciept, AND its NOT Claimed yet, then show gift button
							if (reciept.Status == 3) {
								int isClaimed = PlayerPrefsWrapper.GetInt (CarInfo.carID + "_Claim", 0);
								if (isClaimed == 0) {
									GiftButton.SetActive (true);
								}
							}
						}
						
						updateButton (reciept.ProductID);
						break;
					}
				}
			}
			CarInfo.doUnlocking ();
			ShowLock (CarInfo.isLocked);
			PlayerPrefsWrapper.Save ();
		}
	}
	

	
	
	void purchaseSucceededEvent (GooglePurchase purchase)
	{
#region Google play
		GuiManager.DestroyLastProgress ();
		Debug.Log ("purchaseSucceededEvent: " + purchase.ToString ());
		
		string burjALAraBkey = InAppProducts.burjAlArabGarageCarInApp;
		if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
			burjALAraBkey = "dws_" + burjALAraBkey;
		}


		bool isConsumable = false;
		for (int j = 0; j < InAppProducts._consumablesIdentifiers.Count; j++) {
			string consumableKey = InAppProducts._consumablesIdentifiers [j];
			if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
				consumableKey = "dws_" + consumableKey;
			}
		
			if (consumableKey.Contains (purchase.productId)) {	
				isConsumable = true;
				break;
			}
		}


		if (isConsumable) {
			isRestoring = false;
			
			//First Make a reciept
			if (InAppRecieptManager.IsInAppVerificationEnabled) {
				InAppReciepts Reciepts = InAppRecieptManager.Instance.GetPurchasedReciepts ();
				InAppReciept item = new InAppReciept ();
				item.ProductID = purchase.productId;
				item.Message = string.Empty;
				item.Reciept = purchase.originalJson;
				Reciepts.Reciepts.Add (item);
				InAppRecieptManager.Instance.SavePurchasedReciepts (Reciepts);
				
				InAppRecieptManager.setVerficationCompletedDelegate (new InAppRecieptManager.VerficationCompleted (OnVerficationComepleted));
				InAppRecieptManager.Instance.StartCoroutine (InAppRecieptManager.Instance.VerifyRecieptsToServer ());
			}
			
			GoogleIAB.consumeProduct (purchase.productId); 
			
		}
		else if (purchase.productId.ToLower ().Contains (InAppProducts.ClubInApp) || 
		         purchase.productId.ToLower ().Contains (InAppProducts.SoccerArenaInApp) ||
		         purchase.productId.ToLower ().Contains (InAppProducts.Subscription3Months)) {

			PurchaseProduct (purchase.productId, purchase.originalJson);
		}
		else if (purchase.productId.ToLower ().Contains ("helmet")) {
			string key_isLocked = purchase.productId.ToLower () + "_locked_status";
			
			key_isLocked = key_isLocked.Replace ("dws_", string.Empty);
			
			if (CheckInternetConnection () && NetworkChecker.EnableOfflineHack) {
				PlayerPrefsWrapper.SetString (key_isLocked, "false");
				if (AvatarMarket.instance != null) {
					AvatarMarket.instance.UpdateMarket ();
				}
			}
			
			PurchaseProduct (purchase.productId, purchase.originalJson);
		} else if (InAppProducts._nonConsumablesDecalCategoriesIdentifiers.Contains (purchase.productId.ToLower ())) {
			PlayerPrefsWrapper.SetInt (purchase.productId.ToLower (), 1);
			PurchaseProduct (purchase.productId, purchase.originalJson);
		} else {
			CarInformations[] all_cars = (CarInformations[])FindObjectsOfType (typeof(CarInformations));
			
			GameObject FirstCar = scrollNextCarButton.GetComponent<scrollerNextButton> ().grid.Selected;
			CarInformations CarInfo = FirstCar.GetComponent<CarInformations> ();
			
			for (int j = 0; j < all_cars.Length; j++) {
				
				string car_id = all_cars [j].carID.ToLower ();
				if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
					car_id = "dws_" + car_id;
				}
				
				if (car_id.Equals (purchase.productId)) {
					if (CheckInternetConnection () && NetworkChecker.EnableOfflineHack) {
						
						string key_isLocked = all_cars [j].carName + "_locked_status";
						PlayerPrefsWrapper.SetString (key_isLocked, "false");
						// for burj al-arab garage
						if (string.Equals (burjALAraBkey, purchase.productId, StringComparison.OrdinalIgnoreCase)) {
							PlayerPrefsWrapper.SetInt ("BurjAlArab_Garage_Unlocked", 1);
						}
						
						checkUnlockAirportGarage (purchase.productId);
						checkUnlockSoccerGarage (purchase.productId);
						//generall car
						if (CarInfo.carID.ToLower ().Equals (purchase.productId)) {
							string model_car = all_cars [j].GetCarName ();
							PlayerPrefsWrapper.SetString ("car_body_model", model_car);
							
							CarInfo.doUnlocking ();
							ShowLock (CarInfo.isLocked);
							
							updateButton (purchase.productId);
						}
						
					}
					
					lastCarKey = purchase.productId;
					PurchaseProduct (purchase.productId, purchase.originalJson);
					break;
				}
			}	
			
			
			
		}
#endregion
	}

	private void PurchaseProduct(string productId, string purchaseReciept)
	{
		InAppReciepts Reciepts = InAppRecieptManager.Instance.GetPurchasedReciepts ();
		if (InAppRecieptManager.IsInAppVerificationEnabled) {
			InAppReciept item = Reciepts.Reciepts.Find (x => x.ProductID.Equals (productId));
			
			if (item == null) {
				item = new InAppReciept ();
				item.ProductID = productId;
				item.Message = string.Empty;
				item.Reciept = purchaseReciept;
				Reciepts.Reciepts.Add (item);
			} else {
				item.Message = string.Empty;
				item.Reciept = purchaseReciept;
				item.Status = 0;
			}
			InAppRecieptManager.Instance.SavePurchasedReciepts (Reciepts);
			
			InAppRecieptManager.setVerficationCompletedDelegate (new InAppRecieptManager.VerficationCompleted (OnVerficationComepleted));
			InAppRecieptManager.Instance.StartCoroutine (InAppRecieptManager.Instance.VerifyRecieptsToServer ());
		}
		
		if (NetworkChecker.EnableOfflineHack) {
			GuiManager.ShowPurchaseSuccessful (this.gameObject, "OnPurchaseSuccessOk");
		} else {
			GuiManager.ShowAntiOfflineHackPurchaseMsg (this.gameObject);
		}

		PlayerPrefsWrapper.Save ();
	}
	
	private void OnPurchaseSuccessOk ()
	{
		
		string burjALAraBkey = InAppProducts.burjAlArabGarageCarInApp;

		if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
			burjALAraBkey = "DWS_" + burjALAraBkey;
		}

		if (!string.IsNullOrEmpty (lastCarKey) && lastCarKey.ToLower ().Equals (burjALAraBkey.ToLower ())) {
			if ((PlayerPrefsWrapper.GetInt ("BurjAlArab_Garage_Unlocked", 0) == 1)) {
				lastCarKey = string.Empty;
				PlayerPrefsWrapper.SetString ("Last_Garage", "MainMenuBurjAlArab");
				
				if (Application.loadedLevelName != "MainMenuBurjAlArab") {
					ProgressLoadingLevel.loadLevel ("MainMenuBurjAlArab", false);
				}
			}
		}
		//for airport garage
		for (int i = 0; i < InAppProducts.airplaneGarageCarInApp.Length; i++) {
			string airportKey = InAppProducts.airplaneGarageCarInApp [i];

			if (GameConfig.bundleIdentifier == "com.norvotor.driftwars")
				airportKey = "DWS_" + airportKey;

			if (!string.IsNullOrEmpty (lastCarKey) && lastCarKey.ToLower ().Equals (airportKey.ToLower ())) {
				if ((PlayerPrefsWrapper.GetInt ("MainmenuAirplane_Unlocked", 0) == 1)) {
					lastCarKey = string.Empty;
					PlayerPrefsWrapper.SetString ("Last_Garage", "MainmenuAirplane");
					if (Application.loadedLevelName != "MainmenuAirplane") {
						ProgressLoadingLevel.loadLevel ("MainmenuAirplane", false);
					}
					break;
				}
			}
		}
		//end airport garage
		
		string socarGarageKey = InAppProducts.soccerGarageCarInApp;
		if (GameConfig.bundleIdentifier == "com.norvotor.driftwars") {
			socarGarageKey = "DWS_" + socarGarageKey;
		}
		
		if (!string.IsNullOrEmpty (lastCarKey) && lastCarKey.ToLower ().Equals (socarGarageKey.ToLower ())) {
			if ((PlayerPrefsWrapper.GetInt ("MainmenuSoccer_Unlocked", 0) == 1)) {
				lastCarKey = string.Empty;
				PlayerPrefsWrapper.SetString ("Last_Garage", "MainmenuSoccer");
				if (Application.loadedLevelName != "MainmenuSoccer") {
					ProgressLoadingLevel.loadLevel ("MainmenuSoccer", false);
				}
				
			}
		}
		
	}
	
	public void UnlockCar ()
	{
		
		
		GameObject FirstCar = scrollNextCarButton.GetComponent<scrollerNextButton> ().grid.Selected;
		
		CarInformations CarInfo = FirstCar.GetComponent<CarInformations> ();
		
		string key = CarInfo.carName + "_locked_status";
		PlayerPrefsWrapper.SetString (key, "false");
		
		string model_car = CarInfo.GetCarName ();
		
		PlayerPrefsWrapper.SetString ("car_body_model", model_car);
		ShowLock (CarInfo.isLocked);
		updateButton (CarInfo.carID.ToLower ());
		
		GameObject obj = GuiManager.ShowCongratulationsYouUnlocked (CarInfo.carName);
		GuiManager.SetGui (obj, string.Empty);
		
		GameData.Upload (OnUploadSuccess, null);
		
		VideoCarsButton.UnlockCar (CarInfo.carID);
	}
	
	void OnUploadSuccess ()
	{
		GetCarsFromServer ();
	}
	
	private void AddNos (int nosValue)
	{
		int nos = PlayerPrefsWrapper.GetInt ("NOS", 0);
		nos += nosValue;
		PlayerPrefsWrapper.SetInt ("NOS", nos);
		
		BuyNos[] nosbtn = FindObjectsOfType<BuyNos>();
		foreach (BuyNos n in nosbtn) {
			n.UpdateLabel ();
		}
	}
	
	//helmet purchased . . . .
	private void AddHelmet (string helmetId)
	{
		string key_isLocked = helmetId + "_locked_status";
		PlayerPrefsWrapper.SetString (key_isLocked, "false");
		PlayerPrefsWrapper.Save ();
		
		if (AvatarMarket.instance != null) {
			AvatarMarket.instance.UpdateMarket ();
		}
	}
	
	//suit purchased
	private void AddSuit (string suitId)
	{}
	
	
	private void AddSmoke (int smokeValue)
	{
		int smoke = PlayerPrefsWrapper.GetInt ("SMOKE", 0);
		smoke += smokeValue;
		PlayerPrefsWrapper.SetInt ("SMOKE", smoke);
		
		BuySmoke nosbtn = (BuySmoke)FindObjectOfType (typeof(BuySmoke));
		
		if (nosbtn != null) {
			nosbtn.UpdateLabel ();
		}
	}
	
	private void AddEffect (int effectValue)
	{
		int smoke = PlayerPrefsWrapper.GetInt ("EFFECT");
		smoke += effectValue;
		PlayerPrefsWrapper.SetInt ("EFFECT", smoke);
		
		BuyEffect buyEffectBtn = (BuyEffect)FindObjectOfType (typeof(BuyEffect));
		
		if (buyEffectBtn != null) {
			buyEffectBtn.UpdateLabel ();
		}
	}
	
	public void RestoreInApps ()
	{}
	
	static List<CameraState> allCamerasStates;
	
	public void disableClicks ()
	{
		allCamerasStates.Clear ();
		
		UICamera[] allCameras = (UICamera[])FindObjectsOfType (typeof(UICamera));
		if (allCameras.Length > 0) {
			foreach (UICamera c in allCameras) {
				CameraState cs = new CameraState ();
				cs.camera = c;
				cs.state = c.enabled;
				
				allCamerasStates.Add (cs);
				c.enabled = false;
			}
		}
	}
	
	public void enableClicks ()
	{
		foreach (CameraState cs in allCamerasStates) {
			cs.camera.enabled = cs.state;
		}
		
		allCamerasStates.Clear ();
	}
	
	public void ShowLock (bool flag)
	{
		unlockBackground.SetActive (flag);
		
		if (flag) {
			cameraRotate.focuserObject.DisableFocus ();
		} else {
			cameraRotate.focuserObject.EnableFocus ();
		}
		
		if (si == null) {
			si = UIButtonSendMessageToGridSelected.Instance;
		}
		
		if (si != null && currentCar != null) {
			si.OnSelectItem (currentCar.gameObject);
		}
	}
	
	void ShowInfo ()
	{
		GameObject obj = (GameObject)Instantiate (infoPage);
		obj.name = infoPage.name;
		GuiManager.SetGui (obj, string.Empty);
	}
	
	void ShowGarageInfo ()
	{
		GameObject obj = (GameObject)Instantiate (garageInfoPage);
		obj.name = garageInfoPage.name;
		GuiManager.SetGui (obj, string.Empty);
	}
	
	void ShowAirplaneInfo ()
	{
		GameObject obj = (GameObject)Instantiate (airplaneInfoPage);
		obj.name = airplaneInfoPage.name;
		GuiManager.SetGui (obj, string.Empty);
	}
	
	void ShowSoccerInfo ()
	{
		GameObject obj = (GameObject)Instantiate (soccerInfoPage);
		obj.name = soccerInfoPage.name;
		GuiManager.SetGui (obj, string.Empty);
	}
	
	
	public bool CheckInternetConnection ()
	{
		if (iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaWiFiNetwork ||
		    iPhoneSettings.internetReachability == iPhoneNetworkReachability.ReachableViaCarrierDataNetwork) {
			return true;
		}
		return false;
	}

	bool isRestoring = false;

	void consumePurchaseSucceededEvent (GooglePurchase purchase)
	{
		if (isRestoring) {
			Debug.Log ("Consume callback while restoring .... Do nothing");
			return;
		}

		GuiManager.DestroyLastProgress ();
		Debug.Log ("Consumables purchase consumed success .... ");

		GuiManager.ShowPurchaseSuccessful (this.gameObject, string.Empty);
		
		PlayerPrefsWrapper.Save ();
		
		
	}
	
	void consumePurchaseFailedEvent (string error)
	{
		GuiManager.DestroyLastProgress ();
		Debug.Log ("consumePurchaseFailedEvent: " + error);
		GuiManager.ShowConsumedPurchaseFailed (this.gameObject, error);
	}
	
	private class CameraState
	{
		public bool state;
		public UICamera camera;
	}
}
