using UnityEngine;

// "marker" script, when paint-through texture is needed
public class DontPaintThrough : MonoBehaviour {
}
