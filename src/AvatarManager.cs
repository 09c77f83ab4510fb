/*
 * Fetches, caches and uploads the signed-in player's avatar through one scene instance. Awake
 * publishes the instance and fills the three static size slots with the default texture. Start and
 * later sign-in changes request all three sizes. Each request is a coroutine that posts the user
 * id to the server for an avatar URL, then hands a DownloadTask to DownloadManager; its callback
 * stores the texture by size and fires OnAvatarChanged. UploadImage posts a JPG and, on success,
 * uses it for all three sizes.
 */
using LitJson;
using UnityEngine;
using System.Collections;

public class AvatarManager : MonoBehaviour
{
    public enum AvatarSize
    {
        Small,
        Medium,
        Large
    };

    /// <summary>
    /// Shared by all readers; they hold defaultAvatar until a download or upload for the current
    /// user replaces them.
    /// </summary>
    static public Texture2D myAvatarSmall;
    static public Texture2D myAvatarMedium;
    static public Texture2D myAvatarLarge;

    public delegate void _OnAvatarChanged();
    /// <summary>
    /// Static multicast callback with no arguments, so listeners read the static textures when it
    /// fires.
    /// </summary>
    static public _OnAvatarChanged OnAvatarChanged;

    public Texture2D defaultAvatar;

    /// <summary>
    /// Set in Awake. The static GetAvatar and UploadImage start coroutines on it, so they throw if
    /// no AvatarManager has awoken yet.
    /// </summary>
    public static AvatarManager Instance = null;
    void Awake()
    {
        Instance = this;

        myAvatarSmall = defaultAvatar;
        myAvatarMedium = defaultAvatar;
        myAvatarLarge = defaultAvatar;
    }

    // Use this for initialization
    void Start()
    {
        // Every sign-in change re-runs OnLogInChanged, which re-fetches when signed in and resets
        // to the default when signed out.
        NetworkChecker.SignInCallBack += new NetworkChecker._SignInCallBack(OnLogInChanged);
        if (Social.localUser.authenticated)
        {
            GetAvatar(ConfigFile.UserId, AvatarSize.Small, onDownloadDone);
            GetAvatar(ConfigFile.UserId, AvatarSize.Medium, onDownloadDone);
            GetAvatar(ConfigFile.UserId, AvatarSize.Large, onDownloadDone);
        }
    }
    void OnDestroy()
    {
    }

    internal void OnLogInChanged()
    {
        Debug.Log("AvatarManager : OnLogInChanged " + Social.localUser.authenticated);
        if (Social.localUser.authenticated)
        {
            GetAvatar(ConfigFile.UserId, AvatarSize.Small, onDownloadDone);
            GetAvatar(ConfigFile.UserId, AvatarSize.Medium, onDownloadDone);
            GetAvatar(ConfigFile.UserId, AvatarSize.Large, onDownloadDone);
        }
        else
        {
            myAvatarSmall = defaultAvatar;
            myAvatarMedium = defaultAvatar;
            myAvatarLarge = defaultAvatar;
            SetAvatar(defaultAvatar);
        }
    }
    /// <summary>
    /// Only raises OnAvatarChanged, so callers set the static fields first to let listeners see the
    /// new images.
    /// </summary>
    public void SetAvatar(Texture2D tex)
    {
        if (OnAvatarChanged != null)
        {
            OnAvatarChanged();
        }
    }

