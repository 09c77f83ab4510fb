/*
 * Writes a display name for the camera index held by cameraControl into the UILabelAnimated on the
 * same GameObject.
 */
using UnityEngine;

public class GetCurrentCameraName : MonoBehaviour
{
    public CameraControl cameraControl;

    public void GetCameraName()
    {
        string camera_name = string.Empty;
        if (cameraControl != null)
        {
            switch (cameraControl.m_currCamera)
            {
                case 0:
                    camera_name = "Front cam";
                    break;
                case 1:
                    // Index 1 is named by game mode: "Ball cam" while a FootballGameController
                    // instance exists, "Cone cam" otherwise.
                    if (FootballGameController.Instance != null)
                    {
                        camera_name = "Ball cam";
                    }
                    else
                    {
                        camera_name = "Cone cam";
                    }
                    break;
                case 2:
                    camera_name = "Dash cam";
                    break;
                case 3:
                    camera_name = "Fixed cam";
                    break;
                case 4:
                    camera_name = "Drift cam";
                    break;
                default:
                    camera_name = string.Empty;
                    break;
            }
        }

        // This runs even when cameraControl is null or the index is unknown, so the label is
        // cleared to empty text in those cases.
        GetComponent<UILabelAnimated>().Text = camera_name;
    }
}
