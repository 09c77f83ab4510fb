/*
 * Settings panel for controls, audio and camera. OnEnable loads the stored volumes into Settings
 * and the sliders and applies the stored camera height and distance. It then calls detect, which
 * selects the radio button for the current controller type and fills the checkboxes and
 * sensitivity sliders from preferences. The change handlers write each new value back to
 * preferences and push it to live objects: the audio volume components, the chat button, the
 * camera scripts and the input relay. Disabling the panel calls the wrapper's Save, and destroying
 * it notifies the object named "MAIN".
 */
using UnityEngine;

public class telvabex_controllerDetector : MonoBehaviour
{
    public UIRadioButton keyboardButton;
    public UIRadioButton steeringButton;
    public UIRadioButton joystickButton;
    public UIRadioButton acceleratingButton;

    public UICheckboxDynamic autoAccelerate;
    public UICheckboxDynamic autoVibration;
    public UICheckboxDynamic flipControl;
    public UICheckboxDynamic stableControl;
    public UISlider steeringSensitivity;
    public UISlider tiltSensitivity;
    public UISlider joypadSensitivity;
    public UISlider stableSlider;

    public UISlider musicVolume;
    public UISlider sfxVolume;
    public UISlider voiceVolume;

    public UISlider camHeightSlider;
    public UISlider camDistanceSlider;

    /// <summary>
    /// Stays false until the first detect finishes, and the control handlers return early while it
    /// is false, so an early call cannot overwrite stored values. Nothing here sets it back to
    /// false, so after the first enable every handler call writes through.
    /// </summary>
    bool loadedfromPref = false;
    Vector3 temp;

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        // Volumes default to 0.5 when nothing is stored. Settings is updated first, so each slider
        // shows the same value that Settings holds.
        Settings.MusicVolume = PlayerPrefsWrapper.GetFloat("MusicVolume", .5f);
        musicVolume.sliderValue = Settings.MusicVolume;

        Settings.SFXVolume = PlayerPrefsWrapper.GetFloat("SFXVolume", .5f);
        sfxVolume.sliderValue = Settings.SFXVolume;

        Settings.VoiceVolume = PlayerPrefsWrapper.GetFloat("VoiceVolume", .5f);
        voiceVolume.sliderValue = Settings.VoiceVolume;

        // Load Camera height and distance
        camHeightSlider.sliderValue = PlayerPrefs.GetFloat("CameraHeight", .5f);
        // Camera values use PlayerPrefs directly, not the wrapper. Calling the handler after
        // setting the slider applies the stored value to the camera and writes it back.
        OnCameraHeightChange(camHeightSlider.sliderValue);

        camDistanceSlider.sliderValue = PlayerPrefs.GetFloat("CameraDistance", .5f);
        OnCameraDistanceChange(camDistanceSlider.sliderValue);

