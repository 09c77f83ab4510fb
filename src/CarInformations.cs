/*
 * Describes one selectable car and manages the single model shown in the garage. Each instance
 * stays in the static all list while it is alive. Lock state lives in player prefs under carName +
 * "_locked_status", and only "false" means unlocked. Selecting a car runs
 * checkifLoadingIsRequired, which loads the model from Resources, replaces the shared garageCar,
 * finds its body mesh, links number plates, reapplies saved projector data and records an unlocked
 * choice under "car_body_model". GetSelectedCarID and GetSelectedCar read that key back to find
 * the matching car.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CarInformations : MonoBehaviour
{
    public string carID;
    public int IconIndex = 0;
    public string coloredName;
    public string carName;
    //  We hawe 2 sets of models, and switch between models according to the device capability.
    [NonSerialized]
    public GameObject carModelHI;
    [NonSerialized]
    public GameObject carModelLOW;
    public GameObject bodyMesh;
    // In startup time, load the devoce-corresponding resource here.
    public string carModelHIAsset;
    public string carModelLOWAsset;
    public int handling;
    public int topSpeed;
    public int acceleration;
    /// <summary>
    /// Cached lock flag, refreshed from the same pref by doUnlocking and by the loading coroutine;
    /// the unlocked property reads the pref directly instead.
    /// </summary>
    [HideInInspector]
    public bool isLocked = true;

    public bool unlockAtStart;
    public bool defaultHidden;

    public int bodyMaterialIndex = 0;

    public bool rewardCar;

    public bool burjArabCar;
    public bool airplaneGarageCar;
    public bool soccerGarageCar;
    public bool InterstellarGarageCar;

    /// <summary>
    /// Ordered list that NextBodyTexture cycles through, wrapping from the last entry back to the
    /// first.
    /// </summary>
    public string[] allBodyTexturesNames;

    private Texture2D[] allBodyTextures;

    private Shader orginalShader;

    private string carBodyTexture;

    public Vector3 pos;
    public Quaternion rot;
    public Vector3 scale;

    public string bodyMeshName;

    public Vector3[] tirePos;
    public Quaternion[] tireRot;
    public Vector3[] tireScale;


    void Awake()
    {
        // Awake adds and OnDestroy removes, so all holds only instances that have not been
        // destroyed.
        all.Add(this);
    }

    void OnDestroy()
    {
        all.Remove(this);
    }

    /// <summary>
    /// Shared by every car and looked up lazily with FindObjectOfType in Start or doUnlocking.
    /// </summary>
    public static ToggleUnlockButton UnlockButton;
    /// <summary>
    /// A missing pref defaults to "true", which counts as locked; only the exact string "false"
    /// unlocks.
    /// </summary>
    public bool unlocked
    {
        get
        {
            string carLockString = carName + "_locked_status";
            string test = PlayerPrefsWrapper.GetString(carLockString, "true");


            if (test == "false")
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// The one garage model spawned for all cars; loading another one destroys this one first.
    /// garageCarId holds the GetCarName of the last selected car.
    /// </summary>
    public static GameObject garageCar = null;
    public static string garageCarId = null;

    public GameObject carInstance;


    public GameObject[] HideGuiObjectsIfLocked;

    public object Data;

    [Serializable]
    public class DefaultCarColor {
        public string primaryColor, secondaryColor;
    }
    public DefaultCarColor[] defaultColors;

    /// <summary>
    /// Palette keys last applied by SetPrimaryColor and SetSecondaryColor.
    /// </summary>
    [HideInInspector]
    public string pColor, sColor;


    public static List<CarInformations> all = new List<CarInformations>();
    private static CameraRotate cameraRotate = null;
    private static NumbersPlatesPrefabs npp = null;

    /// <summary>
    /// Ends immediately, so starting it as a coroutine finishes at once.
    /// </summary>
    private IEnumerator setTexture()
    {
        yield break;
    }


    /// <summary>
    /// Example: "RGBA(1, 0.5, 0, 1)" is stripped to "1, 0.5, 0, 1", which splits into four parts
    /// and gives Color(1, 0.5, 0, 1).
    /// </summary>
    public static Color GetColorFromColorString(string input)
    {
        string formattedString = input.Replace("RGBA", "").Replace("(", "").Replace(")", "");
        string[] rgbaValues = formattedString.Split(',');
        Color finalColor = new Color(0, 0, 0, 0);

        // Any count other than four parts, or a part that fails to parse, leaves the result as
        // transparent black (0,0,0,0).
        if (rgbaValues.Length != 4)
        {
            return finalColor;
        }

        try
        {
            float r = float.Parse(rgbaValues[0]);
            float g = float.Parse(rgbaValues[1]);
            float b = float.Parse(rgbaValues[2]);
            float a = float.Parse(rgbaValues[3]);
            finalColor = new Color(r, g, b, a);
        }
        catch
        {
            Debug.LogError("Invalid Color value provided");
        }
        return finalColor;
    }

    private Color GetColorFromString(string input)
    {
        Color finalColor = new Color(0, 0, 0, 0);
        try
        {
            // Reads only the first hex digit of each pair and divides it by 16; for example,
            // "F08000" gives r = 15/16 = 0.9375, g = 8/16 = 0.5, b = 0.
            float r = Convert.ToInt32(input.Substring(0, 1), 16) / 16.0f;
            float g = Convert.ToInt32(input.Substring(2, 1), 16) / 16.0f;
            float b = Convert.ToInt32(input.Substring(4, 1), 16) / 16.0f;
            finalColor = new Color(r, g, b);
        }
        catch
        {
            Debug.LogError("Invalid Color value provided");
        }
        return finalColor;
    }


    void Start()
    {
        if (!enabled)
        {
            return;
        }


        // An empty string rather than null keeps the Replace call in NextBodyTexture from
        // throwing.
        if (carBodyTexture == null)
            carBodyTexture = "";

        if (UnlockButton == null)
            UnlockButton = (ToggleUnlockButton)GameObject.FindObjectOfType(typeof(ToggleUnlockButton));
    }

    void OnEnable()
    {
        if (carBodyTexture == null)
            carBodyTexture = "";

        // Runs each time the component is re-enabled, so isLocked and the locked-only GUI follow
        // the current prefs.
        doUnlocking();
    }

    public void doUnlocking()
    {
        string carLockString = carName + "_locked_status";

        // unlockAtStart also writes "false" to the pref, so the unlocked property and later reads
        // agree.
        if (unlockAtStart == true)
        {
            isLocked = false;

            PlayerPrefsWrapper.SetString(carLockString, "false");
        }
        else
        {
            string boolString = PlayerPrefsWrapper.GetString(carLockString, "true");
            if (boolString == "true")
                isLocked = true;
            else
                isLocked = false;

            Debug.Log("doUnlocking carLockString " + carLockString + "  isLocked = " + isLocked);
        }

        try
        {
            // Locked-only GUI objects are shown only when unlocked, and null entries are skipped.
            // Exceptions, such as from a null array, are logged so the method still completes.
            for (int i = 0; i < HideGuiObjectsIfLocked.Length; i++)
            {
                if (HideGuiObjectsIfLocked[i] != null)
                    HideGuiObjectsIfLocked[i].SetActive(!isLocked);
            }

            if (UnlockButton == null)
                UnlockButton = (ToggleUnlockButton)GameObject.FindObjectOfType(typeof(ToggleUnlockButton));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        Debug.Log("doUnlocking finished ");
    }

    private int getTextureIndex(string textureName)
    {
        // Returns -1 when the name is not in the list.
        for (int i = 0; i < allBodyTexturesNames.Length; i++)
        {
            if (textureName == allBodyTexturesNames[i])
            {
                return i;
            }
        }
        return -1;
    }
    public void SetPrimaryColor(string c)
    {
        pColor = c;

        // Looks up the palette key, sets _Color on the body material at bodyMaterialIndex, then
        // saves the key under GetCarName() + "_color_primary". That name is the LOW model name on
        // Android and iPhone.
        Color col = PaintPalette.instance.GetColor(pColor);
        // bodyMaterialIndex
        if (bodyMesh != null)
        {
            bodyMesh.renderer.materials[bodyMaterialIndex].SetColor("_Color", col);
        }

        PlayerPrefsWrapper.SetString(GetCarName() + "_color_primary", pColor);
    }
    public void SetSecondaryColor(string c)
    {
        sColor = c;

        Color col = PaintPalette.instance.GetColor(sColor);
        // bodyMaterialIndex
        if (bodyMesh != null)
        {
            // Same as SetPrimaryColor, but for the shader's _SecondaryColor and the
            // "_color_secondary" key.
            bodyMesh.renderer.materials[bodyMaterialIndex].SetColor("_SecondaryColor", col);
        }

        PlayerPrefsWrapper.SetString(GetCarName() + "_color_secondary", sColor);
    }


    private void NextBodyTexture()
    {
        Debug.Log("NextBodyTexture");
        // Example: with names [a, b, c] and current texture "c", next is 3, which is past the end,
        // so it wraps to 0 and "a" is chosen. If the current texture is not found, nothing
        // changes.
        for (int i = 0; i < allBodyTexturesNames.Length; i++)
        {
            string j = allBodyTexturesNames[i];
            // Backslashes are turned into forward slashes before comparing against the listed
            // names.
            string s = carBodyTexture.Replace("\\", "/");
            if (j == s)
            {
                int next = i + 1;
                if (next > allBodyTexturesNames.Length - 1)
                {

                    next = 0;
                }
                carBodyTexture = allBodyTexturesNames[next];
                // Saved under carName, not GetCarName, and then pushed to every
                // SetTextureFromPlayerPref under carInstance, which must already exist.
                PlayerPrefsWrapper.SetString(carName + "_bodyTexture", carBodyTexture);

                SetTextureFromPlayerPref[] t = carInstance.GetComponentsInChildren<SetTextureFromPlayerPref>();
                foreach (SetTextureFromPlayerPref child in t)
                {
                    child.doSet(carBodyTexture);
                }

                break;
            }
        }


    }
    /// <summary>
    /// Contains no yield return, so StartCoroutine runs it to completion within the call.
    /// </summary>
    IEnumerator checkifLoadingIsRequired()
    {

        if (cameraRotate == null)
            cameraRotate = GameObject.FindObjectOfType<CameraRotate>();

        // An existing carInstance, or any child other than "label" or "locklabel", counts as a
        // model that is already loaded, and loading is skipped.
        bool found = (carInstance != null);

        if (!found)
        {
            foreach (Transform child in transform)
            {
                string childName = child.name.ToLower();
                if (childName == "label")
                    continue;
                if (childName == "locklabel")
                    continue;

                found = true;
                break;
            }
        }

        if (!found)
        {


            // The previous garage car's projector is released before that car is replaced.
            if (garageCar != null)
            {
                TextureProjector p = garageCar.GetComponent<TextureProjector>();
                if (p != null)
                    p.Release();
            }
            GameObject model;
            // The carModelHI reference's name is preferred over carModelHIAsset, and the prefab is
            // loaded from Resources under "InGarage/". If it is missing, an error is logged and
            // the coroutine stops, leaving garageCar and the lock state untouched.
            if (carModelHI)
            {
                UnityEngine.Object o = Resources.Load<GameObject>("InGarage/" + carModelHI.name);
                if (o == null)
                {
                    Debug.LogError("Can not load " + carModelHI.name);
                    yield break;
                }
                carInstance = model = (GameObject)Instantiate(o);

            }
            else
            {
                UnityEngine.Object o = Resources.Load<GameObject>("InGarage/" + carModelHIAsset);
                if (o == null)
                {
                    Debug.LogError("Can not load " + carModelHIAsset);
                    yield break;
                }
                carInstance = model = (GameObject)Instantiate(o);
            }

            try
            {
                if (garageCar != null)
                {
                    GameObject.Destroy(garageCar);
                }
                garageCar = carInstance;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            // Placed at the origin with this object's scale and parented to this object's
            // grandparent, so transform.parent.parent must exist.
            model.transform.position = Vector3.zero;
            model.transform.rotation = Quaternion.identity;
            model.transform.localScale = transform.localScale;

            model.transform.parent = transform.parent.parent;
            string carLockString = carName + "_locked_status";
            string boolString = PlayerPrefsWrapper.GetString(carLockString, "true");
            if (boolString == "true")
                isLocked = true;
            else
                isLocked = false;

            Debug.Log("carLockString " + carLockString + " == isLocked : " + isLocked);
            // ToggleGUI runs 0.1 seconds later with the lock state just read.
            Invoke("ToggleGUI", 0.1f);

            // The first MeshFilter whose shared mesh name contains bodyMeshName, ignoring case,
            // becomes bodyMesh, which the color setters then paint.
            if (bodyMeshName != String.Empty)
            {
                var meshes = model.GetComponentsInChildren<MeshFilter>();
                foreach (var filter in meshes)
                {
                    if (filter.sharedMesh == null)
                        continue;

                    if (filter.sharedMesh.name.ToLower().Contains(bodyMeshName.ToLower()))
                    {
                        bodyMesh = filter.gameObject;
                        break;
                    }
                }
            }

            {
                // Any UIButtonMessage under the model's meshes is retargeted to the CameraRotate
                // object.
                var meshes = model.GetComponentsInChildren<MeshFilter>();
                foreach (var filter in meshes)
                {
                    UIButtonMessage buttonMessage = filter.GetComponentInChildren<UIButtonMessage>();
                    if (buttonMessage && cameraRotate != null)
                    {
                        buttonMessage.target = cameraRotate.gameObject;
                    }
                }
            }

        	if (npp == null)
        		npp = NumbersPlatesPrefabs.Instance;

        	if (npp)
        		npp.LinkToCar(model, NumberPlateSetter.player_Area_plate, NumberPlateSetter.player_code_plate, NumberPlateSetter.player_number_plate);


            TextureProjector tp = carInstance.GetComponent<TextureProjector>();
            if (tp != null)
            {
                string bodyString = GetCarName();
                string data = PlayerPrefsWrapper.GetString(bodyString + "_projector");
                float resFactor = 1f;
                // A DeviceQuality below 99 halves the projector resolution factor; for example, 50
                // gives 0.5 and 99 gives 1.
                if (QualityManager.DeviceQuality < 99)
                    resFactor = 0.5f;
                tp.Set(data, resFactor);
            }
        }

        // Runs whether or not a model was just loaded.
        try
        {
            StartCoroutine(setTexture());
            doUnlocking();
        }
        catch (Exception e)
        {

            Debug.LogException(e);
        }


        string bodyString2 = GetCarName();
        // Only an unlocked car becomes the saved "car_body_model", but garageCarId is updated
        // either way.
        if (!isLocked)
        {
            PlayerPrefsWrapper.SetString("car_body_model", bodyString2);
        }
        garageCarId = bodyString2;


        // Frees assets left over from the replaced model.
        Resources.UnloadUnusedAssets();

        GC.Collect();
    }

    private void ToggleGUI()
    {
        for (int i = 0; i < HideGuiObjectsIfLocked.Length; i++)
        {
            // Same visibility rule as doUnlocking, applied after the delayed Invoke.
            HideGuiObjectsIfLocked[i].SetActive(!isLocked);
        }
    }

    public string GetCarName()
    {
        string bodyString = string.Empty;
        // Android and iPhone use the LOW model name and other platforms the HI name; a model
        // reference's name wins over the asset string.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            bodyString = carModelLOW ? carModelLOW.name : carModelLOWAsset;
        }
        else
        {
            bodyString = carModelHI ? carModelHI.name : carModelHIAsset;
        }

        return bodyString;
    }
    /// <summary>
    /// Static, so only the first selection of any car uses the unlockAtStart and pref check; later
    /// selections use isLocked, which the synchronous coroutine has just refreshed.
    /// </summary>
    static bool first = true;
    void OnSelectItem()
    {
        Debug.Log("on select item: id : " + carID + " state : " + isLocked);
        StartCoroutine(checkifLoadingIsRequired());
        if (first)
        {
            first = false;
            UnlockButton.ShowLock(!unlockAtStart && !unlocked);
        }
        else
        {
            UnlockButton.ShowLock(isLocked);
        }
    }

    void OnUnSelectItem()
    {
        // Uses the same name filter as the loaded-model check in checkifLoadingIsRequired.
        // DestroyImmediate removes the children right away instead of at frame end.
        foreach (Transform child in transform)
        {
            string childName = child.name.ToLower();
            if (childName == "label")
                continue;
            if (childName == "locklabel")
                continue;

            DestroyImmediate(child.gameObject);
        }
    }

    public static string GetSelectedCarID()
    {
        // Compares against carModelHIAsset and against GetCarName, which is the LOW name on
        // mobile.
        string n = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
        // An empty pref value logs an error; null is returned when no car matches. The pref
        // defaults to CreateCarAction.defaultCar.
        if (!string.IsNullOrEmpty(n))
        {
            CarInformations[] ci = (CarInformations[])GameObject.FindObjectsOfType(typeof(CarInformations));
            foreach (CarInformations c in ci)
            {
                if (c.carModelHIAsset.Equals(n) || n.Equals(c.GetCarName()))
                {

                    return c.carID;
                }
            }
        }
        else
        {
            Debug.LogError("GetSelectedCarID car_body_model:  CarMesh is NULL ??? ");
        }
        return null;
    }

    /// <summary>
    /// Same matching as GetSelectedCarID, but returns the component itself.
    /// </summary>
    public static CarInformations GetSelectedCar()
    {
        string n = PlayerPrefsWrapper.GetString("car_body_model", CreateCarAction.defaultCar);
        if (!string.IsNullOrEmpty(n))
        {

            CarInformations[] ci = (CarInformations[])GameObject.FindObjectsOfType(typeof(CarInformations));
            foreach (CarInformations c in ci)
            {
                if (c.carModelHIAsset.Equals(n) || n.Equals(c.GetCarName()))
                {
                    return c;
                }
            }
        }
        else
        {
            Debug.LogError("GetSelectedCarGO car_body_model:  CarMesh is NULL ??? ");
        }
        return null;
    }

}
