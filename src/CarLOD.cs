/*
 * Tunes per-car detail by camera distance. It measures from the replay camera instead when that
 * camera is enabled. Start prunes the projector list according to the Snow and Sand scene
 * parameters. Update then switches projectors on and off, shrinks their far clip, fades the smoke
 * factor and the player-name label, and scales the team badge.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarLOD : MonoBehaviour {
    public CarVisuals visual;
    public Vector2 projectorFarClipRange = new Vector2(0f, 6f);
    [Range(0f, 1000f)]
    public float projectorDisableDistance = 100f;
    public Vector2 smokeRange = new Vector2(15f, 50f);

    public Camera mainCamera;
    public List<Projector> projectors;
    private Projector dirtProjector;
    [HideInInspector]
    public UILabel playerName;
    [HideInInspector]
    public UITextureDynamic playerTeam;

    public Vector2 playerNameRange = new Vector2(15f, 100f);
    public Vector2 playerTeamRange = new Vector2(1f, 10f);

    void OnEnable() {
    }

    void OnDisable() {
    }

    // Use this for initialization
    void Start() {
        mainCamera = RelayGUIInput.instance.mainCamera.camera;

        // Without snow or sand, the dirt projector is dropped. Otherwise it is kept and remembered
        // so Update never changes its far clip.
        bool snow = SceneParameters.ParamExist("Snow");
        bool sand = SceneParameters.ParamExist("Sand");
        if (!snow && !sand) {
            for (int i = 0; i < projectors.Count; i++) {
                if (projectors[i] == null) {
                    Debug.LogError("null projector : please link projector in CarLOD script");
                    projectors.RemoveAt(i);
                    // Steps back so the element shifted into slot i is checked too. Nulls are
                    // removed before the RemoveAll below reads x.gameObject.
                    i--;
                    continue;
                }
            }
            projectors.RemoveAll(x => x.gameObject.name == "Projector_Dirt");
        }
        else {
            dirtProjector = projectors.Find(x => x.gameObject.name == "Projector_Dirt");
        }
    }


    // Update is called once per frame
    void Update() {
        float distance = (mainCamera.transform.position - transform.position).magnitude;
        if (GameSession.Instance.replayCamera.camera.enabled) {
            distance = (GameSession.Instance.replayCamera.transform.position - transform.position).magnitude;
        }

        //projector
        if (projectors.Count > 0) {
            if (projectors[0] == null) {
                Debug.LogError("Projector is null");
                enabled = false;
                return;
            }
            // The first projector's active state stands in for the whole list.
            if (projectors[0].gameObject.activeInHierarchy) {
                if (distance > projectorDisableDistance) {
                    for (int i = 0; i < projectors.Count; i++) {
                        projectors[i].gameObject.SetActive(false);
                    }
                }
                else {
                    // Far clip falls linearly with distance. At distance 50 with the defaults,
                    // diff is 0.5 and the far clip is 3.
                    float diff = 1f - distance / projectorDisableDistance;
                    float val = diff * (projectorFarClipRange.y - projectorFarClipRange.x) + projectorFarClipRange.x;
                    for (int i = 0; i < projectors.Count; i++) {
                        if (projectors[i] == dirtProjector) continue;
                        projectors[i].farClipPlane = val;
                    }
                }
            }
            else {
                if (distance < projectorDisableDistance) {
                    for (int i = 0; i < projectors.Count; i++) {
                        projectors[i].gameObject.SetActive(true);
                    }
                }
            }
        }

        float ret = Mathf.Clamp(distance, smokeRange.x, smokeRange.y);
        // Gives 1 at or below 15 and 0 at or beyond 50. At 32.5 it gives 1 - 17.5/35 = 0.5.
        ret = 1 - (ret - smokeRange.x) / (smokeRange.y - smokeRange.x);
        visual.smokeFactor = ret;

        // playerName
        if (playerName != null) {
            // Shows the label below 100 and hides it above 101. Between those it stays as it is,
            // which stops flicker at the edge.
            if (distance < playerNameRange.y) {
                if (!playerName.gameObject.activeInHierarchy)
                    playerName.gameObject.SetActive(true);
            }
            else if (distance > playerNameRange.y + 1f) {
                if (playerName.gameObject.activeInHierarchy)
                    playerName.gameObject.SetActive(false);
            }

            float val = Mathf.Clamp(distance, playerNameRange.x, playerNameRange.y);
            val = 1 - (val - playerNameRange.x) / (playerNameRange.y - playerNameRange.x);
            playerName.alpha = val;
            Color c = playerName.effectColor;
            c.a = val;
            playerName.effectColor = c;
        }

        if (playerTeam != null) {
            // With the default max of 10 the divisor is 33, so distance 99 gives scale 3, clamped
            // to 1..10. The implicit Vector2 conversion sets the z scale to 0.
            float scaleFactor = 330f / playerTeamRange.y;
            float val = Mathf.Clamp(distance / scaleFactor, playerTeamRange.x, playerTeamRange.y);
            playerTeam.transform.localScale = new Vector2(val, val);
        }
    }
}
