/*
 * Stores the mobile motion blur choice as the string "true" or "false" through PlayerPrefsWrapper.
 * It mirrors the choice into a checkbox 0.1 s after enabling. OnMotionBlur saves a new value and
 * sets MobileSettingApply to 1.
 */
using UnityEngine;

public class MobileSettings : MonoBehaviour
{
    public static bool isMotionBlur
    {
        get
        {
            // Any stored value other than "true" reads as false.
            return PlayerPrefsWrapper.GetString("MotionBlur") == "true";   
        }
        set
        {
            // bool.ToString gives "True" or "False", lowered to match the getter's comparison.
            PlayerPrefsWrapper.SetString("MotionBlur",value.ToString().ToLower());
        }
    }

    public UICheckboxDynamic motionBlur;

    // Use this for initialization
    void Start()
    {

    }
    void OnEnable()
    {
        Invoke("GetSettings", 0.1f);
    }
    private void SelectDefault()
    {
        // Only device quality above 100 turns motion blur on by default.
        if (QualityManager.DeviceQuality <= 50)
        {
            isMotionBlur = false;
        }
        else if (QualityManager.DeviceQuality > 50 && QualityManager.DeviceQuality <= 100)
        {
            isMotionBlur = false;
        }
        else if (QualityManager.DeviceQuality > 100)
        {
            isMotionBlur = true;
        }

        GetSettings();
    }

    void GetSettings()
    {
        motionBlur.SetValue(isMotionBlur);
    }

    void OnMotionBlur(bool val)
    {
        isMotionBlur = val;
        PlayerPrefsWrapper.SetInt("MobileSettingApply",1);
    }
}
