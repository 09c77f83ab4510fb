/*
 * Start keeps the scene's lightmaps and sets ambient light, but only if lightmaps exist. OnEnable
 * swaps grass variants, then loads the replacement lightmap, light probes and cubemap named here
 * from Resources and applies each one that loads.
 */
using UnityEngine;

public class ChangeLightmap : MonoBehaviour {
    public string newLightmap;
    public string newProps;
    public string cubeMap;
    public int index;
    public Color Ambient;

    public LightmapData[] lightmaps;

    void Start() {
        if (LightmapSettings.lightmaps == null) return;
        if (LightmapSettings.lightmaps.Length == 0) return;
        lightmaps = LightmapSettings.lightmaps;

        RenderSettings.ambientLight = Ambient;
    }

    void updateGrassInScene() {
        GameObject euroObj = GameObject.Find("euro2016");
        if (euroObj != null) {
            utiles.enableChildrenByName(euroObj.transform, true, "grass_night");
            utiles.enableChildrenByName(euroObj.transform, false, "grass_day");
        }
    }
    void OnEnable() {
        // The grass swap runs before the lightmap check, so it happens even in scenes without
        // lightmaps.
        updateGrassInScene();
        if (LightmapSettings.lightmaps == null || LightmapSettings.lightmaps.Length < 1)
            return;

        if (!string.IsNullOrEmpty(newLightmap)) {
            Texture2D tex = Resources.Load<Texture2D>(newLightmap);
            if (tex != null) {
                LightmapData[] datas = LightmapSettings.lightmaps;
                // index must be below the lightmap count. Otherwise an error is logged and no
                // lightmap change is made.
                if (index >= datas.Length) {
                    Debug.LogError("light map index out of range, index : " + index + ", range : " + datas.Length);
                }
                else {
                    datas[index].lightmapFar = tex;
                    // Writes the edited array back to LightmapSettings so the new texture takes
                    // effect.
                    LightmapSettings.lightmaps = datas;
                }
            }
        }
        if (!string.IsNullOrEmpty(newProps)) {
            LightProbes probs = Resources.Load<LightProbes>(newProps);
            if (probs != null) {
                LightmapSettings.lightProbes = probs;
            }
        }
        if (!string.IsNullOrEmpty(cubeMap)) {
            Cubemap tex = Resources.Load<Cubemap>(cubeMap);
            if (tex != null) {
                SceneParameters.Instance.cubmap = tex;
                // Every CubemapSetter in the scene re-reads the cubemap after it is stored on
                // SceneParameters.
                CubemapSetter[] cubeMapsSetters = FindObjectsOfType<CubemapSetter>();
                foreach (CubemapSetter s in cubeMapsSetters) {
                    s.AssignCubemap();
                }
            }
        }
    }
}
