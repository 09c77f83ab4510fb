/*
 * Keeps one loader object alive across scene changes and uses it to move to a requested scene
 * behind a shutter overlay. loadLevel creates the progress-bar prefab once, stores the target
 * scene and start time on it, and calls ShowHide(true) when the target changes; that call
 * activates the loader and finds or spawns a shutter. Update waits for the shutter animation, or
 * goes at once if a shutter was already present, then starts doLoadLevel. That coroutine loads
 * "EmptyScene", then the target, notifies NetworkLobby and calls ShowHide(false) to play the
 * shutter back. The static progressBar is shared by every call and is cleared in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProgressLoadingMultiLevel : MonoBehaviour
{
    ShutterClass shutterObject;
    bool enableUpdate = true;
    private bool shutterAlreadyApplied = false;
    private GameObject shutterGO = null;

    float startingTime = 0;
    string levelToLoad = string.Empty;

	// Use this for initialization
	void Start ()
	{
        DontDestroyOnLoad(this.gameObject);
	}

    void ShowHide(bool val)
    {
        enableUpdate = val;

        gameObject.SetActiveRecursively(val);
        if (val)
        {
            shutterObject = GameObject.FindObjectOfType(typeof(ShutterClass)) as ShutterClass;
            // When a shutter already exists in the scene, Update starts loading at once instead of
            // waiting for its animation to finish.
            shutterAlreadyApplied = shutterObject != null;

            if (!shutterAlreadyApplied)
            {
                shutterGO = Resources.Load("prefs/UI Root (2D) (Shutter2)", typeof(GameObject)) as GameObject;
                shutterGO = Instantiate(shutterGO) as GameObject;
                shutterGO.name = "Shutter Object";
                shutterObject = shutterGO.GetComponentInChildren<ShutterClass>();
                // The spawned shutter persists across scene loads with back_Anim set;
                // ShowHide(false) clears that flag before calling backAnim on the same shutter.
                shutterObject.back_Anim = true;
                DontDestroyOnLoad(shutterGO);
                GuiManager.DestroyLastProgress();
            }
        }
        else
        {
            if (!shutterAlreadyApplied)
            {
                // Hiding reuses the shutter found or spawned when the loader was shown; a new one
                // is spawned only if that reference has been lost.
                var shutterObjectTemp = shutterObject;
                if (shutterObjectTemp == null)
                {
                    shutterGO = Resources.Load("prefs/UI Root (2D) (Shutter2)", typeof(GameObject)) as GameObject;
                    shutterGO = Instantiate(shutterGO) as GameObject;
                    shutterGO.name = "Shutter Object";
                    shutterObjectTemp = shutterGO.GetComponentInChildren<ShutterClass>();
                    DontDestroyOnLoad(shutterGO);
                    GuiManager.DestroyLastProgress();
                }

                shutterObjectTemp.back_Anim = false;
                shutterObjectTemp.backAnim();
            }

            // Reset so the next ShowHide(true) searches the scene for a shutter again.
            shutterAlreadyApplied = false;
        }
    }

    void Update()
	{
        // Checked before the enableUpdate guard, so the timeout runs even after loading has begun.
        // For example, with startingTime 5 it fires once Time.time passes 25. The loadLevel call
        // resets startingTime, so it fires again only after another 20 seconds.
        if (Time.time - startingTime > 20)
        {
            GuiManager.ShowTimeLimitExceeded();
            loadLevel(NetworkChecker.sceneToLoad);
        }

        if (!enableUpdate)
            return;

        // shutterObject is set by ShowHide(true) and must not be null once updates are enabled.
        if(shutterObject.animFinished || shutterAlreadyApplied)
        {
            StartCoroutine("doLoadLevel");
            // Cleared so that doLoadLevel starts only once for each show.
            enableUpdate = false;
        }
	}

    private static GameObject progressBar = null;

    public static void loadLevel(string levelName, Action onBeforeLoad = null)
    {
        OnBeforeLoad = onBeforeLoad;

        levelLoaded = false;
        // The prefab is instantiated once and reused by later calls until it is destroyed, which
        // resets progressBar in OnDestroy.
        if (progressBar == null)
        {
            var o = Resources.Load("prefs/progressBarMeshedMulti", typeof(GameObject)) as GameObject;
            progressBar = Instantiate(o) as GameObject;
        }

        var pr = progressBar.GetComponent<ProgressLoadingMultiLevel>();
        pr.startingTime = Time.time;

        // A target of "EmptyScene" is replaced without calling ShowHide, and doLoadLevel waits
        // until it changes. Repeating a call with the current target only refreshes startingTime.
        if (pr.levelToLoad == "EmptyScene")
        {
            pr.levelToLoad = levelName;
        }
        else if (pr.levelToLoad != levelName)
        {
            pr.levelToLoad = levelName;
            pr.ShowHide(true);
        }
    }

    IEnumerator doLoadLevel()
    {
        while (levelToLoad == "EmptyScene")
        {
            yield return new WaitForEndOfFrame();
        }

        if (OnBeforeLoad != null)
            OnBeforeLoad();

        // The load passes through "EmptyScene" for one frame before the target is loaded.
        Application.LoadLevel("EmptyScene");
        yield return new WaitForEndOfFrame();
        Application.LoadLevel(levelToLoad);
        OnBeforeLoad = null;
	    levelLoaded = true;

        NetworkLobby.Instance.OnLevelLoaded();
        ShowHide(false);
    }

    public static bool levelLoaded = false;

    void OnDestroy()
    {

        if (shutterGO)
        {
            GameObject.DestroyImmediate(shutterGO, true);
        }

        if (progressBar == gameObject)
        {
            progressBar = null;
        }
    }

    void OnDisable()
    {
        
        // With the target nulled, the next loadLevel call always differs from it and therefore
        // shows the loader again.
        levelToLoad = null;
    }

    static Action OnBeforeLoad;


    public static void DoDestroy()
    {
        if (progressBar)
        {
            DestroyImmediate(progressBar, true);
        }
    }
}
