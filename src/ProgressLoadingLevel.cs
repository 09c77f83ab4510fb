/*
 * Runs scene changes through a persistent loading screen with a shutter transition. The static
 * loadLevel creates the loading-screen prefab once, pushes the level onto levelList and shows the
 * screen. Showing finds or spawns a shutter and disables the screen's widgets and every UI camera.
 * Once the shutter animation finishes, or a shutter was already present, Update loads EmptyScene
 * and then the level on top of the stack, synchronously or asynchronously as requested. When
 * loading ends, the screen hides, plays the shutter back and re-enables the UI cameras.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProgressLoadingLevel : MonoBehaviour
{
    #region LevelLoad Info Class
    [System.Serializable]
    public class LevelLoadInfo
    {
        public string name;
        /// <summary>
        /// When true, the level loads with Application.LoadLevel and the screen hides at once;
        /// otherwise LoadLevelAsync is used and Update waits for it.
        /// </summary>
        public bool sync;

        public LevelLoadInfo(string LevelName, bool Sync)
        {
            name = LevelName;
            sync = Sync;
        }
    }
    #endregion
    // Used to pass texture to next scene if needed
    public static string sceneToBeLoaded = string.Empty;
    /// <summary>
    /// Filled by screenShot with a full-screen RGB capture.
    /// </summary>
    public static Texture2D lastScreenSpace;

    /// <summary>
    /// Used as a stack: the last entry is the level being loaded, and earlier entries are where
    /// loadPrevLevel can return.
    /// </summary>
    public List<LevelLoadInfo> levelList = new List<LevelLoadInfo>();
    
    /// <summary>
    /// The single loading-screen instance shared by the static methods; OnDestroy clears it.
    /// </summary>
    public static GameObject progressBar;

    AsyncOperation asyncOperation;

    /// <summary>
    /// True when a shutter already existed at show time. Update then starts loading without waiting
    /// for its animation, and hiding does not play it back.
    /// </summary>
    private bool shutterAlreadyApplied = false;
    private bool called = false;
    UICamera[] allUIcameras;
    UIWidget[] AllMyRenderers;
    private ShutterClass shutterObject = null;

    private void addLevelInfo(string levelName, bool sync)
    {
        levelList.Add(new LevelLoadInfo(levelName, sync));
    }
    private AsyncOperation LoadPrevLevel()
    {
        var name = "mainMenu";
        var sync = false;
        int lastIndx = levelList.Count - 1;
        // Example: [A, B, C] removes C, reads B and removes it, leaving [A]; loadLevel then pushes
        // B again, giving [A, B]. With one entry or none, it loads "mainMenu" instead.
        if (levelList.Count > 1)
        {
            levelList.RemoveAt(lastIndx);
            name = levelList[lastIndx - 1].name;
            sync = levelList[lastIndx - 1].sync;
            levelList.RemoveAt(lastIndx - 1);
        }else
        {
            Debug.LogError("no load stack");
        }
        return loadLevel(name, sync);

    }

    IEnumerator waitForEnd()
    {
        yield return new WaitForEndOfFrame();
    }

    void screenShot()
    {
        StartCoroutine(waitForEnd());

        // Captures the whole screen into lastScreenSpace, then loads EmptyScene.
        lastScreenSpace = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        lastScreenSpace.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        lastScreenSpace.Apply();

        Application.LoadLevel("EmptyScene");
    }


	void Start ()
    {
	    // Keeps the loading screen alive across the EmptyScene load and the target load.
	    DontDestroyOnLoad(gameObject);
	}

    void ShowHide(bool val)
    {
        // The same call activates or deactivates the whole loading-screen hierarchy.
        gameObject.SetActiveRecursively(val);

        if (val)
        {
            asyncOperation = null;
           
            shutterObject = (ShutterClass)FindObjectOfType(typeof(ShutterClass));

            shutterAlreadyApplied = shutterObject != null;
            if (!shutterAlreadyApplied)
            {
                GameObject shutter = Resources.Load("prefs/UI Root (2D) (Shutter2)", typeof(GameObject)) as GameObject;
                shutter = Instantiate(shutter) as GameObject;
                shutterObject = shutter.GetComponentInChildren<ShutterClass>();
                shutterObject.back_Anim = true;
                DontDestroyOnLoad(shutter);
            }

            AllMyRenderers = gameObject.GetComponentsInChildren<UIWidget>();
            if (AllMyRenderers != null)
            {                               
                utiles.SetEnabled(AllMyRenderers, false, "Tip");
            }else
            {
                AllMyRenderers = new UIWidget[0];
            }

            // The cameras are remembered so hiding can turn the same ones back on; the loader's
            // own UICamera is re-enabled right after.
            allUIcameras = (UICamera[])FindObjectsOfType(typeof(UICamera));
            if (allUIcameras != null)
            {
                utiles.SetEnabled(allUIcameras, false, "Tip");
            }

            UICamera uICamera = gameObject.GetComponentInChildren<UICamera>();
            if(uICamera)
                uICamera.enabled = true;
        }
        else
        {
            if(!shutterAlreadyApplied)
            {
                // A new shutter is spawned if the cached one no longer exists, so the back
                // animation plays whenever showing did not find a shutter.
                ShutterClass shutterObject = this.shutterObject;
                if (shutterObject == null)
                {
                    GameObject shutter = Resources.Load("prefs/UI Root (2D) (Shutter2)", typeof(GameObject)) as GameObject;
                    shutter = Instantiate(shutter) as GameObject;
                    shutterObject = shutter.GetComponentInChildren<ShutterClass>();
                    DontDestroyOnLoad(shutter);
                }
                shutterObject.back_Anim = false;
                shutterObject.backAnim();
            }
            shutterAlreadyApplied = false;
            if (allUIcameras != null)
            {
               
                utiles.SetEnabled(allUIcameras, true, string.Empty);
            }
        }
    }

    void Update()
    {
        // Requires ShowHide(true) to have run first, since that sets shutterObject.
        if (shutterObject.animFinished || shutterAlreadyApplied)
        {
            if (AllMyRenderers != null)
            {

                utiles.SetEnabled(AllMyRenderers, true, "Tip");
                // Clearing AllMyRenderers makes this block run once per show.
                AllMyRenderers = null;
                int lastIndx = levelList.Count - 1;
                if(SoundManager.Instance)
                {
                    SoundManager.Instance.StopAllAudio();
                }
                
                Application.LoadLevel("EmptyScene");
                // The top of the stack is the level pushed by the last loadLevel call.
                LoadLevel(levelList[lastIndx].name, levelList[lastIndx].sync);

            }          
        }
      
        // Async loads finish here; synchronous ones hide the screen directly from LoadLevel.
        if (asyncOperation != null && asyncOperation.isDone)
        {
            ShowHide(false);           
        }
    }

    #region Static Methods

    public static AsyncOperation loadLevel(string levelName, bool sync)
    {
        if (progressBar == null)
        {
           
            GameObject progress = Resources.Load("prefs/progressBarMeshed", typeof(GameObject)) as GameObject;
            progressBar = Instantiate(progress) as GameObject;
        }
        ProgressLoadingLevel loader = progressBar.GetComponent<ProgressLoadingLevel>();
        loader.addLevelInfo(levelName, sync);
        loader.ShowHide(true);
        // Always returns null; the load itself starts later from Update.
        return null;
    }

    public static AsyncOperation loadPrevLevel()
    {
        if (progressBar == null)
        {
            GameObject progress = Resources.Load("prefs/progressBarMeshed", typeof(GameObject)) as GameObject;
            progressBar = Instantiate(progress) as GameObject;
        }
        ProgressLoadingLevel loader = progressBar.GetComponent<ProgressLoadingLevel>();
        return loader.LoadPrevLevel();
    }
    #endregion

    AsyncOperation LoadLevel(string levelName, bool sync)
    {
        if (sync)
        {
            Application.LoadLevel(levelName);
            ShowHide(false);

            return null;
        }


        // Asynchronous loads disconnect from Photon first; synchronous ones leave the connection
        // alone.
        if (PhotonNetwork.connected)
        {
            Debug.Log("Disconnecting from Server");
            PhotonNetwork.Disconnect();
        }
        asyncOperation = Application.LoadLevelAsync(levelName);
        return asyncOperation;

    }
    void OnDestroy()
    {
        // Only the registered instance clears the static reference, so the next loadLevel creates
        // a fresh one.
        if (progressBar == gameObject)
        {
            progressBar = null;
        }
    }
}
