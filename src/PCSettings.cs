/*
 * Holds a motion blur checkbox reference and a static flag that starts false.
 */
using UnityEngine;

public class PCSettings : MonoBehaviour
{
    public UICheckboxDynamic motionBlur;
    public static bool isMotionBlur = false;
}
