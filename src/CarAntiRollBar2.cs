/*
 * Each frame this reads the car's roll (z) and pitch (x) angles. When either angle passes
 * rollThreshold, it shifts the centerOffMass marker sideways and down from its starting local
 * position, tells CarControl to re-apply the center of mass, and limits angular velocity.
 * OnCarRespawned resets the marker and starts a countdown in Update that holds angular drag high
 * for a short time.
 */
using UnityEngine;

public class CarAntiRollBar2 : MonoBehaviour {
    public bool apply = true;
    public Transform centerOffMass;

    private Vector3 orginalCenterPos = new Vector3();
    public float maxRoll = 30f;
    public float rollThreshold = 3f;
    public float sideRange = 0.4f;
    public float downRange = 0.4f;
    private CarControl control;
    public float currentAngleX;
    public float currentAngleZ;
    public float currentAngularVel;

    void Awake() {
        // Keeps the configured drag so the respawn countdown can restore it after forcing 1000.
        angularDrag = this.rigidbody.angularDrag;
    }

    // Use this for initialization
    void Start() {
        orginalCenterPos = centerOffMass.localPosition;
        control = this.gameObject.GetComponent<CarControl>();
    }

    private Vector3 temp1;
    private Vector3 temp2;
    private int respawned = 0;
    private float angularDrag;

    // Update is called once per frame
    void Update() {
        // Counts down from 30. The first frame sets drag to 1000, and the 30th Update restores the
        // saved value.
        if (respawned == 30) {
            this.rigidbody.angularDrag = 1000f;
            respawned--;
        }
        else if (respawned > 1) {
            respawned--;
        }
        else if (respawned == 1) {
            this.rigidbody.angularDrag = angularDrag;
            respawned--;
        }

        
        temp1 = transform.localEulerAngles;
        
        currentAngularVel = rigidbody.angularVelocity.magnitude;
        
        // Euler angles are 0..360, so 350 becomes -10 and the sign gives the tilt direction.
        if (temp1.x > 180) {
            temp1.x -= 360f;
        }
        if (temp1.z > 180) {
            temp1.z -= 360f;
        }
        currentAngleX = temp1.x;
        currentAngleZ = temp1.z;

        bool appliedForce = false;

        if (Mathf.Abs(currentAngleZ) >= rollThreshold) {
            temp2 = orginalCenterPos;

            float newRollThreshold = maxRoll - rollThreshold;
            // 1 - diff equals (angle - rollThreshold*sign(angle)) / (maxRoll - rollThreshold), so
            // the offset grows linearly from 0 at the threshold. With the defaults and z = 10, the
            // side offset is 0.4*7/27 ≈ 0.10. With z = -10 it is ≈ -0.10. There is no clamp past
            // maxRoll.
            float diff = ((newRollThreshold - temp1.z + rollThreshold * Mathf.Sign(temp1.z)) / newRollThreshold);
            float adjustedSideRange = sideRange - sideRange * diff;
            float adjustedDownRange = downRange - downRange * diff;

            temp2.x += adjustedSideRange;
            temp2.y -= Mathf.Abs(adjustedDownRange);


            appliedForce = true;
        }



        if (Mathf.Abs(currentAngleX) >= rollThreshold) {
            // This starts again from the original position, so when both angles pass the threshold
            // only the pitch offset is kept.
            temp2 = orginalCenterPos;

            float newRollThreshold = maxRoll - rollThreshold;
            float diff = ((newRollThreshold - temp1.x + rollThreshold * Mathf.Sign(temp1.x)) / newRollThreshold);

            float adjustedSideRange = sideRange - sideRange * diff;
            float adjustedDownRange = downRange - downRange * diff;

            temp2.z -= adjustedSideRange;
            temp2.y -= Mathf.Abs(adjustedDownRange);

            appliedForce = true;
        }

        // Moving the marker alone changes nothing until FixCenterOfMass is called. The angular
        // velocity cap is 1 while tilted and 10 otherwise.
        if (appliedForce) {
            centerOffMass.localPosition = temp2;
            control.FixCenterOfMass();
            rigidbody.maxAngularVelocity = 1f;
        }
        else {
            centerOffMass.localPosition = orginalCenterPos;
            control.FixCenterOfMass();
            rigidbody.maxAngularVelocity = 10f;
        }
    }

    void OnCarRespawned() {
        Debug.Log("CarAntiRollBar2 : ResetCar");
        centerOffMass.localPosition = orginalCenterPos;
        if (control)
            control.FixCenterOfMass();

        respawned = 30;
    }
}
