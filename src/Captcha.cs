/*
 * Generates a random captcha of CaptchaLength hex characters, shows it through GuiManager and
 * checks the entered text. A match calls the stored callback with true. A mismatch re-shows the
 * same string after one second, so false is never reported, and OnCancel does nothing.
 */
using UnityEngine;

public class Captcha : MonoBehaviour {

    public delegate void CaptchaCallBack(bool success);
    /// <summary>
    /// A single static slot, so each Show replaces the previous callback.
    /// </summary>
    public static CaptchaCallBack _CaptchaCallBackDelegate;


    public static Captcha Instance = null;
    private GuiManager gui;

    public int CaptchaLength = 5;
    private string captchaString = string.Empty;

    public static void SetCallBack(CaptchaCallBack callback)
    {
        _CaptchaCallBackDelegate = callback;
    }

    // Use this for initialization
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {

    }

    public void Show(CaptchaCallBack callback)
    {
        SetCallBack(callback);
        // The "N" format gives 32 hex digits with no hyphens, so CaptchaLength above 32 makes
        // Substring throw.
        captchaString = System.Guid.NewGuid().ToString("N").Substring(0, CaptchaLength);
        if (gui == null)
            gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
        GuiManager.ShowCaptchaMessage(this.gameObject, captchaString);
    }

    void InvalidCaptcha()
    {
        if (gui == null)
            gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
        GuiManager.ShowCaptchaMessage(this.gameObject, captchaString);
    }

    void OnOK(string captcha)
    {
        if (string.Equals(captchaString, captcha))
        {
            Debug.Log("Captcha Successfull");

            if (_CaptchaCallBackDelegate != null)
                _CaptchaCallBackDelegate(true);
        }
        else
        {
            Debug.Log("Captcha Invalid");
            // Delayed by one second, and captchaString is kept, so the same code is shown again.
            Invoke("InvalidCaptcha", 1f);
        }
    }

    void OnCancel(string captcha)
    {
    }

}
