/*
 * At start, replaces the first material slot of a mesh renderer with the scene parameter
 * "FuraiMaterial" when that parameter exists. If no renderer is assigned, the one on this object
 * is used.
 */
using UnityEngine;

public class LoadSceneSpecificMaterial : MonoBehaviour {
    
    public MeshRenderer meshRenderer;
    
    // Use this for initialization
    void Start ()
    {
        if(meshRenderer == null)
            meshRenderer = GetComponent<MeshRenderer>();

        if(meshRenderer != null && meshRenderer.materials.Length > 0 && SceneParameters.ParamExist("FuraiMaterial"))
        {
            // Renderer.materials returns a copy, so the slot is changed in the copy and the whole
            // array is assigned back.
            Material[] materials = meshRenderer.materials;

            materials[0] = SceneParameters.ParamValue("FuraiMaterial", ParamError.DebugError) as Material;

            meshRenderer.materials = materials;
        }
    }

}
