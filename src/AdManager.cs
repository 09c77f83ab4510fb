/*
 * Picks and shows ads from several networks (Unity Ads, AdColony, AdMob, Chartboost) in an order
 * fetched from a server, and hands out rewards when a video is watched. One AdManager sets itself
 * as the static Instance in Awake, and the static methods reach the networks through it. Init
 * requests the priority list into adList, then sets up each network, an AdMob interstitial and
 * hidden top and bottom banners. ShowAd walks adList and starts the first ready ad. The close
 * callbacks only set adNetwork plus addwatched or adSkiped; Update reads those flags on a later
 * frame, rewards or warns the player, then calls RefreshAds to load the next ad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using ChartboostSDK;
using GoogleMobileAds.Api;
using System.Linq;
using LitJson;

/// <summary>
/// Instance is set only in Awake, and ShowAdPlaylist, ShowNosRewardAd, IsBannerAdAvailable and the
/// banner show methods read it without a null check, so an awake AdManager must exist before they
/// are called.
/// </summary>
public class AdManager : MonoBehaviour
{
    /// <summary>
    /// The instance.
    /// </summary>
    public static AdManager Instance = null;

    public bool showdebuggui;

    /// <summary>
    /// enable/disable load ad as a entry fee of online race
    /// </summary>
    public static bool EntryAdEnabled = false;
    
    /// <summary>
    /// Enable Disable Banner Ads
    /// </summary>
    public static bool BannerAdEnabled = false;

    /// <summary>
    /// Gates ShowPMBannerAd through ShouldShowPMBannerAds, together with IsAdsEnabled and the
    /// RemoveAds preference.
    /// </summary>
    public static bool PMBannerAdEnabled = false;

    /// <summary>
    /// Gets or sets a value indicating whether this instance is ads enabled.: main from server ad_enbaled
    /// </summary>
    public static bool IsAdsEnabled = false;

    /// <summary>
    /// Gets or sets a value indicating whether ad entry fee to play the race.
    /// </summary>
    public static bool AdAsEntryFee = false;


    /// <summary>
    /// Read only by ShowGameExitAd, and only after it has already hidden the banners.
    /// </summary>
    public static bool AdsForGameExit = false;



    /// <summary>
    /// isUnityAdsAvailable requires this, so while it is false a "UnityAds" entry in adList is
    /// always passed over.
    /// </summary>
    public static bool UnityAdsEnabled = false;
    public static bool AdColonyAds = false;
    public static bool FlurryAdsEnabled = false;
    /// <summary>
    /// RefreshAds recaches Chartboost only when this is set; ShowAd and _IsVideoAdAvailable check
    /// hasInterstitial whatever its value.
    /// </summary>
    public static bool ChartboostAds = false;
    public static bool TapjoyAds = false;
    public static bool InMobiAds = false;
    /// <summary>
    /// RefreshAds rebuilds the AdMob interstitial only when this is set; ShowAd and
    /// _IsVideoAdAvailable use whatever interstitial is loaded, whatever its value.
    /// </summary>
    public static bool AdmobAds = false;
    public static bool SupersonicAdsEnabled = false;
    /// <summary>
    /// Set by ShowNosRewardAd just before ShowAd and passed to onVideoAdCompleted by Update;
    /// cleared after each watched or skipped ad.
    /// </summary>
    private bool nosReward;

    // minimum seconds an interstitial must stay open to count as watched
    public static float MinAdDuration = 10f;

    // initializing unity ads
    private static string UnityAdsGameId = ConfigFile.UnityAdsGameId;
    // initializing Admob ad unique key
    private static string AdmobUnitId = ConfigFile.AdmobUnitId;
    /// <summary>
    /// One unit id shared by both the top and the bottom banner built in LoadBannerAd.
    /// </summary>
    private static string AdmobBannerId = ConfigFile.AdmobBannerId;


    // counter to check the ads viewed
    public static int VideoAdCount = 0;

    // Use this for initialization
    void Awake()
    {
        // A later AdManager waking up replaces this reference, and every static entry point then
        // works on that newer object.
        Instance = this;
        Init();
    }

    // Addcallback's for Admob
    private InterstitialAd adMobInterstitial;
    /// <summary>
    /// Filled only by the banner load callbacks; a position with no entry yet counts as unavailable
    /// in IsBannerAdAvailable and ShowBannerAd.
    /// </summary>
    private Dictionary<AdPosition, bool> isBannerAdAvailable = new Dictionary<AdPosition, bool>();
    /// <summary>
    /// Shared by the Chartboost and AdMob open callbacks; the matching close callback measures
    /// against it to tell a watched ad from a skipped one.
    /// </summary>
    private DateTime adStartTime;

    /// <summary>
    /// Empty sends a watched reward down the nos path of onVideoAdCompleted; a car id ties the
    /// reward to that car and keeps the playlist loop running.
    /// </summary>
    private string carId = string.Empty;
    /// <summary>
    /// Network names in priority order; null until GetServerAdConfig succeeds, and while null
    /// ShowAd and _IsVideoAdAvailable return false.
    /// </summary>
    public string[] adList;
    
    /// <summary>
    /// One BannerView per screen position; LoadBannerAd overwrites the entry for its position.
    /// </summary>
    private Dictionary<AdPosition, BannerView> adMobBannerAd = new Dictionary<AdPosition, BannerView>();
    
    /// <summary>
    /// adNetwork, addwatched and adSkiped are written by the ad callbacks and read and cleared by
    /// Update on a later frame.
    /// </summary>
    private string adNetwork = string.Empty;
    private bool addwatched = false;
    private bool adSkiped = false;
    private float elapsed;
    /// <summary>
    /// Toggled by the debug GUI button; while true only that button is drawn.
    /// </summary>
    private bool hide;

    /// <summary>
    /// Unity Ads placement used both for the readiness check and for Show.
    /// </summary>
    static string zoneID = ConfigFile.UnityZoneID;

    private void OnDisable()
    {
        Debug.Log("OnDisable");
    }

    // Callback when application destroys
    void OnDestroy()
    {
        // Chartboost events are static, so the handlers are removed here to stop them being called
        // on this destroyed component.
        Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
        Chartboost.didCloseInterstitial -= didCloseInterstitial;
    
        // Addmob ad event  
        adMobInterstitial.OnAdOpening -= AdmobAdOpened;
        adMobInterstitial.OnAdClosed -= AdmobAdClosed;
        adMobInterstitial.OnAdFailedToLoad -= AdmobAdFailedToLoad;
        // Releases only the interstitial currently referenced.
        adMobInterstitial.Destroy();

        // Unhooks and destroys every banner built by LoadBannerAd.
        foreach (AdPosition side in adMobBannerAd.Keys)
        {
            BannerView ad = adMobBannerAd[side];
            ad.OnAdLoaded -= BannerAdLoaded;
            ad.OnAdFailedToLoad -= BannerAdFailedToLoad;
            ad.Destroy();
        }
    }

    void OnLevelWasLoaded(int level)
    {
        // Resets the per-level counter so ShowPlayGameAd can show one ad again in the new level;
        // without AdAsEntryFee the count carries over.
        if (AdAsEntryFee)
        {
            VideoAdCount = 0;
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            Debug.Log("AdManager app pause");
        }
        else
        {
            Debug.Log("AdManager app Resume");
        }
    }

    void Update()
    {
        if(addwatched)
        {
            // Grants the reward with the stored network and nos flag, then clears them so the same
            // close is not rewarded twice, and reloads ads for the next show.
            onVideoAdCompleted(true, nosReward, adNetwork);
            addwatched = false;
            nosReward = false;
            adNetwork = string.Empty;
            RefreshAds();
        }
        // An ad closed before MinAdDuration gives no reward; the player gets the "don't skip"
        // screen and ads are reloaded.
        if(adSkiped)
        {
            adSkiped = false;
            nosReward = false;
            GameObject dontSkipVideo = GuiManager.ShowDontSkipVideoAd();
            GuiManager.SetGui(dontSkipVideo, string.Empty);
            RefreshAds();
        }
    }

    /// <summary>
    /// Posts the user id and bundle and expects a JSON array of network names, e.g.
    /// ["AdMob","UnityAds"] makes AdMob the first choice.
    /// </summary>
    private IEnumerator GetServerAdConfig()
    {
        WWWForm form = new WWWForm();
        form.AddField("userID", ConfigFile.UserId);
        form.AddField("bundle", GameConfig.bundleIdentifier);
        WWW www = new WWW(ConfigFile.AD_PRIORITY_URL, form);
        yield return www;
        if (www.error == null)
        {
            // On an error adList keeps its previous value, which is null on first start.
            adList = JsonMapper.ToObject<string[]>(www.text);
        }
        else
        {
            Debug.LogError("GetServerAdConfig : " + www.error);
        }
    }

    // Init : initialize all add network
    public void Init()
    {
        // Started first, but adList stays null until the response arrives, so a ShowAd call in the
        // meantime finds no network.
        StartCoroutine(GetServerAdConfig());

        Debug.Log("AdManager Init start");
        // Initialize unity ads
        if (Advertisement.isSupported)
        {
            // Unity Ads is started only where the SDK reports support; elsewhere isReady stays
            // false and the "UnityAds" entry never matches.
            Advertisement.allowPrecache = true;
            Advertisement.Initialize(UnityAdsGameId);
        }
        else
        {
            Debug.Log("Platform not supported");
        }

        // Initialize chartboost.
        Dictionary<string, string> event_data = new Dictionary<string, string>();
        // Handlers are hooked before caching so the display and close of the first cached
        // interstitial reach this object.
        Chartboost.didDisplayInterstitial += didDisplayInterstitial;
        Chartboost.didCloseInterstitial += didCloseInterstitial;
        Chartboost.cacheInterstitial(CBLocation.Default);

        // Add admob ads
        adMobInterstitial = new InterstitialAd(AdmobUnitId);
        // Admob ads event  
        adMobInterstitial.OnAdOpening += AdmobAdOpened;
        adMobInterstitial.OnAdClosed += AdmobAdClosed;
        adMobInterstitial.OnAdFailedToLoad += AdmobAdFailedToLoad;

        // Load Admod add
        AdRequest adRequest = new AdRequest.Builder().Build();
        // The first interstitial is loaded regardless of AdmobAds; RefreshAds builds later ones
        // only when that flag is set.
        adMobInterstitial.LoadAd(adRequest);
        // Both banners are requested now and hidden inside LoadBannerAd until ShowBannerAd or
        // ShowPMBannerAd asks for them.
        LoadBannerAd(AdPosition.Top);
        LoadBannerAd(AdPosition.Bottom);

        Debug.Log("AdManager -> Init finished");
        // Runs RefreshAds after 3 seconds; it acts only for networks whose flag is set by then.
        Invoke("RefreshAds", 3);
    }

    // refresh add
    private void RefreshAds()
    {
        // Builds and loads a new InterstitialAd each time and replaces the field, so later shows
        // use the newest one.
        if (AdmobAds)
        {
            // Add admob ads
            adMobInterstitial = new InterstitialAd(AdmobUnitId);
            // Admob ads event  
            adMobInterstitial.OnAdOpening += AdmobAdOpened;
            adMobInterstitial.OnAdClosed += AdmobAdClosed;
            adMobInterstitial.OnAdFailedToLoad += AdmobAdFailedToLoad;

            // Load Admod add
            AdRequest adRequest = new AdRequest.Builder().Build();
            adMobInterstitial.LoadAd(adRequest);
        }

        // Chartboost is asked to cache only when none is held, so one cached interstitial is not
        // requested twice.
        if (!Chartboost.hasInterstitial(CBLocation.Default) && ChartboostAds)
        {
            Chartboost.cacheInterstitial(CBLocation.Default);
        }
    }

    // reset ad
    public void Reset()
    {
        // Clearing carId makes the next watched reward go to the nos path.
        carId = string.Empty;
    }

    //AD ManagementShow
    public static bool isVideoAdAvailable()
    {
        // Lets callers ask before the manager exists; the answer is then always false.
        if (Instance == null) return false;
        return Instance._IsVideoAdAvailable();
    }

    /// <summary>
    /// Walks adList in server priority order and stops at the first network with an ad ready;
    /// false while adList is still null from the config request.
    /// </summary>
    bool _IsVideoAdAvailable()
    {
        if (adList == null) return false;
        for (int i = 0; i < adList.Length; i++)
        {
            // Names that match no case, and networks with nothing ready, fall through to the next
            // entry.
            switch (adList[i])
            {
                case "UnityAds":
                    if (isUnityAdsAvailable())
                    {
                        return true;
                    }
                    break;
                case "AdColony":
                    if (AdColony.IsV4VCAvailable(InitializeAdColony.ZoneId))
                    {
                        return true;
                    }
                    break;
                case "AdMob":
                    if (Instance != null && Instance.adMobInterstitial != null && Instance.adMobInterstitial.IsLoaded())
                    {
                        return true;
                    }
                    break;
                case "Chartboost":
                    if (Chartboost.hasInterstitial(CBLocation.Default))
                    {
                        return true;
                    }
                    break;
            }
        }
        return false;
    }

    /// <summary>
    /// Same order and checks as _IsVideoAdAvailable, but starts the first ready ad. For example,
    /// with ["Chartboost","UnityAds"], no Chartboost cached and Unity ready, the Unity ad plays.
    /// True means only that a show began; the watched or skipped result arrives later through the
    /// callbacks.
    /// </summary>
    bool ShowAd()
    {
        if (adList == null) return false;
        for(int i = 0; i < adList.Length; i++)
        {
            switch(adList[i])
            {
                case "UnityAds":
                    if(isUnityAdsAvailable())
                    {
                        // Despite its name, LoadUnityAd shows the ad.
                        LoadUnityAd();                       
                        return true;
                    }
                    break;
                case "AdColony":
                    if (AdColony.IsV4VCAvailable(InitializeAdColony.ZoneId))
                    {
                        PlayAdColonyAd(InitializeAdColony.ZoneId);
                        return true;
                    }
                    break;
                case "AdMob":
                    if (Instance != null && Instance.adMobInterstitial != null && Instance.adMobInterstitial.IsLoaded())
                    {
                        Instance.adMobInterstitial.Show();                        
                        return true;
                    }
                    break;
                case "Chartboost":
                    if (Chartboost.hasInterstitial(CBLocation.Default))
                    {
                        Chartboost.showInterstitial(CBLocation.Default);
                        return true;
                    }
                    break;
            }

        }

        return false;
    }
    // show add
    public static void ShowAdPlaylist()
    {
        // Reuses the car from the previous call; AdsPlaylist.FinishTimer calls this to play the
        // next ad for the same car.
        ShowAdPlaylist(Instance.carId);
    }

    // show ad play list
    public static void ShowAdPlaylist(string car_id)
    {
        // Stored before showing so the completion path knows which car the ad was for.
        Instance.carId = car_id;
        if (!Instance.ShowAd())
        {
            // Nothing was ready, so the "no ad available" screen is shown instead.
            GameObject noAd = GuiManager.ShowNoAdAvailable();
            GuiManager.SetGui(noAd, string.Empty);
        }
    }

    // ad cance or watched
    public void onVideoAdCompleted(bool watched, bool nos_reward, string ad_network)
    {
        Debug.Log("onVideoAdCompleted : - " + watched + " - for car : " + carId + " - nosReward : " + nos_reward + " - " + ad_network);
        if (watched)
        {
            // Car path: records the view, then decides whether to continue the playlist for this
            // car.
            if (!string.IsNullOrEmpty(carId))
            {
                GameData.VideoAdWatched(carId, false, ad_network);
                ProductConfiguration product = NetworkChecker.Instance.GetProductConfigById(carId);

                if (product != null)
                {
                    int watchad = 0;
                    // A car missing from the dictionary counts as 0 ads watched.
                    if (GameData.Current.ad_video_watched_cars.ContainsKey(carId))
                    {
                        watchad = GameData.Current.ad_video_watched_cars[carId];
                    }
                    // For example, with a stored count of 2 and maxAdCount 3 the countdown starts
                    // and then chains another ad; once the count reaches 3, carId is cleared and
                    // the chain stops.
                    if (watchad < product.maxAdCount)
                    {
                        GameObject playList = GuiManager.SetGui("AdsPlaylist (UI)", string.Empty);
                        CameraRotate.instance.DisableRotating = 1000f;
                        AdsPlaylist pl = playList.GetComponent<AdsPlaylist>();
                        if (pl)
                        {
                            pl.StartTimer(carId);
                        }
                    }
                    else
                    {
                        carId = string.Empty;
                    }
                }
            }
            else
            {
                // Nos path: records the view with the nos flag, then refreshes every BuyNos label
                // in the scene.
                GameData.VideoAdWatched(string.Empty, nos_reward, ad_network);
                BuyNos[] bno = UnityEngine.Object.FindObjectsOfType<BuyNos>();
                foreach (BuyNos bn in bno)
                {
                    bn.UpdateLabel();
                }
            }
        }
        else
        {
            Debug.Log("Wacthed video acknowledge : " + watched);
        }
    }

   
    // Ad reward on play for car
    public static void ShowNosRewardAd()
    {
        // Availability is checked first so nosReward is set only when an ad is actually about to
        // start.
        if (!isVideoAdAvailable())
        {
            Instance.nosReward = false;
            GameObject noAd = GuiManager.ShowNoAdAvailable();
            GuiManager.SetGui(noAd, string.Empty);
        }
        else
        {
            Instance.nosReward = true;
            Instance.ShowAd();
        }
    }

    public static bool ShouldShowAds()
    {
        // RemoveAds is stored as text; only exactly "true" turns ads off, and a missing key reads
        // as "false".
        string removeAds = PlayerPrefsWrapper.GetString("RemoveAds", "false");
        if (!IsAdsEnabled || removeAds.Equals("true") || !BannerAdEnabled)
        {
            return false;
        }
        return true;
    }

    public static bool ShouldShowPMBannerAds()
    {
        string removeAds = PlayerPrefsWrapper.GetString("RemoveAds", "false");
        if (!IsAdsEnabled || removeAds.Equals("true") || !PMBannerAdEnabled)
        {
            return false;
        }
        return true;
    }
    // Show add of pla_ game
    public static void ShowPlayGameAd()
    {
        string removeAds = PlayerPrefsWrapper.GetString("RemoveAds", "false");
        // At most one ad per level: VideoAdCount goes up only when a show starts, and it is reset
        // only in OnLevelWasLoaded while AdAsEntryFee is set.
        if (!IsAdsEnabled || removeAds.Equals("true") || !EntryAdEnabled)
        {
            return;
        }
        if (VideoAdCount == 0)
        {
            if (Instance.ShowAd())
                VideoAdCount++;
            else
            {
                Debug.LogError("ShowPlayGameAd : No Ad showed");
            }
        }
    }

    // Show ads on game exit
    public static void ShowGameExitAd()
    {
        // Banners are hidden before the flag check, so they disappear even when exit ads are off.
        DestroyBannerAd();
        string removeAds = PlayerPrefsWrapper.GetString("RemoveAds", "false");
        if (!IsAdsEnabled || removeAds.Equals("true") || !AdsForGameExit)
        {
            return;
        }
    }
    // Banner ad is availabl
    public static bool IsBannerAdAvailable(AdPosition side)
    {
        // A position never reported by a load callback logs an error and counts as unavailable.
        bool status;
        if (Instance.isBannerAdAvailable.TryGetValue(side, out status))
        {
            return status;
        }
        Debug.LogError("IsBannerAdAvailable value not found " + side);
        return false;
    }
    // admo ab add
    // can add banner add in game
    void LoadBannerAd(AdPosition side)
    {
        // The position is stored on the banner itself so the static load callbacks can tell which
        // dictionary entry to update.
        BannerView bannerAd = new BannerView(AdmobBannerId, AdSize.SmartBanner, side);
        bannerAd.side = side;
        AdRequest bannerAdRequest = new AdRequest.Builder().Build();

        bannerAd.OnAdLoaded += BannerAdLoaded;
        bannerAd.OnAdFailedToLoad += BannerAdFailedToLoad;
        bannerAd.LoadAd(bannerAdRequest);
        // Hidden right after the load request so it stays invisible until Show is called.
        bannerAd.Hide();

        // Replaces any earlier banner at this position.
        adMobBannerAd[side] = bannerAd;
    }

    // show banner ad
    public static void ShowBannerAd(AdPosition side)
    {
        if (!ShouldShowAds()) return;
        // If no successful load was recorded, a new banner is built and Show is called on it
        // straight away, before its load has finished.
        if (Instance.isBannerAdAvailable.ContainsKey(side) && Instance.isBannerAdAvailable[side])
        {
            Instance.adMobBannerAd[side].Show();
        }
        else
        {
            Instance.LoadBannerAd(side);
            Instance.adMobBannerAd[side].Show();
        }
    }

    // Show ads on banner
    public static void ShowPMBannerAd(AdPosition side)
    {
        // Same flow as ShowBannerAd, but gated by the PM banner flag instead of BannerAdEnabled.
        if (!ShouldShowPMBannerAds()) return;
        if (Instance.isBannerAdAvailable.ContainsKey(side) && Instance.isBannerAdAvailable[side])
        {
            Instance.adMobBannerAd[side].Show();
        }
        else
        {
            Instance.LoadBannerAd(side);
            Instance.adMobBannerAd[side].Show();
        }
    }

    // banner ad failed callback
    static void BannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        // The sender is the BannerView that raised the event, so its side picks the entry to mark.
        BannerView ad = (BannerView)sender;
        Instance.isBannerAdAvailable[ad.side] = false;
        Debug.LogError("BannerAdFailedToLoad : " + e.Message);
    }
    // banner load calback
    static void BannerAdLoaded(object sender, System.EventArgs e)
    {
        BannerView ad = (BannerView)sender;
        Instance.isBannerAdAvailable[ad.side] = true;
    }

    // destory catched banner
    public static void DestroyBannerAd()
    {
        // Banners are only hidden, not destroyed, so ShowBannerAd can show them again without a
        // new request.
        if (Instance == null) return;
        foreach (AdPosition side in Instance.adMobBannerAd.Keys)
        {
            BannerView ad = Instance.adMobBannerAd[side];
            if (ad != null) ad.Hide();
        }
    }

    /// <summary>
    /// Debug buttons that show an ad from a chosen network directly, skipping the priority list.
    /// </summary>
    void OnGUI_mm()
    {

        GUIStyle mystyle = new GUIStyle();
        mystyle.alignment = TextAnchor.MiddleCenter;
        mystyle.normal.textColor = Color.white;
        mystyle.wordWrap = true;
        float screenCenter = Screen.width / 2;
        float diffY = 60;
        float width_Container = 300;
        float height_Container = 50;

        float width_Col = 20;
        float y = 100;
        // Layout starts at y = 100 + 20 + 10 = 130; each row below adds 60, so the first network
        // button sits at 190.
        y += width_Col + 10;

        if (GUI.Button(new Rect(10, y, width_Container, height_Container), hide ? "Show logs" : "Hide logs"))
        {
            hide = !hide;
        }
        if (hide)
        {
            return;
        }

        y += diffY;

        if (UnityAdsEnabled)
        {
            if (GUI.Button(new Rect(10, y, width_Container, height_Container), "Show Unity Ad : " + (isUnityAdsAvailable())))
            {
                if (isUnityAdsAvailable())
                {
                    LoadUnityAd();
                }
                else
                {
                    Debug.Log("Unity ads are not ready");
                }
            }
            y += diffY;
        }

        if (AdColonyAds)
        {
            bool adAvailable = AdColony.IsV4VCAvailable(InitializeAdColony.ZoneId);
            // To see if PreRoll video is available
            if (GUI.Button(new Rect(10, y, width_Container, height_Container), "Show AdColony Ad : " + (adAvailable)))
            {
                if (adAvailable)
                {
                    // The callbacks are assigned before ShowV4VC so the start and finish events of
                    // this video reach the manager.
                    AdColony.OnVideoStarted = Instance.AdColonyVideoStarted;
                    AdColony.OnVideoFinished = Instance.AdColonyVideoFinished;
                    AdColony.OnV4VCResult = Instance.AdColonyV4VCResult;
                    AdColony.ShowV4VC(false, InitializeAdColony.ZoneId);
                }

                else
                {
                    Debug.Log("Adcolony ads are not ready");
                }
            }
            y += diffY;
        }

        if (ChartboostAds)
        {
            if (GUI.Button(new Rect(10, y, width_Container, height_Container), "Show Chartboost Ad : " + (Chartboost.hasInterstitial(CBLocation.Default))))
            {
                if (Chartboost.hasInterstitial(CBLocation.Default))
                {
                    Chartboost.showInterstitial(CBLocation.Default);
                }
                else
                {
                    Debug.Log("Chartboost ads are not ready");
                }
            }
            y += diffY;
        }

        if (AdmobAds)
        {
            if (GUI.Button(new Rect(10, y, width_Container, height_Container), "Show Admob Ad : " + (adMobInterstitial.IsLoaded())))
            {
                if (adMobInterstitial.IsLoaded())
                {
                    adMobInterstitial.Show();
                }
                else
                {
                    Debug.Log("admob ads are not ready");
                }
            }
            y += diffY;
        }
    }

    public static bool isUnityAdsAvailable()
    {
        // All three must hold: the flag set, the placement ready, and no Unity ad already on
        // screen.
        return (UnityAdsEnabled && Advertisement.isReady(zoneID) && !Advertisement.isShowing);
    }

    public static void LoadUnityAd()
    {
        if (isUnityAdsAvailable())
        {
            // The user id is sent with colons removed, e.g. "a:b" becomes "ab".
            Advertisement.Show(zoneID, new ShowOptions
            {
                gamerSid = ConfigFile.UserId.Replace(":", string.Empty),
                resultCallback = new Action<ShowResult>(Instance.UnityAdCallback)
            });
        }
        else
        {
            Debug.LogError(" Advertisement is Not Ready ");
        }
    }

    void UnityAdCallback(ShowResult result)
    {
        Debug.Log("UnityAdCallback : " + result.ToString());

        // Failed and skipped results set no flag, so neither a reward nor the "don't skip" screen
        // follows, unlike the Chartboost and AdMob paths.
        if (result == ShowResult.Failed || result == ShowResult.Skipped)
        {           
            return;
        }
        if (result == ShowResult.Finished)
        {
            // Every LoadAd in the scene re-checks ad availability once a video has finished.
            LoadAd[] objs = GameObject.FindObjectsOfType<LoadAd>();
            foreach (LoadAd obj in objs)
            {
                obj.CheckForAds();
            }
            
            adNetwork = "UnityAds";
            Instance.addwatched = true;
        }
    }

    public static void PlayAdColonyAd(string zoneId)
    {
        Debug.Log("preparing to play PlayAdColonyAd :" + zoneId);
        if (AdColony.IsV4VCAvailable(zoneId))
        {
            Debug.Log("Play AdColony Video zoneid :" + zoneId);
            AdColony.OnVideoStarted = Instance.AdColonyVideoStarted;
            AdColony.OnVideoFinished = Instance.AdColonyVideoFinished;
            AdColony.OnV4VCResult = Instance.AdColonyV4VCResult;
            AdColony.ShowV4VC(false, InitializeAdColony.ZoneId);
        }
        else
        {
            Debug.Log("AdColony ad is not available zoneid : " + zoneId);
        }
    }

    /// <summary>
    /// Freezes game time while the video plays; AdColonyVideoFinished sets it back to 1.
    /// </summary>
    private void AdColonyVideoStarted()
    {
        Debug.Log("AdColonyVideoStarted");
        // pause game,music etc
        Time.timeScale = 0;
    }

    // if Video ad finished
    public void AdColonyVideoFinished(bool ad_was_shown)
    {
        Time.timeScale = 1;
        Debug.Log("AdColonyVideoFinished ad_was_shown : " + ad_was_shown);
        adNetwork = "AdColony";
        // An ad that was not shown leaves addwatched false, so Update neither rewards nor warns.
        addwatched = ad_was_shown;
    }

    public void AdColonyV4VCResult(bool success, string name, int amount)
    {
        // Only logged; the reward comes from AdColonyVideoFinished.
        Debug.Log("AdColonyV4VCResult with success: " + success);
    }

    void didDisplayInterstitial(CBLocation location)
    {
        adStartTime = DateTime.Now;
        Debug.Log(string.Format("Chartboost didDisplayInterstitial {0}", location));
    }

    void didCloseInterstitial(CBLocation location)
    {
        // The test is strictly greater: with MinAdDuration 10, a 12-second view counts as watched,
        // while exactly 10 seconds counts as skipped.
        TimeSpan span = DateTime.Now.Subtract(adStartTime);
        if (span.TotalSeconds > MinAdDuration)
        {
            adNetwork = "Chartboost";
            addwatched = true;
        }
        else
        {
            adSkiped = true;
        }
        Debug.Log(string.Format("Chartboost didCloseInterstitial {0}", location));
    }

    public void AdmobAdOpened(object sender, EventArgs args)
    {
        adStartTime = DateTime.Now;
        Debug.Log("AdmobAdOpened : ");
        // Game time is frozen while the interstitial is open; AdmobAdClosed restores it.
        Time.timeScale = 0;
    }

    public void AdmobAdClosed(object sender, EventArgs args)
    {
        Time.timeScale = 1;
        TimeSpan span = DateTime.Now.Subtract(adStartTime);
        if (span.TotalSeconds > MinAdDuration)
        {
            adNetwork = "AdMob";
            addwatched = true;
            Debug.Log("AdmobAdClosed Watched : true");
        }
        else
        {
            adSkiped = true;
            Debug.Log("AdmobAdClosed Watched : false");
        }
    }

    // Video failed callback
    public void AdmobAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // The failure is only logged, and the interstitial stays unloaded until RefreshAds runs
        // again after the next watched or skipped ad.
        Debug.Log("AdmobAdFailedToLoad Failed to load: " + args.Message);
    }
}
