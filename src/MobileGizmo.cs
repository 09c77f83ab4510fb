using UnityEngine;

public class MobileGizmo : MonoBehaviour {
    /// <summary>
    /// Kept for touch tracking; nothing reads it here.
    /// </summary>
    Touch[] lastTouches;
    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
    }
}
