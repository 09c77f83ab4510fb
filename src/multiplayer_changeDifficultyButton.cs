/*
 * Cycles a label through a configured list of difficulty names. On each step it shows the optional
 * object for the new entry, hides the previous one, saves the name to a preference and sends a
 * message to a forward target. Clicks are handled only on the Photon master client, while
 * SelectDifficulty sets a named entry directly. Start and OnEnable both log an error and disable
 * the component.
 */
using UnityEngine;
using System.Collections;

public class multiplayer_changeDifficultyButton : MonoBehaviour {

    /// <summary>
    /// name is the text shown and stored; activate is an optional object shown only while this
    /// entry is selected.
    /// </summary>
    [System.Serializable]
    public class Difficulty
    {
        public string name;
        public GameObject activate;
    }

    public Difficulty[] difficulties;
    public UILabel label;
    public string pref;
    public GameObject forward;
    public string function;
	
	/// <summary>
	/// Null until the first selection; it tells the next change which object to hide.
	/// </summary>
	Difficulty lastSelected;
    
    void Start() {
		Debug.LogError("prepare to delete. should i keep this ");
		enabled = false;
	}

    void OnEnable()
    {
		Debug.LogError("prepare to delete. should i keep this ");
		enabled = false;
    }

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
		
   		for (int i = 0; i < difficulties.Length; ++i)
        {
			// The current entry is found by comparing its name with the label text. If no entry
			// matches, nothing changes, but forward is still notified below.
			if(difficulties[i].name == label.text)
	        {
				// Wraps past the last entry: with 3 difficulties, index 2 moves to 0.
				int next = i+1;
				if(next >= difficulties.Length) {
					next = 0;
				}
				
				if(lastSelected != null && lastSelected.activate != null) {
					lastSelected.activate.SetActiveRecursively(false);
				}
				label.text = difficulties[next].name;
				if(difficulties[next].activate) {
					difficulties[next].activate.SetActiveRecursively(true);
				}
				lastSelected = difficulties[next];
				
				
				
	            PlayerPrefsWrapper.SetString(pref, difficulties[next].name);
				
				break;
	        }
        }

        if (forward)
        {
            forward.SendMessage(function);
        }
    }
	
	
	/// <summary>
	/// Unlike OnClick, this skips the master-client check and does not notify forward; an unknown
	/// name changes nothing.
	/// </summary>
	public void SelectDifficulty(string name)
    {
        for (int i = 0; i < difficulties.Length; ++i)
        {
            if (difficulties[i].name == name)
            {
                if (lastSelected != null && lastSelected.activate != null)
                {
                    lastSelected.activate.SetActiveRecursively(false);
                }
                label.text = name;
                if (difficulties[i].activate)
                {
                    difficulties[i].activate.SetActiveRecursively(true);
                }
                lastSelected = difficulties[i];

                PlayerPrefsWrapper.SetString(pref, difficulties[i].name);

                break;
            }
        }
    }
}