        DoDetect();
    }

    /// <summary>
    /// Runs when the panel object is destroyed, so control changes reach MAIN once, at that point,
    /// rather than on each handler call.
    /// </summary>
    void OnDestroy()
    {
        GameObject go = GameObject.Find("MAIN");

        if (go != null)
        {
            // DontRequireReceiver stops an error from being logged when "MAIN" has no
            // UpdateControlSettings method.
            go.SendMessage("UpdateControlSettings", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Public entry point for re-reading the controller type and control preferences without
    /// re-enabling the panel.
    /// </summary>
    public void DoDetect()
    {
        detect();
    }

    /// <summary>
    /// The handlers write through the wrapper on every change, and this Save call runs each time
    /// the panel is disabled.
    /// </summary>
    void OnDisable()
    {
        PlayerPrefsWrapper.Save();
    }

    void detect()
    {
        string mControllerType = RelayGUIInput.GetControllerType();

        // All four buttons lose activateOnEnable first, so only the one matching the current type
        // keeps it.
        if (acceleratingButton)
            acceleratingButton.activateOnEnable = false;
        if (joystickButton)
            joystickButton.activateOnEnable = false;
        if (steeringButton)
            steeringButton.activateOnEnable = false;
        if (keyboardButton)
            keyboardButton.activateOnEnable = false;

        // The type string must match exactly. For example, "Joypad" activates joystickButton, and
        // any other string leaves no button activated or flagged here.
        switch (mControllerType)
        {
            case "Accelerometer":
                if (acceleratingButton)
                {
                    acceleratingButton.Activate();
                    acceleratingButton.activateOnEnable = true;
                }
                break;
            case "Joypad":
                if (joystickButton)
                {
                    joystickButton.Activate();
                    joystickButton.activateOnEnable = true;
                }
                break;
            case "Steering":
                if (steeringButton)
                {
                    steeringButton.Activate();
                    steeringButton.activateOnEnable = true;
                }
                break;
            case "Keyboard":
                if (keyboardButton)
                {
                    keyboardButton.Activate();
                    keyboardButton.activateOnEnable = true;
                }
                break;
            default:
                break;
        }

        // UPDATE CONTROLS UI SETTINGS 
        string temp = PlayerPrefsWrapper.GetString("AutoAccelerate", "false");

        // Flags are stored as the strings "true" and "false", and any other stored text reads as
        // false. Vibration defaults to on and the rest to off.
        autoAccelerate.updateCheckbox(temp == "true" ? true : false);

        temp = PlayerPrefsWrapper.GetString("Vibration", "true");
        // For vibration, isChecked is also set directly, so the OnVibration call below receives
        // the stored value.
        autoVibration.isChecked = (temp == "true" ? true : false);
        autoVibration.updateCheckbox(temp == "true" ? true : false);

        temp = PlayerPrefsWrapper.GetString("ControlFlip", "false");
        flipControl.updateCheckbox(temp == "true" ? true : false);

        temp = PlayerPrefsWrapper.GetString("CarStability", "false");
        stableControl.updateCheckbox(temp == "true" ? true : false);

        // UPDATE CONTROLS SETTINGS 
        float val = PlayerPrefsWrapper.GetFloat("SteeringSensitivity", 0.5f);
        steeringSensitivity.sliderValue = val;

        val = PlayerPrefsWrapper.GetFloat("AccelerometerSensitivity", 0.5f);
        tiltSensitivity.sliderValue = val;

        val = PlayerPrefsWrapper.GetFloat("JoypadSensitivity", 0.5f);
        joypadSensitivity.sliderValue = val;

        // Stability strength defaults to 1, while the sliders above default to 0.5.
        val = PlayerPrefsWrapper.GetFloat("StableSensitivity", 1);
        stableSlider.sliderValue = val;

        // This must be set before the calls below, because those handlers return early while it is
        // false.
        loadedfromPref = true;

        // Applies the loaded flags: the gyro state and stored vibration flag, the stored flip
        // flag, and the stability slider's visibility plus the relay. Auto-accelerate is only
        // shown, not re-applied.
        OnVibration(autoVibration.isChecked);
        OnFlipControl(flipControl.isChecked);
        ToggleStability(stableControl.isChecked);
    }

    void OnVibration(bool c)
    {
        if (!loadedfromPref)
            return;

        // Besides storing the flag, the handler mirrors it into Input.gyro.enabled.
        Input.gyro.enabled = c;
        PlayerPrefsWrapper.SetString("Vibration", c ? "true" : "false");
    }

    void OnAutoAccelerate(bool c)
    {
        if (!loadedfromPref)
            return;

        PlayerPrefsWrapper.SetString("AutoAccelerate", c ? "true" : "false");
    }

    void OnFlipControl(bool c)
    {
        if (!loadedfromPref)
            return;

        PlayerPrefsWrapper.SetString("ControlFlip", c ? "true" : "false");
    }

    /// <summary>
    /// Each sensitivity handler stores its value under the key that detect reads back, so the
    /// slider shows it next time. Logging happens only when a Manager exists and the build is not a
    /// release.
    /// </summary>
    void OnJoypadSensitivityChange(float val)
    {
        if (!loadedfromPref)
            return;

        PlayerPrefsWrapper.SetFloat("JoypadSensitivity", val);

        if (Manager.Instance != null)
        {
            if (!Manager.Instance.Release)
            {
                Debug.Log("OnJoypadSensitivityChange " + val.ToString());
            }
        }
    }

    void OnSteeringSensitivityChange(float val)
    {
        if (!loadedfromPref)
            return;

        PlayerPrefsWrapper.SetFloat("SteeringSensitivity", val);

        if (Manager.Instance != null)
        {
            if (!Manager.Instance.Release)
            {
                Debug.Log("OnSteeringSensitivityChange " + val.ToString());
            }
        }
    }

    void OnTiltSensitivityChange(float val)
    {
        if (!loadedfromPref)
            return;

        // Tilt is stored as "AccelerometerSensitivity", the key that detect reads for
        // tiltSensitivity.
        PlayerPrefsWrapper.SetFloat("AccelerometerSensitivity", val);

        if (Manager.Instance != null)
        {
            if (!Manager.Instance.Release)
            {
                Debug.Log("OnTiltSensitivityChange " + val.ToString());
            }
        }
    }

    void OnStabilityChange(float val)
    {
        if (!loadedfromPref)
            return;

        PlayerPrefsWrapper.SetFloat("StableSensitivity", val);

        if (Manager.Instance != null)
        {
            if (!Manager.Instance.Release)
            {
                Debug.Log("OnStableSensitivityChange " + val.ToString());
            }
        }


        // Moving the stability slider always turns stability on and keeps the slider visible.
        ToggleStability(true);
    }

    /// <summary>
    /// Not guarded by loadedfromPref, and stores nothing. Without a RelayGUIInput in the scene,
    /// only the slider's visibility changes.
    /// </summary>
    void ToggleStability(bool c)
    {
        stableSlider.gameObject.SetActive(c);

        RelayGUIInput relay = (RelayGUIInput)FindObjectOfType(typeof(RelayGUIInput));

        if (relay != null)
            relay.EnableStability(c);
    }

    /// <summary>
    /// Not guarded. It stores the value under "MasterVolum" and applies it to every
    /// ControlAudioVolume whatever its type, leaving ControlAudioVolumeJava components unchanged.
    /// </summary>
    void OnMasterVolumChange(float val)
    {
        PlayerPrefsWrapper.SetFloat("MasterVolum", val);
        Settings.SFXVolume = val;

        if (Manager.Instance)
        {
            if (!Manager.Instance.Release)
            {
                Debug.Log("OnMasterVolumChange " + val.ToString());
            }
        }
        // FindObjectsOfType scans the loaded scene on every call, so each slider movement searches
        // all loaded objects.
        ControlAudioVolume[] au = FindObjectsOfType(typeof(ControlAudioVolume)) as ControlAudioVolume[];

        if (au != null && au.Length > 0)
        {
            for (int o = 0; o < au.Length; o++)
            {
                au[o].SetVolume(val);
            }
        }
    }

    /// <summary>
    /// Updates Settings, the stored value and the chat button, then only music-type components of
    /// both kinds; SFX components keep their level.
    /// </summary>
    void OnMusicVolumeChange(float val)
    {
        Settings.MusicVolume = val;
        PlayerPrefsWrapper.SetFloat("MusicVolume", val);

        ChatButton chat = FindObjectOfType(typeof(ChatButton)) as ChatButton;
        if (chat)
        {
            chat.OnVolumeChanged();
        }

        ControlAudioVolume[] au = FindObjectsOfType(typeof(ControlAudioVolume)) as ControlAudioVolume[];

        if (au != null && au.Length > 0)
        {
            for (int o = 0; o < au.Length; o++)
            {
                if (au[o].audioType == ControlAudioVolume.AudioType.Music)
                {
                    au[o].SetVolume(val);
                }
            }
        }

        ControlAudioVolumeJava[] auJava = FindObjectsOfType(typeof(ControlAudioVolumeJava)) as ControlAudioVolumeJava[];

        if (auJava != null && auJava.Length > 0)
        {
            foreach (var auNew in auJava)
            {
                if (auNew.audioType == AudioTypeJava.Music)
                {
                    auNew.SetVolume(val);
                }
            }
        }
    }


    /// <summary>
    /// Static counterpart of OnMusicVolumeChange that writes no preference, so the next OnEnable
    /// reloads the stored volume and Settings returns to it.
    /// </summary>
    public static void _OnMusicVolumeChange(float val)
    {

        Settings.MusicVolume = val;

        ChatButton chat = FindObjectOfType(typeof(ChatButton)) as ChatButton;
        if (chat)
        {
            chat.OnVolumeChanged();
        }

        ControlAudioVolume[] au = FindObjectsOfType(typeof(ControlAudioVolume)) as ControlAudioVolume[];

        if (au != null && au.Length > 0)
        {
            for (int o = 0; o < au.Length; o++)
            {
                if (au[o].audioType == ControlAudioVolume.AudioType.Music)
                {
                    au[o].SetVolume(val);
                }
            }
        }

        ControlAudioVolumeJava[] auJava = FindObjectsOfType(typeof(ControlAudioVolumeJava)) as ControlAudioVolumeJava[];

        if (auJava != null && auJava.Length > 0)
        {
            foreach (var auNew in auJava)
            {
                if (auNew.audioType == AudioTypeJava.Music)
                {
                    auNew.SetVolume(val);
                }
            }
        }
    }

    /// <summary>
    /// Same pattern as OnMusicVolumeChange, applied to SFX-type components.
    /// </summary>
    void OnSFXVolumeChange(float val)
    {
        Settings.SFXVolume = val;
        PlayerPrefsWrapper.SetFloat("SFXVolume", val);

        ChatButton chat = FindObjectOfType(typeof(ChatButton)) as ChatButton;
        if (chat)
        {
            chat.OnVolumeChanged();
        }

        ControlAudioVolume[] au = FindObjectsOfType(typeof(ControlAudioVolume)) as ControlAudioVolume[];

        if (au != null && au.Length > 0)
        {
            for (int o = 0; o < au.Length; o++)
            {
                if (au[o].audioType == ControlAudioVolume.AudioType.SFX)
                {
                    au[o].SetVolume(val);
                }
            }
        }

        ControlAudioVolumeJava[] auJava = FindObjectsOfType(typeof(ControlAudioVolumeJava)) as ControlAudioVolumeJava[];

        if (auJava != null && auJava.Length > 0)
        {
            foreach (var auNew in auJava)
            {
                if (auNew.audioType == AudioTypeJava.SFX)
                {
                    auNew.SetVolume(val);
                }
            }
        }
    }

    /// <summary>
    /// Static counterpart of OnSFXVolumeChange that writes no preference but logs in non-release
    /// builds.
    /// </summary>
    public static void _OnSFXVolumeChange(float val)
    {
        Settings.SFXVolume = val;
        ChatButton chat = FindObjectOfType(typeof(ChatButton)) as ChatButton;
        if (chat)
        {
            chat.OnVolumeChanged();
        }

        if (Manager.Instance)
        {
            if (!Manager.Instance.Release)
            {
                Debug.Log("OnSFXVolumeChange " + val.ToString());
            }
        }
        ControlAudioVolume[] au = FindObjectsOfType(typeof(ControlAudioVolume)) as ControlAudioVolume[];

        if (au != null && au.Length > 0)
        {
            for (int o = 0; o < au.Length; o++)
            {
                if (au[o].audioType == ControlAudioVolume.AudioType.SFX)
                {
                    au[o].SetVolume(val);
                }
            }
        }
        ControlAudioVolumeJava[] auJava = FindObjectsOfType(typeof(ControlAudioVolumeJava)) as ControlAudioVolumeJava[];

        if (auJava != null && auJava.Length > 0)
        {
            foreach (var auNew in auJava)
            {
                if (auNew.audioType == AudioTypeJava.SFX)
                {
                    auNew.SetVolume(val);
                }
            }
        }
    }

    /// <summary>
    /// Voice volume only reaches Settings, preferences and the chat button; no audio component is
    /// changed here.
    /// </summary>
    void OnVoiceVolumeChange(float val)
    {
        Settings.VoiceVolume = val;
        PlayerPrefsWrapper.SetFloat("VoiceVolume", val);
        ChatButton chat = FindObjectOfType(typeof(ChatButton)) as ChatButton;
        if (chat)
        {
            chat.OnVolumeChanged();
        }
    }

    void OnCameraHeightChange(float val)
    {
        PlayerPrefs.SetFloat("CameraHeight", val);

        if (Manager.Instance != null)
        {
            if (!Manager.Instance.Release)
            {
                Debug.Log("OnCameraHeightChange " + val.ToString());
            }
        }

        // Only the object tagged MainCamera is updated, so in scenes without one the value is just
        // stored.
        GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
        if (camera)
        {
            // The camera scripts are called without the new value; the only place this method puts
            // it is the preference written above. Every CamSmoothFollow on the camera is updated,
            // not just the first.
            CamSmoothLookAtFromPos scriptCam = camera.GetComponent<CamSmoothLookAtFromPos>();

            if (scriptCam)
            {
                scriptCam.SetCameraHeight();
            }


            CamSmoothFollow[] scriptCamNew = camera.GetComponents<CamSmoothFollow>();
            foreach (CamSmoothFollow next in scriptCamNew)
            {
                next.SetCameraHeight();
            }

        }
    }

    void OnCameraDistanceChange(float val)
    {
        PlayerPrefs.SetFloat("CameraDistance", val);

        if (Manager.Instance != null)
        {
            if (!Manager.Instance.Release)
            {
                Debug.Log("OnCameraDistancetChange " + val.ToString());
            }
        }

        // Same lookup as OnCameraHeightChange, calling the distance setters instead.
        GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
        if (camera)
        {
            CamSmoothLookAtFromPos scriptCam = camera.GetComponent<CamSmoothLookAtFromPos>();

            if (scriptCam)
            {
                scriptCam.SetCameraDistance();
            }

            CamSmoothFollow[] scriptCamNew = camera.GetComponents<CamSmoothFollow>();
            foreach (CamSmoothFollow next in scriptCamNew)
            {
                next.SetCameraDistance();
            }
        }
    }
}
