/*
 * Lets the master client cycle a label through a list of lap counts, saving the chosen value to a
 * preference and messaging a forward target. On enable the stored value is checked against the
 * list and replaced by the first entry if absent. A coroutine then waits for a Photon connection
 * and notifies forward once from the master client.
 */
using UnityEngine;
using System.Collections;

public class multiplayer_changeLap : MonoBehaviour {

    public int[] lapes;

    private UILabel label;
    public string pref;
    public GameObject forward;
    public string function;
    
    /// <summary>
    /// OnEnable runs before Start, so its setup and coroutine start before this disables the
    /// component; disabling a MonoBehaviour does not stop its running coroutines.
    /// </summary>
    void Start() {
		Debug.LogError("prepare to delete. should i keep this ");
		enabled = false;
	}

    void OnEnable()
    {
        if (label == null)
        {
            label = GetComponentInChildren<UILabel>();
        }

        // The stored value defaults to 1. If it is not in the list, the first entry is shown and
        // written back: with lapes {3, 5, 10}, a stored 1 becomes 3.
        if (lapes.Length > 0)
        {
            bool exist = false;
            int val = PlayerPrefsWrapper.GetInt(pref, 1);
            int v = val;

            for (int i = 0; i < lapes.Length; ++i )
            {
                if (lapes[i] == v)
                {
                    exist = true;
                    break;
                }
            }

            if (exist)
            {
                label.text = val.ToString();
            }
            else
            {
                label.text = lapes[0].ToString();

                PlayerPrefsWrapper.SetInt(pref, lapes[0]);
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

        for (int i = 0; i < lapes.Length; ++i)
        {
            // The label text and the entry's string form must match exactly; a label showing
            // something else makes the loop do nothing.
            if (lapes[i].ToString() == label.text )
            {
                int next = i + 1;
                if (next >= lapes.Length)
                {
                    next = 0;
                }

                label.text = lapes[next].ToString();

                PlayerPrefsWrapper.SetInt(pref, lapes[next]);

                break;
            }
        }

        if (forward)
        {
            forward.SendMessage(function);
        }
    }
}
