/*
 * Spawns the AI opponent cars for a race at spawn points held as this object's children. Start
 * picks a car list from Levels by the stored difficulty and pairs each name with the child at the
 * same index. Offline it loads and places each car locally. In multiplayer only the master client
 * hands the cars out round-robin: it creates some itself and sends the rest through
 * createAIOnClient, where only the addressed player creates the networked car and registers it
 * with the lobby.
 */
using UnityEngine;

public class InstantiateAI : Photon.MonoBehaviour
{
    [System.Serializable]
    public class CarsInluded
    {
        public string[] carNames;
    }

    /// <summary>
    /// Start indexes this 0, 1 or 2 by difficulty, so it needs an entry for each difficulty that
    /// can be stored.
    /// </summary>
    public CarsInluded[] Levels;

    NetworkLobby lobby;

    void Awake()
    {
        if (PhotonNetwork.connected)
            photonView.group = 10; // set a specific network group to be removed when the player is destroyed
    }

    // Use this for initialization
    void Start()
    {
        lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
        string d = PlayerPrefsWrapper.GetString("gameDifficulty");
        // "Medium" maps to 1, "Hard" to 2, and any other string to 0.
        int l = (d.Equals("Medium")) ? 1 : ((d.Equals("Hard")) ? 2 : 0);

        // Round-robin cursor: -1 means the master itself, and 0 upward indexes playerList. With
        // two players in the list, five cars go to the master, player 0, player 1, the master,
        // then player 0.
        int j = -1;

        for (int i = 0; i < Levels[l].carNames.Length; ++i)
        {
            string car = Levels[l].carNames[i];
            // Child i is the spawn point for car i, so the object needs at least as many children
            // as the chosen list has names.
            Transform child = transform.GetChild(i);

            if (!NetworkLobby.IsMultiplayer())
            {
                GameObject go = (GameObject)Resources.Load("AICars/" + car);

                if (go != null)
                {
                    GameObject clone = (GameObject)Instantiate(go);
                    clone.transform.position = child.position;
                    clone.transform.forward = child.forward;

                    NetworkRigidbody n = clone.GetComponent<NetworkRigidbody>();
                    n.IsAI = true;
                    n.IsMine = true;
                }
                else
                {
                    Debug.LogError("car model is not found " + car);
                }
            }
            else
            {

                // Non-master clients spawn nothing here; they get their cars from the master's
                // RPCs.
                if (PhotonNetwork.isMasterClient)
                {
                    if (j >= PhotonNetwork.playerList.Length)
                    {
                        j = -1;
                    }

                    // AllBuffered sends the call to everyone, including players who join later,
                    // but createAIOnClient acts only for the addressed player.
                    if (j == -1)
                    {
                        createAIOnClient(PhotonNetwork.player, car, child.position, child.rotation);
                    }
                    else
                    {
                        // call RPC to create ai on a specific online player name
                        photonView.RPC("createAIOnClient", PhotonTargets.AllBuffered, PhotonNetwork.playerList[j], car, child.position, child.rotation);
                    }
                    j++;
                }
            }
        }
    }

    [PunRPC]
    void createAIOnClient(PhotonPlayer player, string carModel, Vector3 pos, Quaternion rot)
    {
        // Only the targeted player spawns the car; every other receiver ignores the call.
        if (PhotonNetwork.player == player)
        {
            GameObject go = (GameObject)Resources.Load("AICars/" + carModel);

            if (go != null)
            {
                // Group 10 matches the photonView group set in Awake.
                GameObject clone = PhotonNetwork.Instantiate("AICars/" + carModel, pos, rot, 10);

                NetworkRigidbody n = clone.GetComponent<NetworkRigidbody>();
                // The random suffix 0 to 9 tells cars of the same model apart, though two cars can
                // still get the same name.
                n.name = carModel + " " + Random.Range(0, 10);
                n.IsAI = true;
                n.IsMultiplayer = true;

                NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
                lobby.photonView.RPC("addPlayer", PhotonTargets.AllBuffered, PhotonNetwork.player, n.name, PhotonNetwork.isMasterClient);
                StartCoroutine(n.SetMultiplayerInfo());
            }
            else
            {
                Debug.LogError("car model is not found " + carModel);
            }
        }
    }

    void OnDestroy()
    {
    }
}
