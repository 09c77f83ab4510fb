/*
 * Debug overlay that shows a frames-per-second count and a large button that turns every object in
 * objs on or off together.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnableTest : MonoBehaviour {
    public List<GameObject> objs;
    bool isEnabled;

    public GUIStyle fpsStyle;

    float elapsed;
    int fpsCounter;
    int fps;


    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        fpsCounter++;
        elapsed += Time.deltaTime;
        // Once more than one second has built up, the frame count becomes the displayed fps and
        // both counters restart. Any time past the one second is dropped.
        if (elapsed > 1f) {
            elapsed = 0f;
            fps = fpsCounter;
            fpsCounter = 0;
        }
    }

    void OnGUI() {
        GUILayout.Label("Fps == " + fps, fpsStyle);
        // The label and the toggle follow objs[0] only, so an empty list fails here.
        isEnabled = objs[0].activeInHierarchy;
        string str = isEnabled ? "Disable" : "Enable";

        if (GUILayout.Button(str, GUILayout.Width(200), GUILayout.Height(200))) {
            for (int i = 0; i < objs.Count; i++) {
                objs[i].SetActive(!isEnabled);
            }
        }
    }
}
