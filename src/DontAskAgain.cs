/*
 * Holds a checkbox's "don't ask" state and, on Save, writes it into a static dictionary under key
 * that every instance shares across scenes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(UICheckbox))]
public class DontAskAgain : MonoBehaviour
{
    public static Dictionary<string, bool> DontAskAgainList = new Dictionary<string, bool>();

    public string key;
    public bool dontAsk = false;

    private UICheckbox checkBox;

    // Use this for initialization
    void Start () {
        if (String.IsNullOrEmpty(key))
        {
            Debug.LogError("RememberMe : Key must be required " + gameObject.transform.root.name);
            return;
        }

        this.checkBox = GetComponent<UICheckbox>();
        this.dontAsk = this.checkBox.isChecked;
    }

    /// <summary>
    /// Keeps dontAsk in step with clicks made after Start.
    /// </summary>
    void OnCheckBoxClicked(bool isChecked)
    {
        dontAsk = isChecked;
    }

    public void Save()
    {
        // Adds or overwrites, so saving a key twice keeps the last value. A null key throws.
        if (!DontAskAgainList.ContainsKey(key))
        {
            DontAskAgainList.Add(key, dontAsk);
        }
        else
        {
            DontAskAgainList[key] = dontAsk;
        }
    }
}
