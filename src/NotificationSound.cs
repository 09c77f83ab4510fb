/*
 * Holds one inspector-assigned AudioClip in the sound field and no behaviour.
 */
using UnityEngine;

public class NotificationSound : MonoBehaviour {

    public AudioClip sound;

}