    public static void GetAvatar(string id, System.Action<DownloadTask> onDone)
    {
        Instance.StartCoroutine(Instance._GetAvatar(id, AvatarSize.Small, onDone));
    }
    public static void GetAvatar(string id, AvatarSize size, System.Action<DownloadTask> onDone)
    {
        Instance.StartCoroutine(Instance._GetAvatar(id, size, onDone));
    }
    IEnumerator _GetAvatar(string id, AvatarSize size, System.Action<DownloadTask> onDone)
    {
        string myId = id;
        // For any bundle other than the one hard-coded here, the id sent to the server becomes id
        // + "_#$_" + the bundle identifier.
        if (GameConfig.bundleIdentifier != "com.sollanor.uaedrifting")
        {
            myId += "_#$_" + GameConfig.bundleIdentifier;
        }
        WWWForm form = new WWWForm();
        form.AddField("userID", myId);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        WWW www = new WWW(ConfigFile.SERVER_URL + "get_player_info.jsp", form);

        yield return www;

        // A network error, or a reply that carries its own error, ends the coroutine quietly, and
        // onDone is then never called.
        if (string.IsNullOrEmpty(www.error))
        {
            PlayerInfoReply reply = JsonMapper.ToObject<PlayerInfoReply>(www.text);
            if (string.IsNullOrEmpty(reply.error))
            {
                // Size query: 32 for Small, 64 for Medium and 128 for Large.
                string sz = "&size=32";
                if (size == AvatarSize.Medium)
                {
                    sz = "&size=64";
                }
                else if (size == AvatarSize.Large)
                {
                    sz = "&size=128";
                }
                // userData carries the AvatarSize so that onDownloadDone can tell which slot the
                // image fills.
                DownloadTask d = new DownloadTask()
                {
                    id = id,
                    url = reply.avatar_url + sz,
                    userData = size,
                    onDone = onDone
                };
                // DownloadImage appends its own size query from userData before queuing the task
                // with DownloadManager.
                DownloadImage(d);
            }
        }

    }

    /// <summary>
    /// Convenience overload: no id is set and the size is Small.
    /// </summary>
    public static void DownloadImage(string url, System.Action<DownloadTask> onDone)
    {
        DownloadImage(new DownloadTask()
        {
            url = url,
            userData = (AvatarSize.Small),
            onDone = onDone
        });
    }
    public static void DownloadImage(DownloadTask d)
    {
        // An empty URL returns without queuing, so onDone is not called.
        if (string.IsNullOrEmpty(d.url))
            return;

        string sz = "&size=32";
        // userData must be a boxed AvatarSize, or this cast throws.
        AvatarSize size = (AvatarSize)d.userData;
        if (size == AvatarSize.Medium)
        {
            sz = "&size=64";
        }
        else if (size == AvatarSize.Large)
        {
            sz = "&size=128";
        }
        d.url = d.url + sz;
        DownloadManager.MyDownload(d);
    }
    void onDownloadDone(DownloadTask d)
    {
        if (string.IsNullOrEmpty(d.error))
        {
            // Only downloads for the current user fill the cached slots; for example, userData
            // Large stores into myAvatarLarge. Listeners are notified for any successful download.
            if (d.id.Equals(ConfigFile.UserId))
            {
                if ((int)d.userData == (int)AvatarSize.Medium)
                {
                    myAvatarMedium = d.texture;
                }
                else if ((int)d.userData == (int)AvatarSize.Large)
                {
                    myAvatarLarge = d.texture;
                }
                else
                {
                    myAvatarSmall = d.texture;
                }
            }
            SetAvatar(d.texture);
        }
    }
    public enum CallBacks { UploadSuccess = 1, UploadFailed = 2 };
    public static void UploadImage(Texture2D tex, System.Action<CallBacks> OnDone)
    {
        Instance.StartCoroutine(Instance._UploadImage(tex, OnDone));
    }

    IEnumerator _UploadImage(Texture2D tex, System.Action<CallBacks> OnDone)
    {
        // A texture narrower than 1 pixel reports UploadFailed at once, without a request.
        if (tex.width < 1)
        {
            if (OnDone != null)
            {
                OnDone(CallBacks.UploadFailed);
            }
            yield break;
        }
        string url = ConfigFile.SERVER_URL + "post_avatar.jsp";
        WWWForm form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("accessToken", ConfigFile.UserToken);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        // Sent with the user's access token, and the image is encoded as JPG.
        form.AddBinaryData("image", tex.EncodeToJPG());
        WWW www = new WWW(url, form);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // On success the uploaded texture stands in for all three sizes before listeners are
            // notified.
            myAvatarSmall = tex;
            myAvatarMedium = tex;
            myAvatarLarge = tex;
            SetAvatar(tex);
            if (OnDone != null)
            {
                OnDone(CallBacks.UploadSuccess);
            }
        }
        else
        {
            if (OnDone != null)
            {
                OnDone(CallBacks.UploadFailed);
            }
        }
    }
}
