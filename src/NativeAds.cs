using UnityEngine;
using AudienceNetwork;
using UnityEngine.UI;

[RequireComponent (typeof(CanvasRenderer))]
[RequireComponent (typeof(RectTransform))]

public class NativeAds : MonoBehaviour
{

    public string nativeAdsId = "YOUR_PLACEMENT_ID";
    private NativeAd nativeAd;

    /// <summary>
    /// Every text, image and button here must be assigned, because the load callback and OnGUI use
    /// them without null checks.
    /// </summary>
    public Text titleWin,titleLose, callToActionWin, callToActionLose;
    public Image coverImageWin, coverImageLose, iconImageWin, iconImageLose;
    public Button callToActionButtonWin, callToActionButtonLose, panelWin, panelLose;
    public float loadDelay = 7.0f;
    public static bool nativeAppLoaded = false;
    // Use this for initialization
    void Start ()
    {
        // The flag is static and outlives this instance, so it is cleared here; otherwise OnGUI
        // could read nativeAd before this instance assigns it.
        nativeAppLoaded = false;
        // Invoke finds the method by name, so renaming LoadNativeAds stops the load without a
        // compile error. The delay is in seconds.
        Invoke("LoadNativeAds", loadDelay);
    }

    void LoadNativeAds()
    {
        this.nativeAd = new NativeAd(nativeAdsId);
        // Register the native ad view. This enables impression and click tracking and allows image/media assets
        // to be downloaded and bound to the corresponding Unity fields.
        this.nativeAd.RegisterGameObjectForImpression(gameObject, new Button[] { callToActionButtonWin, callToActionButtonLose, panelLose, panelWin });
        // Native ad is loaded and ready to be displayed
        this.nativeAd.NativeAdDidLoad = delegate() {
            // Start coroutines to download ad image and icon
            StartCoroutine(this.nativeAd.LoadIconImage(this.nativeAd.IconImageURL));
            StartCoroutine(this.nativeAd.LoadCoverImage(this.nativeAd.CoverImageURL));

            // Bind the native ad content to the corresponding Unity fields
            this.titleWin.text = this.nativeAd.Title;
            this.titleLose.text = this.nativeAd.Title;
            this.callToActionWin.text = this.nativeAd.CallToAction;
            this.callToActionLose.text = this.nativeAd.CallToAction;
            // Set last, after the text fields are filled, because this flag is what lets OnGUI
            // read nativeAd.
            nativeAppLoaded = true;
        };

        // Native ad failed to load
        this.nativeAd.NativeAdDidFailWithError = delegate(string error) {
            Debug.Log("Native ad failed to load with error: " + error);
        };

        // Native ad impression is logged
        this.nativeAd.NativeAdWillLogImpression = delegate() {
            Debug.Log("Native ad logged impression.");
        };

        // Native ad clicked
        this.nativeAd.NativeAdDidClick = delegate() {
            Debug.Log("Native ad clicked.");
        };
        // Initiate a request to load an ad.
        this.nativeAd.LoadAd();
    }

    void OnGUI()
    {
        // OnGUI can run several times per frame, and the sprites are reassigned each time because
        // the icon and cover download in coroutines and may not be ready when NativeAdDidLoad
        // fires.
        if (nativeAppLoaded)
        {
            if (GamePlayController.isWin || GamePlayController.isFail)
            {
                Debug.Log("OnGUI");
                // Load image for ad
                this.coverImageWin.sprite = this.nativeAd.CoverImage;
                this.coverImageLose.sprite = this.nativeAd.CoverImage;
                this.iconImageWin.sprite = this.nativeAd.IconImage;
                this.iconImageLose.sprite = this.nativeAd.IconImage;
            }
        }
    }

    void LoadImageUI()
    {
        this.coverImageWin.sprite = this.nativeAd.CoverImage;
        this.coverImageLose.sprite = this.nativeAd.CoverImage;
        this.iconImageWin.sprite = this.nativeAd.IconImage;
        this.iconImageLose.sprite = this.nativeAd.IconImage;
    }

    // Unity calls OnDestroy when the GameObject is destroyed. 
    void OnDestroy()
    {
        // Dispose of native ad when the scene is destroyed
        if (nativeAd)
        {
            // This is skipped if the delayed load never ran, since nativeAd is assigned only in
            // LoadNativeAds.
            this.nativeAd.Dispose();
        }
        Debug.Log("NativeAd was destroyed!");
    }

    public void AdChoices()
    {
        Debug.Log("Open Link");
        Application.OpenURL("https://m.facebook.com/ads/ad_choices");
    }
}
