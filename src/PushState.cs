/*
 * Tags an option object with a PushNotificationState value, read by PushNotificationSettings.
 */
using UnityEngine;

public class PushState : MonoBehaviour {

    public PushNotificationState state;

}
