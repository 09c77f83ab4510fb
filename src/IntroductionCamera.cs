/*
 * Drives an intro camera flight. It plays the parent camera's Animation clip and enables its own
 * Animator, and Play returns the clip length so a caller can time the sequence. Close stops the
 * flight and hands control back to the main camera rig, pointing its look-at script at the
 * player's car. FadeInStart and FadeOutStart turn the camera's flare layer off and on.
 */
using UnityEngine;

public class IntroductionCamera : MonoBehaviour
{
    Camera cam;
    Behaviour flare;
    Animation camAnim;
    Animator alphaAnim;

    public static IntroductionCamera Instance;
    
	void Awake () {
        Debug.Log("IntroductionCamera -> Awake");

        // Camera, flare layer and Animation all come from the parent, so the object must be a
        // direct child of the camera.
        cam = transform.parent.camera;
        flare = (Behaviour)cam.GetComponent("FlareLayer");
        camAnim = transform.parent.animation;
        alphaAnim = GetComponent<Animator>();
      
        Instance = this;

    }

    public void FadeInStart()
    {
        flare.enabled = false;
    }

    public void FadeOutStart()
    {
        flare.enabled = true;
    }

    public float Play()
    {
        Debug.Log("IntroductionCamera -> Play");
        camAnim.Play();
        alphaAnim.enabled = true;
        return camAnim.clip.length;
    }

    public void Close()
    {
        Debug.Log("IntroductionCamera -> Close");
        flare.enabled = true;
        camAnim.Stop();
        // Searches below the main camera for a LookAtTheTarget on a child named "MainCamera".
        var mainCameraLook = utiles.findChildByName<LookAtTheTarget>(PlayMakerProxy.Instance.MainCamera.transform,"MainCamera",false);
        
        if (mainCameraLook)
        {
            if(GameSession.Instance.playerCar != null)
            {
                mainCameraLook.target = GameSession.Instance.playerCar.transform;
            }else
            {
                Debug.LogError("player car is null");
            }
            
            mainCameraLook.transform.localRotation = new Quaternion(0,0,0,0);
            mainCameraLook.enabled = true;
        }
        
        utiles.SetCompnentEnable<CameraControl>(PlayMakerProxy.Instance.MainCamera, true);
        // DontRequireReceiver stops SendMessage from raising an error when nothing handles
        // SwitchToDefaultCam.
        PlayMakerProxy.Instance.MainCamera.SendMessage("SwitchToDefaultCam",SendMessageOptions.DontRequireReceiver);
    }

    public void Disable()
    {
        Debug.Log("IntroductionCamera -> Disable");
        gameObject.SetActive(false);
    }

}
