/*
 * MonoBehaviour with empty Start and Update hooks and no state.
 */
using UnityEngine;

public class GameDataHelper : MonoBehaviour {
    void Start()
    {
    }

    void Update()
    {
    }
    
}
