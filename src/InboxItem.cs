/*
 * Displays one friend conversation row in a pooled BetterList. Setup binds an IMResponeFriend,
 * fills the name, online dots, flag, avatar and unread count, then calls the overridable
 * SetupOverride. Country and avatar arrive through a two-step coroutine chain: a player-info
 * request, then the image itself. Results are cached on the friend object, so a reused row can
 * show them without fetching again. While enabled, the row listens to InboxManager's static online
 * and notification events, and online changes are flagged there and drawn in Update.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class InboxItem : BetterListItem
{
    public UILabel name;
    public UILabel shortMsg;
    public UILabel unreadCount;
    public UITexture avatar;
    public UITextureDynamic flag;
    public UITextureDynamic statusOff;
    public UITextureDynamic statusON;
    public UITextureDynamic statusAway;
    public UITextureDynamic unreadBg;
    public UITextureDynamic mute_icon;
    public UITextureDynamic gameIcon;
    public GameObject playButton;
    public GameObject deleteButton;
    /// <summary>
    /// The bound friend; null means the row is an empty slot that Setup collapses. Coroutines
    /// compare their target against it to detect that the row was rebound meanwhile.
    /// </summary>
    public IMResponeFriend friend;
    /// <summary>
    /// Set by the online event handler and consumed by Update.
    /// </summary>
    bool onlineStatusUpdate = false;
    /// <summary>
    /// Shared by every row: the first row to wake stores its avatar's starting material here, and
    /// SetAvatar(null) restores it.
    /// </summary>
    static Material defaultAvatar = null;
    int index = -1;    

    protected void Awake()
    {        
        base.Awake();
        if (defaultAvatar == null)
        {
            defaultAvatar = avatar.material;
        }
        flag.defaultFile = "flags/flag_" + ConfigFile.defaultFlag;
    }

    protected void OnEnable()
    {
        // Each subscription is paired with a removal in OnDisable, because the events are static
        // and would otherwise keep calling pooled rows.
        InboxManager.OnReceiveIMFriendOnline += OnReceiveIMFriendOnline;
        InboxManager.OnNewNotification += OnNewNotification;
        // A download that never finished is marked as not downloading, so the next Setup for this
        // friend starts a fresh request instead of waiting on one that may have been stopped.
        if (friend != null && friend.imageDownloading && !friend.imageDownloaded)
        {
            friend.imageDownloading = false;
        }

        if (friend != null && friend.imageDownloaded)
        {
            SetAvatar(friend.image);
        }
    }

    protected void OnDisable()
    {
        InboxManager.OnReceiveIMFriendOnline -= OnReceiveIMFriendOnline;
        InboxManager.OnNewNotification -= OnNewNotification;
        if (friend != null && friend.imageDownloading && !friend.imageDownloaded)
        {
            friend.imageDownloading = false;
        }
    }

    void OnChat()
    {
        // Passes the list's UpdateItemsTarget as the page that CloseChat reactivates, then
        // refreshes the unread badge.
        InboxUIHandler.instance.OpenChat(friend, gameObject.transform.parent.GetComponent<BetterList>().UpdateItemsTarget.gameObject);
        SetUnreadMessageCount();
    }

    private void OnDelete() 
    {
        if (!NetworkChecker.CheckInternetConnection())
        {
            return;
        }
        GuiManager.PushGui(GuiManager.ShowDeleteChatMessage(gameObject, friend.name), string.Empty);
    }

    /// <summary>
    /// Deletes the chat up to the friend's lastNewMsgTime, raises OnReceiveIMFriends with a
    /// one-element list holding this friend, and turns off the inbox notification.
    /// </summary>
    private void _DoDelete() 
    {
        InboxManager.instance.DeleteFriendChat(friend.friendID, friend.lastNewMsgTime);
        if (InboxManager.OnReceiveIMFriends != null)
        {
            InboxManager.OnReceiveIMFriends(new System.Collections.Generic.List<IMResponeFriend> { friend });
        }
        InboxManager.instance.SetInboxNotification(false);
    }

    private void SetUnreadMessageCount()
    {
        // The label is cleared first; with no friend it stays empty and the background is left as
        // it was. Example: count 3 shows "3" with the background on, and count 0 leaves the label
        // empty and hides the background.
        unreadCount.text = string.Empty;
        
        if (friend != null)
        {
            int count = friend.UnReadMessageCount;
            if (count > 0)
            {
                unreadCount.text = count.ToString();
                if ((bool)unreadBg)
                {
                    unreadBg.gameObject.SetActive(true);
                }
            }
            else
            {
                if ((bool)unreadBg)
                {
                    unreadBg.gameObject.SetActive(false);
                }
            }
        }
    }

    public void Setup(IMResponeFriend ifriend, int itemIndex)
    {
        if (!inited)
        {
            Awake();
        }

        friend = ifriend;
        index = itemIndex;

        if (friend != null)
        {
            transform.localScale = targetScale;
            name.text = friend.name;
            UpdateOnlineStatus();

            if (friend.flagDownloaded)
            {
                SetFlag(friend.country);
            }
            else
            {
                SetFlag(ConfigFile.defaultFlag);
            }

            // Three cases. When the friend is not downloading, the chain starts and the
            // placeholder shows. When the download is finished, the cached image shows. When a
            // request is still running, the placeholder stays and that coroutine fills the row
            // later, if the row is still bound to this friend.
            if (!friend.imageDownloading)
            {
                SetAvatar(null);
                StartCoroutine(LoadMemberImageUrl(friend));
            }
            else if (friend.imageDownloaded)
            {
                SetAvatar(friend.image);
            }
            else
            {
                SetAvatar(null);
            }

            SetUnreadMessageCount();

            SetupOverride();

            if ((bool)gameIcon)
            {
                gameIcon.gameObject.SetActive(false);
            }
            
        }
        else
        {
            transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);
        }
    }

    /// <summary>
    /// Runs at the end of Setup. The base version shows the last message text and sets the mute
    /// icon from friend.isMute; derived rows replace it.
    /// </summary>
    public virtual void SetupOverride() {
        SetLastShortMessage();
        if (mute_icon != null && friend != null)
        {
            mute_icon.gameObject.SetActive(friend.isMute);
        }
    }

    private void SetLastShortMessage()
    {
        if (friend == null)
        {
            return;
        }
        IMMessage lastMessage = InboxManager.instance.GetUserLastMessage(friend.friendID);
        if (lastMessage != null && shortMsg != null)
        {
            shortMsg.text = lastMessage.shortMessage;
        }
    }

    private void UpdateOnlineStatus()
    {
        if (friend == null)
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

	void OnNewNotification (int count, bool anim)
	{
        SetUnreadMessageCount();
        SetLastShortMessage();
    }

    IEnumerator LoadMemberImageUrl(IMResponeFriend f)
    {
        // Set before the request so another Setup for the same friend does not start a second one.
        // On a network or reply error nothing else changes, and the flag stays set until OnDisable
        // clears it.
        f.imageDownloading = true;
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
                f.country = reply.country_code;
                f.flagDownloaded = true;

                // The country is cached on f in every case, but the flag is drawn only if this row
                // still shows f, since a pooled row may have been rebound meanwhile.
                if (f == friend)
                {
                    SetFlag(f.country);
                }
                StartCoroutine(LoadMemberImage(f, reply.avatar_url));
            }

        }
    }

    IEnumerator LoadMemberImage(IMResponeFriend mem, string image_url)
    {
        // With no avatar URL from the server, the Google API is asked for the profile image. The
        // size parameter in the returned URL is rewritten from sz=50 to sz plus imgsize, so 32
        // gives sz=32.
        if (string.IsNullOrEmpty(image_url))
        {
            string id = utiles.GetFirstPartId(mem.friendID);
            string url = "https://www.googleapis.com/plus/v1/people/" + id + "?fields=image&key=" + ConfigFile.APIKey;
            WWW www = new WWW(url);

            yield return www;
            // Marked downloaded as soon as the first reply arrives, even if it failed, so this
            // path is not retried; failures fall back to the default material.
            mem.imageDownloaded = true;

            if (string.IsNullOrEmpty(www.error))
            {
                GoogleImage av = JsonMapper.ToObject<GoogleImage>(www.text);
                imgsize = 32;
                av.image.url = av.image.url.Replace("sz=50", "sz=" + imgsize);
                WWW www2 = new WWW(av.image.url);
                yield return www2;
                if (string.IsNullOrEmpty(www2.error))
                {
                    if (mem == friend)
                    {
                        SetAvatar(www2.texture);
                    }
                    mem.image = www2.texture;

                }
                else
                {
                    if (mem == friend)
                    {
                        avatar.material = defaultAvatar;
                    }
                }

            }
            else
            {
                if (mem == friend)
                {
                    avatar.material = defaultAvatar;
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
                // On this path a failed request leaves imageDownloaded false, so a later Setup can
                // try again once OnDisable resets the downloading flag.
                mem.image = www.texture;
                mem.imageDownloaded = true;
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

    private void SetFlag(string country_code)
    {
        // An empty code leaves the current flag file unchanged.
        if (string.IsNullOrEmpty(country_code))
        {
            return;
        }
        flag.File = "flags/flag_" + country_code;
    }
    
}
