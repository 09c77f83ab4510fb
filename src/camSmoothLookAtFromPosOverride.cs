using UnityEngine;

/// <summary>
/// this is used for camera tracking.
/// </summary>
public class CamSmoothLookAtFromPosOverride : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Damping of camera to follow object.
    /// </summary>
    public float Damping = 6;
    /// <summary>
    /// z poistion of camera.
    /// </summary>
    public float PositionZ = -8.5f;

    /// <summary>
    /// y position of camera.
    /// </summary>
    public float PositionY = 2f;
    #endregion

    #region Functions
    // Use this for initialization
    private void Start()
    {
        // Overrides the shared follow-camera settings only when this object is the player car, and
        // only once, at start.
        if (GameSession.Instance.playerCar == gameObject)
        {
            GameSession.Instance.camLookAt.damping = Damping;
            GameSession.Instance.camLookAt.positionZ = PositionZ;
            GameSession.Instance.camLookAt.positionY = PositionY;
        }
    }
    #endregion
}
