/*
 * Runs the game's ads and promotion data from one object that persists across scenes. On start it
 * posts the app id and device details to four backend endpoints. It parses the replies into public
 * fields that other code reads: full-screen promo data, the more-app list, install offers with
 * reward info, and the rate URL. It tallies finished loads in finishLoadedAds. Banner and
 * interstitial requests step through lstBanner and lstFullScreen, choosing Google Mobile Ads or
 * Audience Network by each entry's name. A failed load moves on to the next entry and retries up
 * to a cap, and ShowInterstitial shows whichever interstitial has loaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AudienceNetwork;
using UnityEngine.Advertisements;

public class PelneVia : MonoBehaviour
{
    private const string urlFreeScreen = "http://ads-backend.example/product/index.php/global_advertise/get_android_ad";
    private const string urlMoreApp = "http://ads-backend.example/product/index.php/global_advertise/get_more_app";
    private const string urlRate = "http://ads-backend.example/product/index.php/global_advertise/get_vote_url";
    private const string urlGetFreeCoin = "http://ads-backend.example/product/index.php/coins/get_free_coins";
    private const float INTERSTITIAL_DELAY = 2f;

    public DataInfo dataInfo;
    public RewardInfo rewardInfo;
    public string packageName;
    /// <summary>
    /// Set by Awake to the kept instance. HideBanner, CheckHasItemInstall, isItemAvailable and
    /// HandleSetEnableGetFreeCoinButton read data through it rather than through this.
    /// </summary>
    public static PelneVia pelneVia;
    public string APPID_ANDROID, APPID_IOS, APPID_WP;

    /// <summary>
    /// Counts finished startup loads. GetFullScreen and the image loaders it starts add three on
    /// every path: one for the response, one for the full-screen image or its absence, and one for
    /// the share picture or its absence. GetMoreApp adds one more, so the count reaches 4 once both
    /// requests and their images are done. GetRateUrl and GetFreeCoin do not add to it.
    /// </summary>
    public int finishLoadedAds;

    public string RateURL;
    public List<MoreVo> MoreApp;
    public List<InstallItem> InstallApp;
    public List<Sprite> IconInstallAppList;
    public Texture2D FullSceenImage;
    public List<SmartMoreApp> smartMoreApps = new List<SmartMoreApp>();

    public TextAnchor textAnchor = TextAnchor.LowerCenter;
    public GADBannerSize bannerSize = GADBannerSize.BANNER;

    public string VERSION_CODE = "1";
    public string VERSION_NAME = "1.0";
    public string UUID = "000000000000000";
    public string MERCHANTID = "1";
    public GoogleAnalyticsV3 GA;

    /// <summary>
    /// Ordered ad networks for each slot. Entries are matched by name against Parse.ADMOB and
    /// Parse.FACEBOOK, and an entry with any other name makes no request.
    /// </summary>
    public List<AdShow> lstBanner = new List<AdShow>();
    public List<AdShow> lstFullScreen = new List<AdShow>();

    private string appId;
    private GoogleMobileAdBanner banner;
    public VungleController VideoAds;

    //Facebook
    public bool _isInterstitialshow;
    private AdView adView;
    private InterstitialAd interstitialAdFB;
    private bool isLoadedFBInterstitial;
    private bool isRequestFBBanner;
    public string fbBannerId = "YOUR_FB_BANNER_PLACEMENT_ID";
    public string fbInterstitialId = "YOUR_FB_INTERSTITIAL_PLACEMENT_ID";
    /// <summary>
    /// Failed-load counters for banners and interstitials. A retry is made only while the count is
    /// at most maxRequestFail, and this class only ever increments them.
    /// </summary>
    public int countRequestBanner;
    public int countRequestInterstitial;
    /// <summary>
    /// With 4, each of the first four failures triggers a retry, and the fifth failure ends the
    /// chain.
    /// </summary>
    private int maxRequestFail = 4;
    /// <summary>
    /// Current position in lstBanner and lstFullScreen. Failure handlers advance it, possibly past
    /// the end, and the request methods wrap it back to 0 before use.
    /// </summary>
    public int indexBanner;
    public int indexFullScreen;
    public bool openedInterstitial;
    /// <summary>
    /// Set by the Admob loaded event and cleared once ShowInterstitial shows that ad. It takes
    /// priority over a loaded Audience Network interstitial.
    /// </summary>
    private bool onLoaded;

    void Awake()
    {
        // Keeps one instance across scene loads. Any later copy destroys itself, so pelneVia always
        // points at the first instance.
        if (pelneVia == null)
        {
            DontDestroyOnLoad(gameObject);
            pelneVia = this;
        }
        else if (pelneVia != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Has to run first because it sets appId, and each coroutine below builds its form, with
        // appId in it, before its first yield.
        PlatformDependent();
        Application.targetFrameRate = 60;

        // The four requests run in parallel and their replies can land in any order. Each parsed
        // field stays at its previous value until its own reply arrives.
        StartCoroutine(GetFullScreen());
        StartCoroutine(GetMoreApp());
        StartCoroutine(GetFreeCoin());
        StartCoroutine(GetRateUrl());
        InitAdmob();
        VideoAds.InitVungle();
        // Analytics errors are swallowed so that a failing tracker cannot abort Start before
        // SocialController is created.
        try
        {
            GA.StartSession();
        }
        catch
        {

        }

        if (SocialController.instance == null)
            SocialController.instance = new SocialController();
    }

    void PlatformDependent()
    {
        // Only the Android id is used, whatever the platform. RateURL starts as the package name
        // and is replaced only if GetRateUrl succeeds.
        appId = APPID_ANDROID;
        RateURL = packageName;
    }

    IEnumerator GetFullScreen()
    {
        WWWForm form = new WWWForm();
        form.AddField("appId", appId);      
        form.AddField("uuid", UUID);    
        form.AddField("merchantId", MERCHANTID);
        form.AddField("versionCode", VERSION_CODE);
        form.AddField("versionName", VERSION_NAME);
        form.AddField("screenWidth", Screen.width.ToString());
        form.AddField("screenHigh", Screen.height.ToString());
        // The stored time from the previous response. On the first run nothing has been saved yet,
        // so an empty time is sent.
        string dateReward = PlayerPrefs.GetString("timereward", string.Empty);
        form.AddField("time", dateReward);
        Debug.Log(dateReward);

        // A WWW built with a form sends a POST. Yielding it resumes this coroutine once a response
        // or an error arrives.
        WWW www = new WWW(urlFreeScreen, form);
        yield return www;
        finishLoadedAds += 1;
        Debug.Log("GetFullScreen: " + www.text);
        if (www.error == null)
        {
            Parse parse = new Parse();
            dataInfo = parse.GetFullScreen(www.text);
            if (dataInfo != null && !string.IsNullOrEmpty(dataInfo.thumbnailUrl))
            {
                try
                {
                    // The catch covers only an exception thrown before the loader's first yield.
                    // In that case the loader never adds its count, so the catch adds it instead.
                    StartCoroutine(IELoadImageFullScreen(dataInfo.thumbnailUrl));
                }
                catch
                {
                    finishLoadedAds += 1;
                }
            }
            else
            {
                finishLoadedAds += 1;
            }
            if (dataInfo != null)
            {
                if (dataInfo.twiter_share != null && !string.IsNullOrEmpty(dataInfo.twiter_share.picture))
                {
                    // The picture field can hold several URLs separated by ';', and one is picked
                    // at random. For example, "a.png;b.png" splits into two entries, and
                    // Random.Range(0, 2) returns 0 or 1.
                    string[] urls = dataInfo.twiter_share.picture.Split(';');
                    // A 1x1 placeholder is stored first so the share data holds a texture right
                    // away. IELoadImageInto later loads the picked image into this same object.
                    dataInfo.twiter_share.twitterImage = new Texture2D(1, 1, TextureFormat.RGB24, false);
                    string url = urls[UnityEngine.Random.Range(0, urls.Length)];
                    StartCoroutine(IELoadImageInto(url, dataInfo.twiter_share.twitterImage));
                }
                else
                {
                    finishLoadedAds += 1;
                }
                // Saved so that the next launch sends it back as the time field.
                PlayerPrefs.SetString("timereward", dataInfo.daily_reward.time);
            }
            else
            {
                finishLoadedAds += 1;
            }
        }
        else
        {
            finishLoadedAds += 1;
            finishLoadedAds += 1;
        }
    }

    IEnumerator IELoadImageFullScreen(string URL)
    {
        // Only a URL whose last path part has a dot is kept, such as "a/b.png", "a/b.jpeg" or
        // "a/b.png?v=2". "a/b" fails this test.
        if (URL.LastIndexOf('.') < URL.LastIndexOf('/'))
            URL = null;
        WWW www = new WWW(URL);
        yield return www;
        // Counted before the error check, so a failed download still advances finishLoadedAds.
        finishLoadedAds += 1;
        if (www.error == null)
        {
            // A new texture is made for each load, and LoadImage resizes it to the decoded image's
            // size.
            FullSceenImage = new Texture2D(1, 1, TextureFormat.RGB24, false);
            FullSceenImage.LoadImage(www.bytes);
            www.Dispose();
        }
        else
        {
            Debug.Log(www.error);
            www.Dispose();
        }
    }
    IEnumerator IELoadImageInto(string URL, Texture2D destination)
    {
        // Same extension test as IELoadImageFullScreen: the last path part must have a dot.
        if (URL.LastIndexOf('.') < URL.LastIndexOf('/'))
            URL = null;
        WWW www = new WWW(URL);
        yield return www;
        if (www.error == null)
        {
            // LoadImage replaces the placeholder's size and pixels in place, so any code already
            // holding this texture sees the downloaded picture.
            destination.LoadImage(www.bytes);
            www.Dispose();
            finishLoadedAds += 1;
        }
        else
        {
            Debug.Log(www.error);
            www.Dispose();
            finishLoadedAds += 1;
        }
    }

    IEnumerator GetMoreApp()
    {
        WWWForm form = new WWWForm();
        form.AddField("appId", appId);
        form.AddField("screenWidth", Screen.width.ToString());
        form.AddField("screenHigh", Screen.height.ToString());

        WWW www = new WWW(urlMoreApp, form);
        yield return www;
        // Counted whether or not the request failed. On failure, MoreApp keeps its earlier value.
        finishLoadedAds += 1;
        if (www.error == null)
        {
            Parse parse = new Parse();
            Debug.Log(www.text);
            MoreApp = parse.GetMoreApp(www.text);
        }
    }

    IEnumerator GetRateUrl()
    {
        WWWForm form = new WWWForm();
        form.AddField("appId", appId);
        WWW www = new WWW(urlRate, form);
        yield return www;
        if (www.error == null)
        {
            Parse parse = new Parse();
            // On a network error RateURL stays as the package name set in PlatformDependent.
            RateURL = parse.GetRateUrl(www.text);
        }
    }

    IEnumerator GetFreeCoin()
    {
        WWWForm form = new WWWForm();
        form.AddField("appId", appId);

        WWW www = new WWW(urlGetFreeCoin, form);
        yield return www;
        if (www.error == null)
        {
            Parse parse = new Parse();
            Debug.Log(www.text);
            string url = string.Empty;
            // The parser fills rewardInfo and the url string through ref, and url is only logged
            // here.
            InstallApp = parse.GetInstallApp(www.text, ref rewardInfo, ref url);
            // Appends one null slot per install item. If the list starts empty, each item's icon
            // slot then has the same index as the item.
            for (int j = 0; j < InstallApp.Count; j++)
                IconInstallAppList.Add(null);

            Debug.Log(url);
        }
    }

    public void SendLogScreen(string name)
    {
        try
        {
            GA.LogScreen(name);
        }
        catch
        {

        }
    }

    public void Rate()
    {
        // The store link is built from packageName, not from RateURL.
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + packageName);
        // Records the rating with the value 10 under CoinManager.KEY_RATE as soon as the store
        // page is opened.
        PlayerPrefs.SetInt(CoinManager.KEY_RATE, 10);
    }
    #region Admob
    //Chay ngay dau'
    void InitAdmob()
    {
        try
        {
            // Start calls this once. Init is guarded, but the four handlers below are added again
            // on every call.
            if (!GoogleMobileAd.IsInited)
                GoogleMobileAd.Init();
            GoogleMobileAd.SetGender(GoogleGender.Male);
            GoogleMobileAd.AddKeyword("game");
            GoogleMobileAd.SetBirthday(1989, AndroidMonth.MARCH, 18);
            GoogleMobileAd.TagForChildDirectedTreatment(false);
            GoogleMobileAd.OnInterstitialOpened += OnInterstitialOpened;
            GoogleMobileAd.OnInterstitialClosed += OnInterstitialClosed;
            GoogleMobileAd.OnInterstitialFailedLoading += OnInterstitialFailedLoading;
            GoogleMobileAd.OnInterstitialLoaded += OnInterstitialLoaded;
        }
        catch (Exception e)
        {
            Debug.Log("vg InitAdmob : " + e.Message);
        }
    }

    public void RequestBanner()
    {
        try
        {
            // Nothing is requested when there is no network or the list is empty.
            if (lstBanner.Count > 0 && IsInternetConnection())
            {
                if (indexBanner > lstBanner.Count - 1)
                    indexBanner = 0;
                // Example: with lstBanner [ADMOB, FACEBOOK], a failed Admob banner leaves
                // indexBanner at 1, so this picks Audience Network. If that also fails, the index
                // becomes 2 and is wrapped to 0 above, so Admob is tried again.
                if (lstBanner[indexBanner].name.Equals(Parse.ADMOB))
                {
                    RequestBannerAdmob();
                }
                else if (lstBanner[indexBanner].name.Equals(Parse.FACEBOOK))
                {
                    RequestBannerFB();
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("vg RequestBanner " + e.Message);
        }      
    }
    public void RequestBannerAdmob()
    {
        try
        {
            // Each call creates a new banner and overwrites the stored reference; the load
            // handlers are attached to the new one.
            banner = GoogleMobileAd.CreateAdBanner(textAnchor, bannerSize);
            banner.OnLoadedAction += OnLoadedAction;
            banner.OnFailedLoadingAction += OnFailedLoadingAction;
        }
        catch (Exception e)
        {
            Debug.Log("vg RequestBannerAdmob : " + e.Message);
        }
    }

    void OnLoadedAction(GoogleMobileAdBanner banner)
    {
        // Unsubscribes so this handler runs only on the banner's first load.
        banner.OnLoadedAction -= OnLoadedAction;
        try
        {
            // The banner is shown only in the GamePlay scene. Anywhere else it stays loaded but
            // hidden until ShowBanner is called.
            if (Application.loadedLevelName == "GamePlay")
                banner.Show();
            else
                banner.Hide();
        }
        catch (Exception e)
        {
            Debug.Log("vg OnLoadedAction : " + e.Message);
        }
    }

    void OnFailedLoadingAction(GoogleMobileAdBanner banner)
    {
        banner.OnFailedLoadingAction -= OnFailedLoadingAction;
        // The counter and the index both advance before the retry check, so the retry goes to the
        // next network in the list.
        countRequestBanner++;
        indexBanner++;
        try
        {
            if (IsInternetConnection() && countRequestBanner <= maxRequestFail)
            {
                RequestBanner();
            }
        }
        catch (Exception e)
        {
            Debug.Log("vg OnFailedLoadingAction : " + e.Message);
        }
       
    }

    #endregion

    #region FB Banner
    public void RequestBannerFB()
    {
        try
        {
            // Marks a request as pending so ShowBanner does not start another. Only
            // DestroyBannerFB clears it, and that includes after a failed load.
            isRequestFBBanner = true;
          
            adView = new AdView(fbBannerId, AdSize.BANNER_HEIGHT_50);
            adView.Register(gameObject);

            // Set delegates to get notified on changes or when the user interacts with the ad.
            adView.AdViewDidLoad = (delegate ()
                {
                    // Places the 50-high view so that its bottom edge meets the converted screen
                    // height.
                    double yPosInPixels = Utility.AdUtility.convert(Screen.height);
                    adView.Show(yPosInPixels - 50);
                });


            adView.AdViewDidFailWithError = (delegate (string error)
                {
                    Debug.Log("Ad view failed to load with error: " + error);
                    // Same rotation and cap as the Admob failure handler, sharing the same counter
                    // and index.
                    countRequestBanner++;
                    indexBanner++;
                    if (IsInternetConnection() && countRequestBanner <= maxRequestFail)
                    {
                        RequestBanner();
                    }
                });

            adView.AdViewWillLogImpression = (delegate ()
                {
                    Debug.Log("Ad view logged impression.");
                });

            adView.AdViewDidClick = (delegate ()
                {
                    Debug.Log("Ad view clicked.");
                });

              // Request an ad to be loaded
              AdSettings.AddTestDevice("TEST_DEVICE_HASH_01");
              AdSettings.AddTestDevice("TEST_DEVICE_HASH_02");
              AdSettings.AddTestDevice("TEST_DEVICE_HASH_03");
              AdSettings.AddTestDevice("TEST_DEVICE_HASH_04");
              AdSettings.AddTestDevice("TEST_DEVICE_HASH_05");
              AdSettings.AddTestDevice("TEST_DEVICE_HASH_06");
              AdSettings.AddTestDevice("TEST_DEVICE_HASH_07");
              AdSettings.AddTestDevice("TEST_DEVICE_HASH_08");
              AdSettings.AddTestDevice("TEST_DEVICE_HASH_09");
            AdSettings.AddTestDevice("TEST_DEVICE_HASH_10");

            // The load result arrives later through the delegates set above.
            adView.LoadAd();
        }
        catch (Exception e)
        {
            Debug.Log("vg RequestFBBanner " + e.Message);
        }
       
    }

  
    #endregion

    public void ShowBanner()
    {
        try
        {
            // The failure handlers may have left the index past the list's end, so it is wrapped
            // as in RequestBanner. An empty list throws, and the catch below logs it.
            if (indexBanner > lstBanner.Count - 1)
                indexBanner = 0;
            // For Admob, a loaded banner is shown. Otherwise a new request is made, which may fall
            // to another network if loads fail.
            if (lstBanner[indexBanner].name.Equals(Parse.ADMOB))
            {
                if (banner != null && banner.IsLoaded)
                {
                    try
                    {
                        banner.ShowOnLoad = true;
                        banner.Show();
                    }
                    catch
                    {

                    }
                }
                else
                {
                    RequestBanner();
                }
            }
            else if (lstBanner[indexBanner].name.Equals(Parse.FACEBOOK))
            {
                // An Audience Network banner shows itself when it loads, so a new request is made
                // only when none is pending.
                if (!isRequestFBBanner)
                {
                    RequestBanner();
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("vg ShowBanner : " + e.Message);
        }      
    }

    public void HideBanner()
    {
        if (pelneVia == null)
            return;
        try
        {
            if (banner != null)
            {
                banner.Hide();
                // pelneVia.banner is this banner when this object is the kept instance.
                pelneVia.banner.ShowOnLoad = false;
            }
        }
        catch (Exception e)
        {
            Debug.Log("vg HideBanner " + e.Message);
        }       
    }

    public void DestroyBannerFB()
    {
        try
        {
            if (adView)
            {
                adView.Dispose();
                adView = null;
                // Clearing the flag lets the next ShowBanner request a fresh Audience Network
                // banner.
                isRequestFBBanner = false;
            }
            Debug.Log("AdViewTest was destroyed!");
        }
        catch (Exception e)
        {
            Debug.Log("vg DestroyBannerFB : " + e.Message);
        }
    }

    #region Interstitial
    public void RequestInterstitial()
    {
        try
        {
            if (lstFullScreen.Count > 0 && IsInternetConnection())
            {
                if (indexFullScreen > lstFullScreen.Count - 1)
                    indexFullScreen = 0;
                if (lstFullScreen[indexFullScreen].name.Equals(Parse.ADMOB))
                {
                    // The result comes back through OnInterstitialLoaded or
                    // OnInterstitialFailedLoading, registered in InitAdmob.
                    GoogleMobileAd.LoadInterstitialAd();
                }
                else if (lstFullScreen[indexFullScreen].name.Equals(Parse.FACEBOOK))
                {
                    RequestInterstitialFB();
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("vg RequestInterstitial " + e.Message);
        }
       
    }
    //Admob full screen closed
    public void OnInterstitialClosed()
    {
        openedInterstitial = false;
        // Music plays at full volume again once the Admob interstitial closes.
        MusicController.music.SetVolumn(1);
    }

    public void OnInterstitialOpened()
    {
        openedInterstitial = true;
        // Music is muted while an Admob interstitial is open.
        MusicController.music.SetVolumn(0);
    }

    public void OnInterstitialFailedLoading()
    {
        // With two networks in the list, repeated failures alternate between them until the count
        // passes maxRequestFail.
        countRequestInterstitial++;
        indexFullScreen++;
        try
        {
            if (IsInternetConnection() && countRequestInterstitial <= maxRequestFail)
            {
                RequestInterstitial();
            }
        }
        catch (Exception e)
        {
            Debug.Log("vg OnInterstitialFailedLoading : " + e.Message);
        }
       
    }

    public void OnInterstitialLoaded()
    {
        onLoaded = true;
    }

    public void RequestInterstitialFB()
    {
        try
        {
            // Reset before the new load so that ShowInterstitial does not use this network until
            // the new ad has loaded.
            isLoadedFBInterstitial = false;
            interstitialAdFB = new InterstitialAd(fbInterstitialId);

            // Register OnLoad handler
            interstitialAdFB.Register(gameObject);
            interstitialAdFB.InterstitialAdDidLoad = (delegate ()
                {
                    Debug.Log("Interstitial facebook ad loaded.");
                    isLoadedFBInterstitial = true;
                });

            interstitialAdFB.InterstitialAdDidFailWithError = (delegate (string error)
                {
                    Debug.Log("Interstitial facebook ad failed to load with error: " + error);
                    isLoadedFBInterstitial = false;
                    // Mirrors OnInterstitialFailedLoading, sharing its counter and index, so Admob
                    // and Audience Network failures count toward the same cap.
                    countRequestInterstitial++;
                    indexFullScreen++;
                    try
                    {
                        if (IsInternetConnection() && countRequestInterstitial <= maxRequestFail)
                        {
                            RequestInterstitial();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.Log("vg InterstitialAdDidFailWithError : " + e.Message);
                    }
                    
                });

            interstitialAdFB.InterstitialAdWillLogImpression = (delegate ()
                {
                    Debug.Log("Interstitial ad logged impression.");
                });

            interstitialAdFB.InterstitialAdDidClick = (delegate ()
                {
                    Debug.Log("Interstitial ad clicked.");
                });

            // Request an ad to be loaded
            AdSettings.AddTestDevice("TEST_DEVICE_HASH_01");
            AdSettings.AddTestDevice("TEST_DEVICE_HASH_02");
            AdSettings.AddTestDevice("TEST_DEVICE_HASH_03");
            AdSettings.AddTestDevice("TEST_DEVICE_HASH_04");
            AdSettings.AddTestDevice("TEST_DEVICE_HASH_05");
            AdSettings.AddTestDevice("TEST_DEVICE_HASH_06");
            AdSettings.AddTestDevice("TEST_DEVICE_HASH_07");
            AdSettings.AddTestDevice("TEST_DEVICE_HASH_08");
            AdSettings.AddTestDevice("TEST_DEVICE_HASH_09");
            interstitialAdFB.LoadAd();
        }
        catch(Exception e)
        {
            Debug.Log("vg RequestInterstitialFB " + e.Message);
        }
        
    }

    #endregion

    public void ShowInterstitial()
    {
        try
        {
            // Both banners are cleared first: the Audience Network view is disposed and the Admob
            // one is hidden.
            DestroyBannerFB();
            HideBanner();
            // Admob is used when both networks have an ad loaded. Each flag is cleared once its ad
            // is shown, so that ad is not shown again.
            if (onLoaded)
            {
                GoogleMobileAd.ShowInterstitialAd();
                onLoaded = false;
                
            }
            else if (isLoadedFBInterstitial)
            {
                interstitialAdFB.Show();
                isLoadedFBInterstitial = false;
                
            }
            else
            {
                // No ad opens, so openedInterstitial is set back to false.
                openedInterstitial = false;
            }
        }
        catch (Exception e)
        {
            Debug.Log("vg ShowInterstitial : " + e.Message);
        }
      
    }

    public void DestroyInterstitialFB()
    {
        try
        {
            if (interstitialAdFB != null)
            {
                interstitialAdFB.Dispose();
                interstitialAdFB = null;
            }
            
            Debug.Log("InterstitialAdTest was destroyed!");
        }
        catch (Exception e)
        {
            Debug.Log("vg DestroyInterstitial " + e.Message);
        }
    }

    public void SendEvent(string label, string category = "Social", string action = "Click")
    {
        try
        {
            // Every event is sent with the value 1. Failures are ignored, as in the other
            // analytics calls.
            GA.LogEvent(new EventHitBuilder()
               .SetEventAction(action)
               .SetEventCategory(category)
               .SetEventLabel(label)
               .SetEventValue(1)
               .Validate()
            );
        }
        catch
        {

        }
    }

    public bool IsInternetConnection()
    {
        bool result = false;
        // A LAN or carrier connection counts as online, and NotReachable returns false. This
        // checks only the device's network state, not whether a server can be reached.
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ||
            Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            result = true;
        }
        return result;
    }

    public IEnumerator HandleSetEnableGetFreeCoinButton(GameObject obj, int timeOut, GameObject replace = null)
    {
        // An available install offer turns the button on at once, without waiting for video ads.
        if(CheckHasItemInstall())
        {
            obj.SetActive(true);
        }
        else
        {
            int countTime = 0;
            // Polls once a second until Vungle, AdColony or Unity Ads has a video ready, or
            // timeOut checks have passed. With timeOut 5, the loop waits at most five times, about
            // five seconds.
            while (!Vungle.isAdvertAvailable() && !AdColony.IsV4VCAvailable(AdColonyController.control.zoneID) && !Advertisement.IsReady() && countTime < timeOut)
            {
                countTime++;
                yield return new WaitForSeconds(1f);
            }
            if (Vungle.isAdvertAvailable() || AdColony.IsV4VCAvailable(AdColonyController.control.zoneID) || Advertisement.IsReady())
            {
                // Even with a video ready, the button stays off unless the video reward grants
                // coins.
                if (pelneVia.rewardInfo.video_reward.coin > 0)
                    obj.SetActive(true);
                else
                    obj.SetActive(false);
            }
            else
            {
                obj.SetActive(false);
            }
        }

        yield return null;
    }

    public bool CheckHasItemInstall()
    {
        // Reads the kept instance's list, and returns true at the first available item.
        for (int i = 0; i < pelneVia.InstallApp.Count; i++)
        {
            if (pelneVia.isItemAvailable(pelneVia.InstallApp[i]))
            {
                return true;
            }
        }
        return false;
    }

    public bool isItemAvailable(InstallItem data)
    {
        // An item is available when its "installed-" flag for its install URL is still 0 or unset
        // and it grants coins. Example: an item with installUrl "x" is excluded once "installed-x"
        // is stored as 1.
        if (PlayerPrefs.GetInt("installed-" + data.installUrl, 0) == 0 && data.coin > 0)
            return true;
        else
            return false;
    }
}
