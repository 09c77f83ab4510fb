/*
 * Moves the object in a straight line from p1 toward p2 over duration seconds, then jumps back to
 * p1 and repeats.
 */
using UnityEngine;

public class MoveTest : MonoBehaviour {
    public Vector3 p1;
    public Vector3 p2;
    public float duration;

    bool phase;
    float elapsed;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        elapsed += Time.deltaTime;

        // Wraps elapsed back into the range up to duration. For example, with duration 2 and
        // elapsed 5.1, this gives 1.1, which places the object 55% of the way to p2. A duration of
        // 0 skips the loop.
        while (elapsed > duration && duration > 0) {
            elapsed -= duration;
        }
        if (phase) {
            transform.position = p1 + (p2 - p1) * elapsed / duration;
        }
        else {
            transform.position = p1 + (p2 - p1) * elapsed / duration;
        }
    }
}
