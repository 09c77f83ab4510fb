/*
 * Builds the car selection menu. Start instantiates the car prefab under this object and gives
 * each CarInformations the unlock button and the GUI objects to hide. It then removes cars whose
 * IDs appear in the encrypted HideCars list, which defaults to the cars marked defaultHidden. The
 * selection camera stays inactive from Awake until this is done. SelectNewCarAvailable selects the
 * first ID in NewCars and calls PlayCarAnim, which attaches a delivery figure and an arrival clip
 * chosen by scene name. RemoveDeliveryMan strips those figures again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class InstantiateCars : MonoBehaviour {

	public static InstantiateCars Instance = null;
	public GameObject Prefab;
	public UIGridSelected camera;
	public ToggleUnlockButton unlockButton;
	public GameObject[] HideGuiObjects;
	
	public AnimationClip animClip;
	public AnimationClip animClipBurjAlArab;

	private string defaultHiddenCarsAndroid = string.Empty;
	private string defaultHiddenCars = string.Empty;

	private void Awake(){
		Instance = this;
		// It is reactivated at the end of Start, after nodesParent is set and hidden cars are
		// removed.
		camera.gameObject.SetActive(false);
	}

	// Use this for initialization
	void Start () {

		defaultHiddenCars = defaultHiddenCarsAndroid;
		
		GameObject instance = Instantiate(Prefab) as GameObject;
		instance.transform.parent = transform;
		instance.name = Prefab.name;

		camera.nodesParent = instance;

		CarInformations[] allocatedCars = instance.GetComponentsInChildren<CarInformations>();

		CarInformations.UnlockButton = unlockButton;

		for(int i=0; i < allocatedCars.Length; i++)
		{
			allocatedCars[i].HideGuiObjectsIfLocked = HideGuiObjects;
			if(allocatedCars[i].defaultHidden)
			{
				// Each hidden ID is followed by a comma, so IDs a and b give "a,b,".
				defaultHiddenCars = defaultHiddenCars + allocatedCars[i].carID + ",";
			}
		}

		if(!string.IsNullOrEmpty(defaultHiddenCars))
		{
			// Drops the last character, which is the trailing comma left by the loop.
			defaultHiddenCars = defaultHiddenCars.Substring(0, defaultHiddenCars.Length - 1);
			Debug.Log("defaultHiddenCars : "+defaultHiddenCars);
		}
		
		string hidden_cars = EncryptedPlayerPrefs.GetString("HideCars", defaultHiddenCars);
		Debug.Log("Hide cars : "+hidden_cars);
		if(!string.IsNullOrEmpty(hidden_cars))
		{
			string[] cars = hidden_cars.Split(new char[]{','});
			// Trimming lets a stored list like "a, b" match the IDs exactly.
			cars = cars.Select(x => x.Trim()).ToArray();

			List<string> valueList = new List<string>(cars);

			for(int i=0; i < allocatedCars.Length; i++)
			{
				if(valueList.Contains(allocatedCars[i].carID))
				{
					Destroy(allocatedCars[i].carInstance);
					// The node is removed at once, not at frame end, so it is already gone when
					// the camera is reactivated.
					DestroyImmediate(allocatedCars[i].gameObject);
				}
			}
		}

		camera.gameObject.SetActive(true);
	}

	public void SelectNewCarAvailable()
	{
		CarInformations[] allocatedCars = camera.nodesParent.GetComponentsInChildren<CarInformations>();
		string new_cars = EncryptedPlayerPrefs.GetString("NewCars", string.Empty);

		if(!string.IsNullOrEmpty(new_cars))
		{
			Debug.Log("New cars available : "+new_cars);

			string[] cars = new_cars.Split(new char[]{','});
			cars = cars.Select(x => x.Trim()).ToArray();

			for(int i=0; i < allocatedCars.Length; i++)
			{
				// Every car is unselected first, so afterwards only the matching car is selected.
				allocatedCars[i].SendMessage("OnUnSelectItem", SendMessageOptions.DontRequireReceiver);

				// Only the first ID in the list is used. NewCars is then cleared, so a later call
				// does nothing until new cars are stored again.
				if(allocatedCars[i].carID.Equals(cars[0]))
				{
					camera.ForceSelected(allocatedCars[i].gameObject);
					PlayCarAnim(allocatedCars[i].carInstance);
					EncryptedPlayerPrefs.SetString("NewCars", string.Empty);
				}
			}
		}
	}

	public void RemoveDeliveryMan(GameObject selectedCar)
	{
		if(selectedCar == null)
		{
			return;
		}
		string deliveryman = "DeliveryMan";
		// The Burj Al Arab menu uses a helicopter figure instead of the delivery man, the same
		// choice PlayCarAnim makes.
		if(Application.loadedLevelName.Equals("MainMenuBurjAlArab"))
		{
			deliveryman = "DeliveryHelicopter";
		}
		GameObject man = utiles.findChildByName(selectedCar, deliveryman, false);
		if(man != null)
		{
			Destroy(man);
		}

		GameObject stand = utiles.findChildByName(selectedCar, "DeliveryStand", false);
		if(stand != null)
		{
			Destroy(stand);
		}
	}

	public void PlayCarAnim(GameObject car)
	{
		Debug.Log("play car animation");

		// The airplane menu gets no figure, no driver animation and no clip.
		if(Application.loadedLevelName.Equals("MainmenuAirplane"))
		{
			return;
		}

		GameObject seat = utiles.findChildByName(car, "RacerSeatPosition", false);
		
		if(seat){
			string deliveryman ="DeliveryMan";
			if(Application.loadedLevelName.Equals("MainMenuBurjAlArab"))
			{
				deliveryman = "DeliveryHelicopter";
			}
			// If no resource has this name, the figure and stand are skipped, but the animation
			// below still plays.
			GameObject man = Resources.Load(deliveryman) as GameObject;
			
			if(man){
				GameObject instance = Instantiate(man) as GameObject;
				instance.name = deliveryman;
				instance.transform.parent = seat.transform;
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localRotation = Quaternion.identity;
				instance.transform.localScale = Vector3.one;
				
				if(Application.loadedLevelName.Equals("MainMenuBurjAlArab"))
				{
					GameObject stand = Resources.Load("DeliveryStand") as GameObject;
					if(stand){
						GameObject standInstance = Instantiate(stand) as GameObject;
						standInstance.name = "DeliveryStand";
						
						// The stand goes under the seat's StandAdjust child when there is one,
						// otherwise under the seat itself.
						GameObject standAdjust = utiles.findChildByName(seat, "StandAdjust", false);
						if(standAdjust != null)
						{
							standInstance.transform.parent = standAdjust.transform;
						}
						else
						{
							standInstance.transform.parent = seat.transform;
						}
						standInstance.transform.localPosition = Vector3.zero;
						standInstance.transform.localRotation = Quaternion.identity;
						standInstance.transform.localScale = Vector3.one;
					}
				}
			}
		}
			// Auto play animation
		PlayDriverAnim playDriverAnim = car.GetComponent<PlayDriverAnim>();

			if(playDriverAnim == null)
			{
				car.AddComponent<PlayDriverAnim>();
			}

		// An existing Animation component replays its default clip. Otherwise a new one is added,
		// with this scene's clip under a fixed name.
		Animation carAnimation = car.GetComponent<Animation>();

		if(carAnimation != null)
		{
			carAnimation.Play();
		}
		else
		{
			Animation anim = car.AddComponent<Animation>();
			if(Application.loadedLevelName.Equals("MainMenuBurjAlArab"))
			{
				anim.AddClip(animClipBurjAlArab, "New Car Burj");
				anim.Play("New Car Burj");
			}
			else
			{
				anim.AddClip(animClip, "New Car");
				anim.Play("New Car");
			}
		}
		}
	}
