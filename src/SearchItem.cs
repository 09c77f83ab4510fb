/*
 * Displays one user search result in a pooled BetterList. Setup binds an IMUserSearch, shows its
 * name, flag, avatar and game icon, and collapses the row when the user is null. The avatar is
 * loaded straight from the user's imageUrl and cached on the user object, with downloading and
 * downloaded flags guarding reuse. The message action checks whether the user is a blocked friend
 * before opening a private message dialog, and OnOK sends the entered text.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class SearchItem : BetterListItem
{
    public UILabel name;
    public UITexture avatar;
    public UITextureDynamic flag;
    public UITextureDynamic addButtonIcon;
    public UITextureDynamic gameIcon;    
    public GameObject addButton;
    public GameObject profileButton;
    public IMUserSearch user;

    bool onlineStatusUpdate = false;
    static Material defaultAvatar = null;
    int index = -1;    

    void Awake()
    {        
        base.Awake();
        if (defaultAvatar == null)
        {
            defaultAvatar = avatar.material;
        }
        flag.defaultFile = "flags/flag_" + ConfigFile.defaultFlag;
    }    

    void OnEnable()
    {
        if (user != null && user.imageDownloading && !user.imageDownloaded)
        {
            user.imageDownloading = false;
        }
        if (user != null && user.imageDownloaded)
        {
            SetAvatar(user.image);
        }
    }

    void OnDisable()
    {        
        if (user != null && user.imageDownloading && !user.imageDownloaded)
        {
            user.imageDownloading = false;
        }
    }

    public void Setup(IMUserSearch iUser, int itemIndex)
    {
        if (!inited)
        {
            Awake();
        }

        user = iUser;
        index = itemIndex;

        if(user != null)
        {
            transform.localScale = targetScale;
            name.text = user.name;
            SetFlag(user.country);
            
            // When the user is not downloading, a request starts. A finished download shows the
            // cached image. A request still running keeps the placeholder until it completes for
            // this user.
            if (!user.imageDownloading)
            {
                SetAvatar(null);
                StartCoroutine(LoadMemberImageUrl(user));
            }
            else if (user.imageDownloaded) // user.imageDownloading is true
            {
                SetAvatar(user.image);
            }
            else
            {
                SetAvatar(null);
            }

            if ((bool)gameIcon)
            {
                // The icon depends on whether the user id contains the given package string; any
                // other id gets pm_dd2.
                if (user.id.Contains("com.norvotor.driftwars"))
                {
                    gameIcon.File = "pm_dw";
                }
                else
                {
                    gameIcon.File = "pm_dd2";
                }
            }

            UpdateState();
            
        }
        else
        {
            transform.localScale = new Vector3(transform.localScale.x, 0, transform.localScale.z);
        }
    }

    private void UpdateState()
    {
    }

    /// <summary>
    /// Status helpers: pending is true only for status 1, received only for 4, and a request can be
    /// sent for 0, 3 or 6. Any other value makes all three false.
    /// </summary>
    public bool isFriendRequestPending(int status) {
        return (status == 1);
    }

    public bool isFriendRequestReceived(int status) {
        return (status == 4);
    }

    public bool canSendFriendRequest(int status) {
        return (status == 0 || status == 3 || status == 6);
    }

    private IEnumerator LoadMemberImageUrl(IMUserSearch f)
    {
        // Marks the user as downloading, starts the image load and ends at once without waiting
        // for it.
        f.imageDownloading = true;
        StartCoroutine(LoadMemberImage(f, f.imageUrl));
        yield break;
    }

    private IEnumerator LoadMemberImage(IMUserSearch mem, string image_url)
    {
        WWW www = new WWW(image_url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            if (mem == user)
            {
                SetAvatar(www.texture);
            }

            mem.image = www.texture;
            // Only a successful load marks the image as downloaded. A failure keeps the
            // placeholder and lets OnDisable clear the downloading flag so the load can run again.
            mem.imageDownloaded = true;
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
        if (!string.IsNullOrEmpty(country_code))
        {
            flag.File = "flags/flag_" + country_code;
        }
    }

    void OnMessage()
    {

        if (user == null) {
            throw new System.ArgumentNullException();
        }

        IMResponeFriend friend = InboxManager.instance.GetFriendById(user.id);
        // A friend marked blocked gets an information dialog instead of the message dialog.
        if (friend != null && friend.isBlocked) {
            GuiManager.PushGui(GuiManager.ShowUserIsBlockedMessage(gameObject, user.name), string.Empty);
            return;
        }

        GuiManager.PushGui(GuiManager.ShowPrivateMessage(gameObject, string.Empty, user.name), string.Empty);
    }

    void OnOK(string msg)
    {
        if (user == null) {
            throw new System.ArgumentNullException();
        }               
        // Sends the text under the user's id and name; throws when the row has no user.
        InboxManager.instance.SendIMessage(user.id, user.name, msg);
    }

    void OnViewProfile()
    {
    }
}
