/*
 * Controls the inbox screen: showing and hiding it, choosing the opening tab, switching between
 * list pages and the chat and news detail views, and running the open and close animations. Show,
 * OnBack and Close drive visibility through the static isVisible flag and guiCamera, and they call
 * OnEnable and OnDisable by hand. Refresh opens a tab by sending it OnClick, and tabs report back
 * through OnTabSelect. Banner ads are handled only in garage scenes.
 */
using System.Linq;
using System.Xml.Schema;
using UnityEngine;

public class InboxUIHandler : MonoBehaviour {

    public static bool isVisible = false;

    static InboxUIHandler _instance;
    /// <summary>
    /// Found with FindObjectOfType on first use and cached; returns null while no handler exists in
    /// the scene.
    /// </summary>
    public static InboxUIHandler instance {
        get {
			if (_instance == null)
			{
            	_instance = FindObjectOfType<InboxUIHandler>();
			}
            return _instance;
        }
    }

    public GameObject guiCamera;
    public GameObject globalChatRoom;
    public InboxPage inbox;
    public FriendsPage friends;
    public NewsPage news;
    public NewsDetails newsDetails;
    public SettingsPage settings;
    public InboxChatRoom chatRoom;
    public GameObject globalChatButton;
    public GameObject inboxButton;
    public GameObject friendsReqButton;
    public GameObject newsButton;
    public Transform tabs;
    public GameObject adBannerBg;
    public GameObject bgGarage;

    /// <summary>
    /// True while Refresh has opened a tab because items are waiting. It is cleared on disable and
    /// when Refresh falls back to global chat.
    /// </summary>
    public bool enableInboxTab;

    /// <summary>
    /// Tab remembered from OnTabSelect. Show clears it when the screen is already visible, so
    /// Refresh chooses again by priority.
    /// </summary>
    private GameObject lastTabSelected;
    private GameObject lastPage;
    Animation[] anims = null;
    private Animation last;
    private float maxLength;

    void OnEnable() {
        Refresh();
    }

    void OnDisable() {
        Reset();
        enableInboxTab = false;
        HideAd();
    }

    public void Refresh() {
        // Does nothing while the object is inactive.
        if (!gameObject.activeSelf) {
            return;
        }

        if (NetworkChecker.CheckInternetConnection()) {
            // Every tab's activateOnStart is cleared, so only the tab chosen below starts active.
            Tab[] tabsArray = tabs.GetComponentsInChildren<Tab>();
            foreach (Tab t in tabsArray) {
                t.activateOnStart = false;
            }

            // With no remembered tab, the priority is unread messages, then friend requests, then
            // unread news, else global chat. Example: 0 unread messages and 2 requests opens the
            // friend request tab and sets enableInboxTab. The floating chat view is hidden for the
            // three inbox tabs.
            if (lastTabSelected != null) {
                lastTabSelected.GetComponent<Tab>().activateOnStart = true;
                lastTabSelected.SendMessage("OnClick");
            } else if (InboxManager.instance == null) {
                Debug.LogError("InboxManager.instance == null");
            } else {
                if (InboxManager.instance.totalUnreadMsgsCount > 0) {
                    if (ChatView.instance != null && ChatView.instance.anchor != null) {
                        ChatView.instance.anchor.SetActive(false);
                    }

                    enableInboxTab = true;
                    inboxButton.GetComponent<Tab>().activateOnStart = true;
                    inboxButton.SendMessage("OnClick");
                } else if (InboxManager.instance.totalRequestsCount > 0) {
                    if (ChatView.instance != null && ChatView.instance.anchor != null) {
                        ChatView.instance.anchor.SetActive(false);
                    }
                    enableInboxTab = true;
                    friendsReqButton.GetComponent<Tab>().activateOnStart = true;
                    friendsReqButton.SendMessage("OnClick");
                } else if (InboxManager.instance.totalUnreadNewsCount > 0) {
                    if (ChatView.instance != null && ChatView.instance.anchor != null) {
                        ChatView.instance.anchor.SetActive(false);
                    }
                    enableInboxTab = true;
                    newsButton.GetComponent<Tab>().activateOnStart = true;
                    newsButton.SendMessage("OnClick");
                } else {
                    enableInboxTab = false;
                    globalChatButton.GetComponent<Tab>().activateOnStart = true;
                    globalChatButton.SendMessage("OnClick");
                }
            }
        } else {
            // Offline: the progress indicator goes and every page is disabled.
            GuiManager.DestroyLastProgress();
            DisableAll();
            GuiManager.ClearGui();
        }

        // Plays every animation under the root forward at speed 1, the opening counterpart of the
        // reversed playback in OnClose.
        Animation[] anims = gameObject.transform.root.GetComponentsInChildren<Animation>();
        if (anims.Length > 0) {
            foreach (Animation anim in anims) {
                string clipName = anim.clip.name;
                anim.animation[clipName].speed = 1;
                anim.Play();
            }
        }
    }

    private void CloseChatView() 
    {
        if ((bool)ChatView.instance)
        {
            ChatView.instance.anchor.SetActive(false);
        }
    }

    public void DisableAll() {
        globalChatRoom.gameObject.SetActive(false);
        inbox.gameObject.SetActive(false);
        friends.gameObject.SetActive(false);
        news.gameObject.SetActive(false);
        newsDetails.gameObject.SetActive(false);
        settings.gameObject.SetActive(false);
        chatRoom.gameObject.SetActive(false);
    }

