/*
 * Data-only component holding a materials index array, an internal texture list and a PaintThrough
 * flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecalableMesh : MonoBehaviour {

    public int[] materials;
    internal List<Texture> textures = new List<Texture>();

    public bool PaintThrough;

    void Start() {
    }
}
