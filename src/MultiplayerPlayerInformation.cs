/*
 * Holds one player's multiplayer state in public fields: Photon player, name, score, object,
 * readiness, start position and flags. Its Unity message handlers are empty.
 */
using UnityEngine;

public class MultiplayerPlayerInformation : MonoBehaviour
{

    public string name;
    public PhotonPlayer player;
    public int score;
    public GameObject playerObject;
    public bool readyToStart;
    public string state = "";
    public Vector3 startPosition;
    public bool disconnected;
    public bool isServer;

    void Start()
    {}

    void OnSelectItem()
    {

    }

    void OnUnSelectItem()
    {
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
        }
    }
}