    /// <summary>
    /// Receives the selected tab object. Selecting the global chat tab resets the chat view's drag
    /// to zero, and any open chat room or news details are hidden.
    /// </summary>
    void OnTabSelect(GameObject tab) {
        lastTabSelected = tab;

        if (tab == globalChatRoom && ChatView.instance != null) {
            ChatView.instance.Drag(Vector2.zero);
        }
        Reset();
    }

    /// <summary>
    /// Hides every page before showing the chat room, and stores page so CloseChat can bring back
    /// the list the chat was opened from.
    /// </summary>
    public void OpenChat(IMResponeFriend frnd, GameObject page) {
        lastPage = page;
        DisableAll();
        chatRoom.gameObject.SetActive(true);
        chatRoom.LoadChat(frnd, InboxManager.instance.GetUserMessages(frnd.friendID));
    }

    public void CloseChat() {
        chatRoom.gameObject.SetActive(false);
        if (lastPage != null) {
            lastPage.SetActive(true);
        }
    }

    public void OpenNews(IMNews news) {
        DisableAll();
        newsDetails.Setup(news);
        InboxManager.instance.MarkNewsAsRead(news);
    }

    public void Reset() {
        if ((bool)chatRoom) {
            chatRoom.gameObject.SetActive(false);
        }
        if ((bool)newsDetails) {
            newsDetails.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Order of checks: sign-in when not authenticated; the ban message when banned; a fresh
    /// priority Refresh when already visible. Otherwise the screen is turned on, OnEnable is called
    /// by hand to run Refresh, and ads are shown.
    /// </summary>
    public void Show() {
        if (RelayGUIInput.instance != null) {
            RelayGUIInput.instance.NosOff();
        }

        if (!InboxManager.instance.authenticated) {
            NetworkChecker.Instance.AskSignIn();
        } else if (PlayerConfig.isBanned) {
            // The player config is requested only when no time-left text is known yet; the message
            // is shown at once with the current values.
            if (string.IsNullOrEmpty(PlayerConfig.timeLeft)) {
                PlayerConfig.GetPlayerConfig(ConfigFile.UserId);
            }
            GuiManager.ShowBanMessage(gameObject, PlayerConfig.message, PlayerConfig.timeLeft);
        } else if (isVisible) {
            lastTabSelected = null;
            Refresh();
        } else {
            GuiManager.ClearGui();
            guiCamera.SetActive(true);
            isVisible = true;
            OnEnable();
            ShowAd();
        }
    }

    private void ShowAd() {
        bool isGarage = NetworkChecker.IsGarage(Application.loadedLevelName);
        if (isGarage) {
            if (AdManager.IsBannerAdAvailable(GoogleMobileAds.Api.AdPosition.Top) && AdManager.ShouldShowPMBannerAds()) {
                Invoke("ShowBannerAd", 1f);
                adBannerBg.SetActive(true);
            } else {
                adBannerBg.SetActive(false);
            }
            bgGarage.SetActive(true);
        } else {
            adBannerBg.SetActive(false);
            bgGarage.SetActive(false);
        }
    }

    private void ShowBannerAd() {
        AdManager.ShowPMBannerAd(GoogleMobileAds.Api.AdPosition.Top);
    }
    private void HideAd() {
        bool isGarage = NetworkChecker.IsGarage(Application.loadedLevelName);
        if (isGarage) {
            AdManager.DestroyBannerAd();
        }

    }
    /// <summary>
    /// Steps out of the innermost view. The chat room returns to its previous page and news details
    /// return to the news list. Otherwise the screen closes like Close, but without animation.
    /// </summary>
    public void OnBack() {
        if (chatRoom.gameObject.activeSelf) {
            CloseChat();
        } else if (newsDetails.gameObject.activeSelf) {
            newsDetails.gameObject.SetActive(false);
            news.gameObject.SetActive(true);
        } else {
            guiCamera.SetActive(false);
            isVisible = false;
            OnDisable();
            if (GUIManager.instance != null) {
                GUIManager.instance.EnableChat();
            }
        }
    }

    /// <summary>
    /// Plays every animation backwards from its end. The InboxSystem clip starts 0.5 s later
    /// through PlayLastAnim, which then waits the longest clip length before calling Close.
    /// Example: with an InboxSystem clip and a longest clip of 0.8 s, Close runs about 1.3 s after
    /// OnClose. With no animations, Close runs at once.
    /// </summary>
    public void OnClose() {
        anims = gameObject.transform.root.GetComponentsInChildren<Animation>();
        if (anims.Length > 0) {
            foreach (Animation anim in anims) {
                string clipName = anim.clip.name;
                anim.animation[clipName].speed = -1;
                anim.animation[clipName].normalizedTime = 1;
                anim.animation.Sample();

                if (clipName.Equals("InboxSystem")) {
                    last = anim;
                    Invoke("PlayLastAnim", 0.5f);
                } else {
                    anim.animation.Play();
                }
            }
            maxLength = anims.Max(x => x.clip.length);
        } else {
            Close();
        }
    }

    private void PlayLastAnim() {
        if (last != null) {
            last.animation.Play();
        }

        Invoke("Close", maxLength);
    }

    private void Close() {
        guiCamera.SetActive(false);
        isVisible = false;
        OnDisable();
        if (GUIManager.instance != null) {
            GUIManager.instance.EnableChat();
        }

        // Speeds go back to 1 so the next Refresh plays the clips forward again.
        if (anims!= null && anims.Length > 0) {
            foreach (Animation anim in anims) {
                string clipName = anim.clip.name;
                anim.animation[clipName].speed = 1;
            }    
        }
        
    }
}
