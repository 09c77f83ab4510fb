/*
 * Shows a garage icon whose unlock state is an int flag in PlayerPrefsWrapper under prefs, read in
 * Start and re-read after each in-app verification event. Clicking an unlocked garage loads its
 * level. Clicking a locked one cycles through the cars list, selecting each car in a shared grid
 * and enabling or disabling the focus area from that car's stored locked status. The grid and
 * focus area are static and resolved lazily, so all icons share them. Press and drag raise
 * CameraRotate.DisableRotating to a minimum value.
 */
using UnityEngine;

public class GarageCarIcon : MonoBehaviour
{
	public UITextureDynamic icon;
    public string level;
    public string prefs;
    public bool isFree = false;
    public string[] cars;
    public GameObject buyButton;
    private int currentcar;
    private int unlocked;
    private static DrawFocuseArea focusArea;
    private bool isLocked;
    private Color32 grayColor = new Color32(255, 255, 255, 255);
    private static UIGridSelected grid = null;
    // Use this for initialization
    void Start ()
	{
		// Free garages write the flag before it is read, so they always start unlocked.
		if (isFree) PlayerPrefsWrapper.SetInt(prefs, 1);

        unlocked = PlayerPrefsWrapper.GetInt(prefs, 0);
        if (unlocked == 0) DisableButton();
        else EnableButton();

        // This subscription is paired with the removal in OnDestroy, so destroyed icons stop
        // receiving the event.
        ToggleUnlockButton.OnInAppVerificationComplete += OnVerificationComplete;
    }

    void OnDestroy()
    {
        ToggleUnlockButton.OnInAppVerificationComplete -= OnVerificationComplete;
    }

    public void EnableButton()
    {
        icon.TextureColor = Color.white;
        if (buyButton) buyButton.SetActive(false);
    }

    public void DisableButton()
    {
        icon.TextureColor = grayColor;
        if (buyButton) buyButton.SetActive(true);
    }

	void OnPress (bool pressed)
	{
		if (pressed)
		{   
			CameraRotate upFeature = CameraRotate.instance;
			if (upFeature == null)
			{
				upFeature = FindObjectOfType(typeof(CameraRotate)) as CameraRotate;   
			}
			if (upFeature == null) return;


			// Only raises the value, to at least 0.2 on press and 0.1 on drag; larger values are
			// kept.
			if (upFeature.DisableRotating < 0.2f) upFeature.DisableRotating = 0.2f;
		}
	}

	void OnDrag(Vector2 delta)
	{
		CameraRotate upFeature = CameraRotate.instance;
		if (upFeature == null)
		{
			upFeature = FindObjectOfType(typeof(CameraRotate)) as CameraRotate;   
		}
		if (upFeature == null) return;

		if (upFeature.DisableRotating < 0.1f) upFeature.DisableRotating = 0.1f;
	}

	void OnClick()
	{
        Debug.Log("GarageCarIcon onClick NetworkChecker.sceneToLoad: " + NetworkChecker.sceneToLoad + " -- level: " + this.level);

        if (unlocked==0)
		{
            Debug.Log("garage is locked");
            if (cars != null && cars.Length > 0)
            {
                // Wraps the index, so with 3 cars successive clicks select cars 0, 1, 2, 0, and so
                // on.
                if (currentcar >= cars.Length) currentcar = 0;

                this.selectCar(cars[currentcar]);
                currentcar++;
            }
		}
		else
		{
            // Skips the load when this level is already the pending scene, so repeated clicks
            // don't start it again.
            if (NetworkChecker.sceneToLoad != this.level) {
                NetworkChecker.sceneToLoad = this.level;
                ProgressLoadingLevel.loadLevel(this.level, false);
            }

		}
	}


    private void OnVerificationComplete()
    {
        // Reads the stored flag instead of the cached field. It can set unlocked to 1 but never
        // resets it to 0.
        if (PlayerPrefsWrapper.GetInt(prefs, 0) == 1)
        {
            EnableButton();
            unlocked = 1;
        } else {
            DisableButton();
        }
    }

    void selectCar(string carId)
    {

        if (grid == null)
        {
            // getCarInfo logs an error and returns null until this static grid is set.
            grid = RewardsChecker.instance.carsGrid;
        }

        CarInformations carInfo = getCarInfo(carId);
        if (carInfo == null) return;

        string lockedStatusKey = carInfo.carName + "_locked_status";
        // A missing key defaults to "true", so a car without a stored status counts as locked.
        isLocked = PlayerPrefsWrapper.GetString(lockedStatusKey, "true") == "true";
        if (isLocked)
            icon.TextureColor = grayColor;
        else
            icon.TextureColor = Color.white;

        if (carInfo != null)
        {
            string carWasUnlocked = PlayerPrefsWrapper.GetString(lockedStatusKey, "true");

            if (focusArea == null)
            {
                focusArea = FindObjectOfType(typeof(DrawFocuseArea)) as DrawFocuseArea;
            }
            // Locked cars disable the focus area and unlocked cars enable it.
            if (carWasUnlocked.Equals("true") && focusArea != null)
            {
                focusArea.DisableFocus();
            }
            else if (focusArea != null)
            {
                focusArea.EnableFocus();
            }

            if (carInfo.gameObject != grid.Selected)
            {
                grid.Selected = carInfo.gameObject;
            }
        }
    }

    public CarInformations getCarInfo(string carId)
    {
        if (grid == null)
        {
            Debug.LogError("grid is null");
            return null;
        }

        if (grid.nodesParent == null)
        {
            Debug.LogError("grid.nodesParent is null");
            return null;
        }

        // The sorted child list is built on demand the first time it is empty.
        if (grid.SortedChilds.Count == 0)
        {
            grid.CalculatedSorted();
        }

        for (int i = 0; i < grid.SortedChilds.Count; i++)
        {
            if (grid.SortedChilds[i] == null) continue;

            GameObject iChild = grid.SortedChilds[i].gameObject;

            CarInformations carInfo = iChild.GetComponent<CarInformations>();
            // The match ignores case and the first matching car wins. Null entries are skipped.
            if (carInfo.carID.ToLower() == carId.ToLower())
            {
                return carInfo;
            }
        }
        return null;
    }


    public void OnBuy()
    {
        // Runs the click logic first, so a locked garage also advances its car selection before
        // the purchase starts.
        OnClick();
        ToggleUnlockButton.Instance.OnBuy();
    }

}
