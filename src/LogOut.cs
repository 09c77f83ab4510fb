/*
 * Shows either the Login or the Logout child label depending on Social.localUser.authenticated,
 * and signs in or out through NetworkChecker when clicked. Awake publishes the component in a
 * static Instance. Start fills references not set in the inspector by child name, sets the icon,
 * syncs the labels and subscribes to NetworkChecker.SignInCallBack; OnDestroy removes that
 * handler.
 */
using UnityEngine;

public class LogOut : MonoBehaviour {

    public UILabel loginLabel;
    public UILabel logoutLabel;
    public UITextureDynamic icon;

    private bool state = true;

    /// <summary>
    /// Set in Awake, so the last LogOut to wake is the one stored here; Start and SetLoginState
    /// search its children.
    /// </summary>
    public static LogOut Instance = null;

    void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start ()
    {
	  if(loginLabel == null)
        loginLabel = utiles.findChildByName<UILabel>(Instance, "Login");

	  if( logoutLabel == null)
        logoutLabel=utiles.findChildByName<UILabel>(Instance, "Logout");

	  if(icon == null)
        icon = utiles.findChildByName<UITextureDynamic>(Instance, "icon");

      icon.File = "TurboBall/LogOut";

      SetLoginState();
      // Added after the first sync; OnDestroy takes it off again so the static event does not call
      // a destroyed component.
      NetworkChecker.SignInCallBack += SetLoginState;
	}

  void OnDestroy()
  {
      NetworkChecker.SignInCallBack -= SetLoginState;
  }

  void SetLoginState()
  {
      if (loginLabel == null)
          loginLabel = utiles.findChildByName<UILabel>(Instance, "Login");

      if (logoutLabel == null)
          logoutLabel = utiles.findChildByName<UILabel>(Instance, "Logout");

      if (loginLabel == null)
      {
          Debug.LogError("login label == null");
          return;
      }

      // The two labels are always in opposite states, so exactly one of them is visible.
      loginLabel.gameObject.SetActive(!Social.localUser.authenticated);
      logoutLabel.gameObject.SetActive(Social.localUser.authenticated);
  }

  void OnClick()
  {
      Debug.Log("LoginState now : " + Social.localUser.authenticated.ToString());

      // Sign-in runs only when NetworkChecker.Instance exists; sign-out is called on it directly.
      if (!Social.localUser.authenticated)
      {
          if(NetworkChecker.Instance)
              NetworkChecker.Instance.SignIn();
      }
	  else
      {
        NetworkChecker.Instance.SignOut();
      }
  }
}
