using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One request: its URL, results, error, failure count and completion callback.
/// </summary>
public class DownloadTask {
    public DownloadTaskState state = DownloadTaskState.None;
    public string id;
    public string url;
    public object userData;
    public Texture2D texture;
    public string text;
    /// <summary>
    /// Empty means the last attempt succeeded. The download coroutine rewrites this field after
    /// every attempt.
    /// </summary>
    public string error = string.Empty;
    public int failsCount;
    public System.Action<DownloadTask> onDone;
}

public class DownloadManager : MonoBehaviour {
    public static int MaxDownload = 5;
    public static DownloadManager instance = null;
    /// <summary>
    /// Sum of bytesDownloaded over successful downloads. TextureSize estimates decoded memory as
    /// width*height*4, so a 256x256 texture adds 262144.
    /// </summary>
    public static float DownloadSize = 0; // byte
    public static float TextureSize = 0; // byte
    public static List<DownloadTask> succeed = new List<DownloadTask>();
    public static List<DownloadTask> retry = new List<DownloadTask>();
    public static List<DownloadTask> faild = new List<DownloadTask>();
    public static List<DownloadTask> toDownload = new List<DownloadTask>();
    public static List<DownloadTask> downloading = new List<DownloadTask>();


    /// <summary>
    /// Runs on first use of any static member. It finds an existing component or, only in play
    /// mode, creates one on a new GameObject.
    /// </summary>
    static DownloadManager() {
        instance = GameObject.FindObjectOfType<DownloadManager>();
        if (instance == null && Application.isPlaying) {
            instance = new GameObject("DownloadManager").AddComponent<DownloadManager>();
        }
        if (instance != null) instance.Init();
    }

