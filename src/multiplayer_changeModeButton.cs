/*
 * Lets the master client cycle through named game modes. Each mode can show an optional object
 * while selected, and the chosen name is kept in a preference and reported to a forward target by
 * message. On enable all mode objects are hidden, and the stored name is restored or replaced by
 * the first mode. SelectMode picks a mode by name without the master check or the forward message.
 */
using UnityEngine;
using System.Collections;

public class multiplayer_changeModeButton : MonoBehaviour {

    [System.Serializable]
    public class Mode
    {
        /// <summary>
        /// Shown in the label, stored in the preference and used to find the current entry.
        /// </summary>
        public string name;
        public GameObject activate;
    }

    public Mode[] modes;
    public UILabel label;
    public string pref;
    public GameObject forward;
    public string function;
	
	/// <summary>
	/// Assigned only when the chosen mode has an object, so a mode without one leaves the previous
	/// value in place.
	/// </summary>
	Mode lastSelected;

    void Start()
    {

    }

    void OnEnable()
    {
        // Hides every mode object first, so only the restored mode's object is left visible.
        foreach (Mode mode in modes)
        {
            if (mode.activate)
            {
                mode.activate.SetActiveRecursively(false);
            }
        }

        if (modes.Length > 0)
        {
            bool exist = false;
            // When nothing is stored, the fallback string "modePref" is compared like any name;
            // unless a mode has that name, the first mode is chosen and saved.
            string val = PlayerPrefsWrapper.GetString(pref, "modePref");
            string v = val;

            foreach (Mode mode in modes)
            {
                if (mode.name == v)
                {
                    exist = true;
                    if (mode.activate)
                    {
                        mode.activate.SetActiveRecursively(true);
						lastSelected = mode;
                    }

                    break;
                }
            }

            if (exist)
            {
                label.text = val;
            }
            else
            {
                label.text = modes[0].name;

                if (modes[0].activate)
                {
                    modes[0].activate.SetActiveRecursively(true);
					lastSelected = modes[0];
                }

                PlayerPrefsWrapper.SetString(pref, modes[0].name);
            }
        }

        StartCoroutine(init());
    }

    /// <summary>
    /// Polls every 0.1 s until connected; only the master client sends the message.
    /// </summary>
    IEnumerator init()
    {
        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (forward && PhotonNetwork.isMasterClient)
        {
            forward.SendMessage(function);
        }
    }

    void OnClick()
    {
		if (!PhotonNetwork.isMasterClient)
        {
			return;
        }
		
        for (int i = 0; i < modes.Length; ++i )
        {
            // The current mode is found through the label text. If no mode matches, nothing
            // changes, but forward is still notified.
            if (modes[i].name == label.text)
            {
                // Wraps around: with three modes, index 2 moves to 0.
                int next = i + 1;
                if (next >= modes.Length)
                {
                    next = 0;
                }
				
				if(lastSelected != null && lastSelected.activate != null) {
					lastSelected.activate.SetActiveRecursively(false);
				}
                label.text = modes[next].name;
                if (modes[next].activate)
                {
                    modes[next].activate.SetActiveRecursively(true);
                }
				lastSelected = modes[next];

                
                PlayerPrefsWrapper.SetString(pref, modes[next].name);

                break;
            }
        }

        if (forward)
        {
            forward.SendMessage(function);
        }
    }
    
    /// <summary>
    /// An unknown name changes nothing; a match updates the label, objects and preference but sends
    /// no message to forward.
    /// </summary>
    public void SelectMode(string name)
    {
        for (int i = 0; i < modes.Length; ++i )
        {
            if (modes[i].name == name)
            {
                if (lastSelected!= null && lastSelected.activate != null)
                {
                    lastSelected.activate.SetActiveRecursively(false);
                }
                label.text = name;
                if (modes[i].activate)
                {
                    modes[i].activate.SetActiveRecursively(true);
                }
                lastSelected = modes[i];

                PlayerPrefsWrapper.SetString(pref, modes[i].name);

                break;
            }
        }
    }
}
