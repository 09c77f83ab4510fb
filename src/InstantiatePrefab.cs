/*
 * Spawns the prefab once at start, but only in the "Drift War" mode and only offline. In other
 * modes the component disables itself, and online it spawns nothing.
 */
using UnityEngine;

public class InstantiatePrefab : MonoBehaviour
{
    public GameObject prefab;
    public Vector3 pos;
    public Quaternion rot;

    // Use this for initialization
    void Start()
    {
        string gameType = PlayerPrefsWrapper.GetString("gameMode");

        // The comparison is exact and case-sensitive.
        if (gameType != "Drift War")
        {
            enabled = false;
        }
        else
        {
            if (NetworkLobby.IsMultiplayer())
            {
                if (PhotonNetwork.isMasterClient)
                {
                    Debug.LogError("are we using this?");
                }
            }
            else
            {
                Instantiate(prefab);
            }
        }


    }
}
