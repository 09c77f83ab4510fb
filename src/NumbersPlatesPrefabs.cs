/*
 * Builds number plates on a car from per-city prefab sets and refreshes flag visuals to match.
 * LinkToCar(string) resolves a city to an NPPrefab, falling back to the first entry. The prefab
 * overload then instantiates front and back plates under the car's mount points, writes code and
 * number into their labels, calls FixFlag on FlagAnimation components and changes every GarageFlag
 * in the scene. SetDefaultPlate, run from Start, picks the plate set whose countryCode matches the
 * stored "Country" when "car_areaplate_setted" is 0 and the country is not the default flag, saves
 * the choice and applies it to the first car that has a carInstance.
 */
using System;
using System.Text;
using UnityEngine;

public class NumbersPlatesPrefabs : MonoBehaviour
{
    public static NumbersPlatesPrefabs Instance;
    /// <summary>
    /// Static cache of Instance for SetDefaultPlate; once set, it keeps the first non-null Instance
    /// it saw.
    /// </summary>
    private static NumbersPlatesPrefabs numbersPlates;

    [Serializable]
    public class NPPrefab
    {
        public string cityName;
        public GameObject TallNP;
        /// <summary>
        /// WideNP serves wide mounts; on tall mounts FrontPlate and BackPlate replace TallNP when
        /// they are set.
        /// </summary>
        public GameObject WideNP;
        public GameObject FrontPlate;
        public GameObject BackPlate;
        public string countryCode;
    }

    /// <summary>
    /// LinkToCar(string) reads element 0 before searching, so this needs at least one entry.
    /// </summary>
    public NPPrefab[] NumbersPlates = new NPPrefab[0];

    private void Awake()
    {
        Instance = this;
    }

    public bool LinkToCar(GameObject car, string cityName, string code, string number)
    {
        // Used when no cityName matches.
        NPPrefab prefab = NumbersPlates[0];
        foreach (NPPrefab npp in NumbersPlates)
        {
            if (npp.cityName.Equals(cityName))
            {
                prefab = npp;
                break;
            }
        }

        // The country code is saved only for cars without a NetworkRigidbody component.
        if (car.GetComponent<NetworkRigidbody>() == null)
        {
            PlayerPrefsWrapper.SetString("car_CountryCode", prefab.countryCode);
        }

        return LinkToCar(car, prefab, code, number);
    }
    
