/*
 * Does the same job as the lap selector, but for a list of maximum player counts. The label shows
 * the current choice, a preference stores it, master-client clicks cycle it, and the forward
 * target gets a message after connecting and after each click. Here too Start logs an error and
 * disables the component.
 */
using UnityEngine;
using System.Collections;

public class multiplayer_changeMaxPlayers : MonoBehaviour {

    public int[] players;

    private UILabel label;
    public string pref;
    public GameObject forward;
    public string function;
    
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

        if (players.Length > 0)
        {
            bool exist = false;
            // The stored value defaults to 4. If it is not in the list, the first entry is used
            // and saved, so players {2, 6} with a stored 4 gives 2.
            int val = PlayerPrefsWrapper.GetInt(pref, 4);
            int v = val;

            for (int i = 0; i < players.Length; ++i )
            {
                if (players[i] == v)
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
                label.text = players[0].ToString();

                PlayerPrefsWrapper.SetInt(pref, players[0]);
            }
        }
        
        StartCoroutine(init());
    }

    /// <summary>
    /// Waits in 0.1 s steps until Photon is connected, then only the master client messages
    /// forward.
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

        for (int i = 0; i < players.Length; ++i)
        {
            if (players[i].ToString() == label.text)
            {
                // Wraps to the first entry: with players {2, 4, 6, 8}, clicking at 8 shows 2.
                int next = i + 1;
                if (next >= players.Length)
                {
                    next = 0;
                }

                label.text = players[next].ToString();

                PlayerPrefsWrapper.SetInt(pref, players[next]);

                break;
            }
        }

        if (forward)
        {
            forward.SendMessage(function);
        }
    }
}
