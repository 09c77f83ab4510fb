/*
 * Shows one friend's large profile avatar and online indicator. Setup binds the friend and either
 * uses the cached bigImage or starts the player-info and image download chain. The online event is
 * handled while enabled, and Update applies flagged changes. Disabling unbinds the friend, so late
 * download results are cached on the friend but not drawn.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class LoadUserProfile : MonoBehaviour
{
    public UITexture avatar;
    public UITextureDynamic statusOff;
    public UITextureDynamic statusON;
    public UITextureDynamic statusAway;
    /// <summary>
    /// Inspector-assigned material shown while no image is available.
    /// </summary>
    public Material defaultAvatar;
    private IMResponeFriend friend;
    bool onlineStatusUpdate = false;
    /// <summary>
    /// At 50, the sz=50 replacement in LoadMemberImage leaves the image size unchanged.
    /// </summary>
    private int imgsize = 50;

    void Start()
    {
    }

    public void Setup(IMResponeFriend f)
    {
        friend = f;
        // bigImage is cached apart from the row thumbnail, so a friend with only a small image
        // still triggers a download here.
        if (friend.bigImage != null)
        {
            SetAvatar(friend.bigImage);
        }
        else
        {
            SetAvatar(null);
            StartCoroutine(LoadMemberImageUrl(friend));
        }
        UpdateOnlineStatus();
    }

    void OnEnable()
    {
        InboxManager.OnReceiveIMFriendOnline += OnReceiveIMFriendOnline;        
    }

    void OnDisable()
    {
        InboxManager.OnReceiveIMFriendOnline -= OnReceiveIMFriendOnline;
        // Clearing the friend keeps the online handler and pending downloads from touching this
        // view.
        friend = null;
    }

    void OnClick()
    {
        Debug.Log("OnUserProfile : Clicked");

        GuiManager.PushGui("FriendsProfilePage", string.Empty);
    }

    /// <summary>
    /// All three dots hide when no friend is bound or there is no connection. Otherwise either on
    /// or off shows, and away never does.
    /// </summary>
    public void UpdateOnlineStatus()
    {
        if (friend == null || !NetworkChecker.CheckInternetConnection())
        {
            statusON.gameObject.SetActive(false);
            statusOff.gameObject.SetActive(false);
            statusAway.gameObject.SetActive(false);
        }
        else
        {
            statusON.gameObject.SetActive(friend.isOnline);
            statusOff.gameObject.SetActive(!friend.isOnline);
            statusAway.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (onlineStatusUpdate)
        {
            onlineStatusUpdate = false;
            UpdateOnlineStatus();
        }
    }

    void OnReceiveIMFriendOnline(IMFriendOnline iMFriendOnline)
    {
        if (iMFriendOnline != null
            && friend != null
            && friend.friendID.Equals(iMFriendOnline.friendID))
        {
            friend.isOnline = iMFriendOnline.isOnline;
            onlineStatusUpdate = true;
        }
    }

    /// <summary>
    /// No downloading flag is set here, so each Setup without a cached bigImage sends a new
    /// request; errors leave the default avatar.
    /// </summary>
    IEnumerator LoadMemberImageUrl(IMResponeFriend f)
    {
        WWWForm form = new WWWForm();
        form.AddField("userID", f.friendID);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        WWW www = new WWW(ConfigFile.SERVER_URL + "get_player_info.jsp", form);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            PlayerInfoReply reply = JsonMapper.ToObject<PlayerInfoReply>(www.text);
            if (string.IsNullOrEmpty(reply.error))
            {
                StartCoroutine(LoadMemberImage(f, reply.avatar_url));
            }

        }
    }

    IEnumerator LoadMemberImage(IMResponeFriend mem, string image_url)
    {
        if (string.IsNullOrEmpty(image_url))
        {
            // The whole friendID goes into this request.
            string url = "https://www.googleapis.com/plus/v1/people/" + mem.friendID + "?fields=image&key=" + ConfigFile.APIKey;
            WWW www = new WWW(url);
            
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                GoogleImage av = JsonMapper.ToObject<GoogleImage>(www.text);
                av.image.url = av.image.url.Replace("sz=50", "sz=" + imgsize);
                WWW www2 = new WWW(av.image.url);
                yield return www2;
                if (string.IsNullOrEmpty(www2.error))
                {
                    if (mem == friend)
                    {
                        SetAvatar(www2.texture);
                    }
                    // The texture is cached even if the view was unbound meanwhile.
                    mem.bigImage = www2.texture;
                }

            }

        }
        else
        {
            WWW www = new WWW(image_url);

            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                if (mem == friend)
                {
                    SetAvatar(www.texture);
                }
                mem.bigImage = www.texture;
            }
        }
    }

    private void SetAvatar(Texture2D texture)
    {
        if (texture != null)
        {
            Material mat = new Material(Shader.Find("Unlit/Transparent Colored"));
            mat.mainTexture = texture;
            avatar.material = mat;
        }
        else
        {
            avatar.material = defaultAvatar;
        }
    }
}
