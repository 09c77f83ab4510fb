/*
 * Shows or hides its own game object, and optionally the transforms in ApplyTo, from one
 * condition. With no event name the condition is the stored "Ramadan" preference; with one, it is
 * whether RamadanManager.HasEvent finds that event in the cached list. Each instance stays in the
 * static All dictionary, keyed by instance ID, from Awake until OnDestroy, which lets
 * RamadanManager re-evaluate every live instance.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class RamadanEnabled : MonoBehaviour
{
    static public Dictionary<int, RamadanEnabled> All = new Dictionary<int, RamadanEnabled>();

    public bool Enable;
    public string OnEvent;
    public List<Transform> ApplyTo;

    [HideInInspector]
    public Animation eventAnimation;

    void Awake()
    {
        All[GetInstanceID()] = this;
        StartEventLogic();
    }

    void OnDestroy()
    {
        All.Remove(GetInstanceID());
    }

    public void StartEventLogic()
    {
        // Runs at once, not as a coroutine: a hidden object can start none, and it must be able to show itself again.
        _StartEventLogic();
    }

    void _StartEventLogic()
    {
        // Enable sets the polarity: true shows the object when the condition holds, false shows it
        // when the condition does not hold.
        if (string.IsNullOrEmpty(OnEvent))
        {
            int ramadan = PlayerPrefs.GetInt("Ramadan", 0);
            gameObject.SetActive((ramadan != 0) == Enable);
        }
        else
        {
            bool eventExists = RamadanManager.HasEvent(OnEvent);
            foreach (Transform t in ApplyTo)
            {
                t.gameObject.SetActive(eventExists == Enable);
            }

            gameObject.SetActive(eventExists == Enable);
        }
    }

    public void PlayAnimation()
    {
        // Does nothing for an inactive object or one with no animation assigned.
        if (!gameObject.activeSelf)
            return;

        if (eventAnimation != null)
        {
            eventAnimation.Play();
        }
        
    }
}