    public bool LinkToCar(GameObject car, NPPrefab prefab, string code, string number)
    {
        Transform tFW;
        GameObject myPrefab;

        {
            // Each side prefers its wide mount with WideNP and falls back to the tall mount; a
            // plate is built only when both a mount and a prefab were found.
            tFW = utiles.findChildByName<Transform>(car, "NumplateFW");
            myPrefab = prefab.WideNP;
            if (tFW == null)
            {
                tFW = utiles.findChildByName<Transform>(car, "NumplateFT");
                myPrefab = prefab.FrontPlate == null ? prefab.TallNP : prefab.FrontPlate;
            }

            if (tFW && myPrefab)
            {
                // Any plate already under the mount is removed first, so relinking replaces it
                // instead of stacking.
                utiles.ClearChildren(tFW);
                GameObject newNP = Instantiate(myPrefab) as GameObject;
                newNP.layer = LayerMask.NameToLayer("Plane");
                newNP.name = myPrefab.name;
                utiles.AddAsRoot(newNP, tFW.gameObject);

                // The prefab is expected to hold children named "label(code)" and "label(number)".
                utiles.findChildByName<UILabel>(newNP, "label(code)").text = code;
                utiles.findChildByName<UILabel>(newNP, "label(number)").text = number;
            }
        }
        {
            tFW = utiles.findChildByName<Transform>(car, "NumplateBW");
            myPrefab = prefab.WideNP;
            if (tFW == null)
            {
                tFW = utiles.findChildByName<Transform>(car, "NumplateBT");
                myPrefab = prefab.BackPlate == null ? prefab.TallNP : prefab.BackPlate;
            }

            if (tFW && myPrefab)
            {
                utiles.ClearChildren(tFW);
                GameObject newNP = Instantiate(myPrefab) as GameObject;
                newNP.layer = LayerMask.NameToLayer("Plane");
                newNP.name = myPrefab.name;
                utiles.AddAsRoot(newNP, tFW.gameObject);
                
                utiles.findChildByName<UILabel>(newNP, "label(code)").text = code;
                utiles.findChildByName<UILabel>(newNP, "label(number)").text = number;
            }
        }

        FlagAnimation[] flagAnimPlates = car.GetComponentsInChildren<FlagAnimation>();

        if (flagAnimPlates != null && flagAnimPlates.Length > 0)
        {
            for (int i = 0; i < flagAnimPlates.Length; i++)
            {
                flagAnimPlates[i].FixFlag();
            }
        }

        // is there any flag animation on drivers also?
        if (transform.parent != null)
        {
            // Searches the active FlagAnimation components under this component's parent rather
            // than under the car.
            var flags = transform.parent.gameObject.GetComponentsInChildren<FlagAnimation>(false);
            foreach (var item in flags)
            {
                item.FixFlag();
            }
        }

        var flagAnimations = FindObjectsOfType<GarageFlag>();
        if (flagAnimations != null && flagAnimations.Length > 0)
        {
            // Uses the saved car country code, or the stored "Country" value
            // (ConfigFile.defaultFlag by default) when none is saved.
            string countryFlag = PlayerPrefsWrapper.GetString("car_CountryCode");
            if (string.IsNullOrEmpty(countryFlag))
            {
                countryFlag = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);
            }
            for (int i = 0; i < flagAnimations.Length; i++)
            {
                flagAnimations[i].ChangeFlagTo(countryFlag);
            }
        }
        // The result is always true.
        return true;
    }

    public void ShowFlagOnGarageDriver()
    {
        if (transform.parent != null)
        {
            var flags = transform.parent.gameObject.GetComponentsInChildren<FlagAnimation>(false);
            foreach (var item in flags)
            {
                item.FixFlag();
            }
        }
    }

    private void Start()
    {
        SetDefaultPlate();
    }

    public static void SetDefaultPlate()
    {
        // Returns early while no instance has awakened yet.
        if (numbersPlates == null)
        {
            numbersPlates = Instance;
            if (numbersPlates == null)
                return;
        }
        CarInformations[] cars = FindObjectsOfType(typeof(CarInformations)) as CarInformations[];
        int walk = 0;
        int canAccess = EncryptedPlayerPrefs.GetInt("car_areaplate_setted", 0);
        string userFlag = EncryptedPlayerPrefs.GetString("Country", ConfigFile.defaultFlag);

        if (canAccess == 0 && userFlag != ConfigFile.defaultFlag)
        {
            // Example: if "Country" equals NumbersPlates[2].countryCode, walk is 2, so
            // "car_areaplate" gets that entry's cityName and "car_areaplate_selected" gets 2.
            walk = Array.FindIndex(numbersPlates.NumbersPlates,
                x => x.countryCode == userFlag);

            if(walk != -1)
            {
                NPPrefab npPrefab = numbersPlates.NumbersPlates[walk];
                PlayerPrefsWrapper.SetString("car_areaplate", npPrefab.cityName);
                PlayerPrefsWrapper.SetString("car_CountryCode", npPrefab.countryCode);
                PlayerPrefsWrapper.SetInt("car_areaplate_selected", walk);

                // walk is reused here as an index into cars, picking the first CarInformations
                // that has a carInstance.
                walk = Array.FindIndex(cars, 
                    x => x.carInstance != null);

                if (walk != -1)
                {
                    numbersPlates.LinkToCar(cars[walk].carInstance, npPrefab, NumberPlateSetter.player_code_plate, NumberPlateSetter.player_number_plate);
                }
            }
            // Runs even when no plate set matched the country.
            numbersPlates.ShowFlagOnGarageDriver();
        }
    }
}
