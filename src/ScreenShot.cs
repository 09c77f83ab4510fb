/*
 * Takes a screenshot through a chain of delayed calls. PrepareScreenShot locks camera input and
 * reverses the GUI animations, Show swaps the hideGui and showGui sets, PlayEffect plays the
 * flash, and TakeScreenShot captures the frame to a file and adds it to the gallery.
 * CloseScreenShot undoes the lock and GUI changes, and Hide restores the object sets.
 * screenshotclick blocks a second PrepareScreenShot until the capture step runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;
using Prime31;

public class ScreenShot : MonoBehaviour {

    public GameObject[] hideGui;
	public GameObject[] showGui;
    public GameObject screenShotAnimation;

	bool screenshotclick = false;

    void Start () {
	
	}

    private void PrepareScreenShot()
    {
        if (screenshotclick)
            return;

        screenshotclick = true;

        CameraRotate.instance.inputEnabled = false;
        
        // Half a second is used unless the projector GUI reports its own hide duration.
        float wait = 0.5f;

        if (ProjectorNGUI.Instance != null)
        {
            wait = ProjectorNGUI.Instance.HideGUI();
        }
        
        GameObject[] hidegui_ = hideGui;

        foreach (GameObject obj in hidegui_)
        {
            Animation[] guiAnims = obj.GetComponents<Animation>();

            if (guiAnims.Length > 0)
            {
                foreach (Animation anim in guiAnims)
                {
                    string aName = anim.clip.name;
                    // A speed of -1 with normalizedTime 1 plays the clip backwards from its end;
                    // Sample applies that end pose at once, before playback starts.
                    anim[aName].speed = -1;
                    anim[aName].normalizedTime = 1;
                    anim.Sample();
                    anim.Play();
                }
            }
        }
       
		Invoke("Show", wait);
    }

	private void Show()
    {
        foreach (GameObject item in hideGui)
        {
            item.SetActive(false);
        }

        GameObject[] showgui_ = showGui;

        foreach (GameObject item in showgui_)
        {
            item.SetActive(true);
        }

        PlayEffect();
    }


    private void PlayEffect()
    {
		screenShotAnimation.SetActive(true);

		if(screenShotAnimation.audio != null)
			screenShotAnimation.audio.Play();

        // The capture runs 0.66 s after the effect starts, and StopAnim deactivates the effect
        // before the frame is read at end of frame.
        Invoke("TakeScreenShot", 0.66f);
    }

    private void TakeScreenShot()
    {
        StopAnim();
        
		Debug.Log("------------Take snapshot--------------2");

		StartCoroutine(saveScreenshotToSDCard((imagePath) => {
			Debug.Log("Screenshot taken and saved to: " + imagePath);

			bool didSave = Prime31.EtceteraAndroid.saveImageToGallery(imagePath, "TurboLeagueSnap");
			Debug.Log("did save: "+didSave);
		}));

		// The flag clears as soon as the capture coroutine is started, before the frame has
		// actually been read.
		screenshotclick = false;
    }

    private void StopAnim()
    {
        screenShotAnimation.SetActive(false);
    }


    /// <summary>
    /// ReadPixels must wait for WaitForEndOfFrame so the finished frame, GUI included, is in the
    /// buffer; the texture is destroyed once its PNG bytes are encoded.
    /// </summary>
    IEnumerator saveScreenshotToSDCard (Action<string> completionHandler){
        Debug.Log("saveScreenshotToSDCard start");
        // wait until the end of the frame so everything from the GUI is finished being rendered
        yield return new WaitForEndOfFrame();
                
        // create a new texture and read from the device's current screen, then encode it and get the bytes
        var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        var bytes = tex.EncodeToPNG();
        Destroy(tex);
        
        // write it to a path on the SD card
        var path = System.IO.Path.Combine(Application.persistentDataPath, "screenshot.jpg");

        File.WriteAllBytes(path, bytes);
        
        // notify any listeners that the screenshot has been taken and was saved to the given path
        Debug.Log("saveScreenshotToSDCard done");
        completionHandler(path);
    }

	private void CloseScreenShot() {
		
		CameraRotate.instance.inputEnabled = true;

		if (ProjectorNGUI.Instance != null) {
			ProjectorNGUI.Instance.ShowGUI();
		}
		
		GameObject[] showgui_ = showGui;
		
		foreach (GameObject obj in showgui_) {
			Animation[] guiAnims = obj.GetComponents<Animation>();
			
			if (guiAnims.Length > 0) {
				foreach (Animation anim in guiAnims) {
					string aName = anim.clip.name;
					anim[aName].speed = -1;
					anim[aName].normalizedTime = 1;
					anim.Sample();
					anim.Play();
				}
				
				// Each animated object schedules Hide after its longest clip, while an object
				// without animations calls Hide at once, and each call toggles both whole sets.
				Invoke("Hide", guiAnims.ToList().Max(x => x.clip.length));
			} else {
				Hide();
			}
		}
	}

	private void Hide() {
		foreach (GameObject item in showGui) {
			item.SetActive(false);
		}
		
		GameObject[] hidegui_ = hideGui;
		
		foreach (GameObject item in hidegui_) {
			item.SetActive(true);
		}
	}
}
