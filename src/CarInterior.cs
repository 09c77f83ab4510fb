/*
 * Switches a car between detailed (hi) and simple (lo) interior and steering models, together with
 * the in-car speedometer and a direction cone. It also points that cone at the current goal
 * object.
 */
using UnityEngine;

public class CarInterior : MonoBehaviour {
    public GameObject Interior_hi, Interior_lo;
    public GameObject steering_hi, steering_lo;
    public GameObject incarSpeedometer;
    public LookAtTheTarget coneDir;

    // Use this for initialization
    void Start() {
        ShowInterior(false);
    }

    public void ReTarget() {
        if (!coneDir)
            return;
        // Priority order is the ChangeTarget target first, then the multiplayer time-trial cone,
        // then the single-player cone. When a FootballGameController exists and there is no
        // ChangeTarget target, the cone keeps its old target.
        if (ChangeTarget.instance != null && ChangeTarget.instance.Target != null) {
            coneDir.target = ChangeTarget.instance.Target.transform;
        }
        else if (FootballGameController.Instance == null) {
            if (InitializeMultiplayerTimeTrialMode.instance.enabled && InitializeMultiplayerTimeTrialMode.instance.nextCone) {
                coneDir.target = InitializeMultiplayerTimeTrialMode.instance.nextCone.transform;
            }
            else if (InitializeTimeTrialMode.instance.enabled && InitializeTimeTrialMode.instance.nextCone) {
                coneDir.target = InitializeTimeTrialMode.instance.nextCone.transform;
            }
            else {
                coneDir.target = null;
            }
        }
    }


    /// <summary>
    /// Each hi/lo pair is set opposite, so exactly one of each assigned pair is active.
    /// </summary>
    public void ShowInterior(bool show) {
        if (Interior_hi)
            Interior_hi.SetActive(show);
        if (Interior_lo)
            Interior_lo.SetActive(!show);
        if (steering_hi)
            steering_hi.SetActive(show);
        if (steering_lo)
            steering_lo.SetActive(!show);

        if (incarSpeedometer)
            incarSpeedometer.SetActive(show);

        if (coneDir)
            coneDir.gameObject.SetActive(show);
    }
}