    void Awake() {
        if (instance != null && instance != this) Destroy(gameObject);
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy() { }

    void OnApplicationQuit() {
        Destroy(gameObject);
    }

    public void Init() { }

    /// <summary>
    /// Searches only succeed, so it returns null while a task is still queued, retrying or failed.
    /// </summary>
    public static DownloadTask GetByUserId(string id) {
        DownloadTask db = succeed.Find(x => x.id == id);
        return db;
    }

    /// <summary>
    /// Registers an already loaded texture as done, so a later Download of that URL returns it with
    /// no request. A URL already in succeed is logged and ignored.
    /// </summary>
    public static void AddTexture(string url, Texture2D texture, string id) {
        Debug.Log("====================== AddTexture url " + url + " id " + id);
        DownloadTask d = succeed.Find(x => x.url == url);
        if (d != null) {
            Debug.LogError("Already exists, can not add " + url + " for user " + id);
            return;
        }
        DownloadTask dt = new DownloadTask();
        dt.id = id;
        dt.url = url;
        dt.texture = texture;
        succeed.Add(dt);
        return;
    }

    /// <summary>
    /// Only a finished task calls onDone immediately. A task that is still pending is returned as
    /// it is, and the onDone passed here is not attached to it.
    /// </summary>
    public static DownloadTask Download(string url, object userData, System.Action<DownloadTask> onDone) {
        DownloadTask d = succeed.Find(x => x.url == url);
        if (d != null) {
            if (onDone != null)
                onDone(d);
            return d;
        }
        d = downloading.Find(x => x.url == url);
        if (d != null) {
            Debug.LogError("please wait already downloading...");
            return d;
        }
        d = toDownload.Find(x => x.url == url);
        if (d != null) {
            Debug.LogError("please wait, will download this...");
            return d;
        }
        d = retry.Find(x => x.url == url);
        if (d != null) {
            Debug.LogError("will try download automaticly");
            return d;
        }
        d = faild.Find(x => x.url == url);
        if (d != null) {
            Debug.LogError("can not download this " + url);
            return d;
        }

        d = new DownloadTask();
        d.url = url;

        d.userData = userData;
        d.onDone = onDone;
        toDownload.Add(d);

        return d;
    }

    /// <summary>
    /// On a finished match, this returns the cached task and calls the cached task's callback, not
    /// d's.
    /// </summary>
    public static DownloadTask Download(DownloadTask d) {
        DownloadTask df = succeed.Find(x => x.url == d.url);
        if (df != null) {
            Debug.LogError("donload already done");
            df.error = string.Empty;
            if (df.onDone != null)
                df.onDone(df);
            return df;
        }
        df = downloading.Find(x => x.url == d.url);
        if (df != null) {
            Debug.LogError("please wait already downloading...");
            return df;
        }
        df = toDownload.Find(x => x.url == d.url);
        if (df != null) {
            Debug.LogError("please wait, will download this...");
            return df;
        }
        df = retry.Find(x => x.url == d.url);
        if (df != null) {
            Debug.LogError("will try download automaticly");
            return df;
        }
        df = faild.Find(x => x.url == d.url);
        if (df != null) {
            Debug.LogError("can not download this");
            return df;
        }
        toDownload.Add(d);

        return d;
    }

    /// <summary>
    /// Unlike Download, a finished match calls d's own callback with the cached task and returns d,
    /// whose result fields stay unfilled.
    /// </summary>
    public static DownloadTask MyDownload(DownloadTask d) {
        DownloadTask df = succeed.Find(x => x.url == d.url);
        if (df != null) {
            Debug.LogError("donload already done");
            d.error = string.Empty;
            if (d.onDone != null)
                d.onDone(df);
            return d;
        }
        df = downloading.Find(x => x.url == d.url);
        if (df != null) {
            Debug.LogError("please wait already downloading...");
            return df;
        }
        df = toDownload.Find(x => x.url == d.url);
        if (df != null) {
            Debug.LogError("please wait, will download this...");
            return df;
        }
        df = retry.Find(x => x.url == d.url);
        if (df != null) {
            Debug.LogError("will try download automaticly");
            return df;
        }
        df = faild.Find(x => x.url == d.url);
        if (df != null) {
            Debug.LogError("can not download this");
            return df;
        }
        toDownload.Add(d);

        return d;
    }

    public void SetHighstPriority(string url) {

    }

    IEnumerator download(DownloadTask d) {
        downloading.Add(d);
        d.state = DownloadTaskState.Downloading;
        toDownload.Remove(d);
        WWW www = new WWW(d.url);

        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            d.text = www.text;
            d.error = string.Empty;
            d.texture = www.texture;

            DownloadSize += www.bytesDownloaded;
            if (www.texture != null) {
                TextureSize += www.texture.width * www.texture.height * 4;
            }
        }
        else {
            // Each failure adds one. Update moves the task to faild at 3, which means three
            // attempts in total.
            d.failsCount++;
            d.text = string.Empty;
            d.error = www.error;
        }
        d.state = DownloadTaskState.Done;
        downloading.Remove(d);
        // onDone fires on both success and failure, so callbacks must check error.
        if (string.IsNullOrEmpty(www.error)) {
            succeed.Add(d);
            if (d.onDone != null)
                d.onDone(d);
        }
        else {
            Debug.LogError("download fail " + d.url + " error => " + d.error + " failsCount " + d.failsCount);
            retry.Add(d);
            if (d.onDone != null)
                d.onDone(d);
        }
    }

    void Update() {
        if (toDownload.Count > 0 && downloading.Count < MaxDownload) {
            StartCoroutine(download(toDownload[0]));
        }
        else if (retry.Count > 0 && downloading.Count < MaxDownload) {
            DownloadTask d = retry[0];
            retry.Remove(d);
            // A task that fails a first time has a count of 1 and is re-queued. After its third
            // failure it goes to faild, and later Download calls return it unchanged.
            if (d.failsCount < 3) {
                d.error = string.Empty;
                d.state = DownloadTaskState.None;
                toDownload.Add(d);
            }
            else {
                faild.Add(d);
            }
        }
    }

}
