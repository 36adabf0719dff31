/*
 * Shows a level advertisement popup and sends the player to its link. Start shows the ad button
 * only when there is an internet connection and the level ad's url and image are both non-empty.
 * PopupLevelAds opens the panel with a loading indicator, downloads the image once through
 * LoadIcon, and caches it in icon so later popups reuse it. SetSprite then swaps loading for the
 * download button. The static isPopupLevelAds flag records whether the popup is open, and Update
 * uses it for the Escape key.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LevelAdsController : MonoBehaviour {
    public GameObject levelAdsBtn;
    public GameObject downloadBtn;
    public GameObject loading;
    public GameObject levelAds;
    [HideInInspector]
    public Sprite icon;
    public Image imageAds;
    /// <summary>
    /// Static, so it is shared by every instance and readable from other classes without a
    /// reference.
    /// </summary>
    public static bool isPopupLevelAds = false;

    void Start()
    {
        if (PelneVia.pelneVia.IsInternetConnection())
        {
            SetEnableLevelAdsBtn((!string.IsNullOrEmpty(PelneVia.pelneVia.dataInfo.levelAds.url) && !string.IsNullOrEmpty(PelneVia.pelneVia.dataInfo.levelAds.image)));
        }
    }

    void Update ()
    {
        // Escape closes the popup only while it is open and FreeCoinHandler is in its NOTHING
        // state. The close runs 0.1 s later through Invoke by method name, so renaming
        // CloseLevelAds breaks this silently.
        if(Input.GetKeyDown(KeyCode.Escape) && FreeCoinHandler.state == FreeCoinHandler.FreeCoinState.NOTHING && isPopupLevelAds)
        {
            Invoke("CloseLevelAds", 0.1f);
        }
    }

    public void PopupLevelAds()
    {
        // Does nothing at all when imageAds is unassigned, so the panel never opens.
        if(imageAds != null)
        {
            isPopupLevelAds = true;
            levelAds.SetActive(true);
            loading.SetActive(true);
            if (icon == null)
                StartCoroutine(LoadIcon(PelneVia.pelneVia.dataInfo.levelAds.image));
            else
                SetSprite(icon);
            // The button stays hidden while the popup is open; CloseLevelAds shows it again.
            SetEnableLevelAdsBtn(false);
			PelneVia.pelneVia.SendLogScreen("Level Ad Screen");

        }
    }

    public void CloseLevelAds()
    {
        levelAds.SetActive(false);
        SetEnableLevelAdsBtn(true);
        isPopupLevelAds = false;
    }

    public void SetEnableLevelAdsBtn(bool enable)
    {
        levelAdsBtn.SetActive(enable);
    }

    public void HandleDownloadBtn()
    {
        Application.OpenURL(PelneVia.pelneVia.dataInfo.levelAds.url);
        CloseLevelAds();
        SetEnableLevelAdsBtn(true);
        PelneVia.pelneVia.SendEvent("Click Level Ad", "Advertisment", "Download");          
    }

    private IEnumerator LoadIcon(string URL)
    {
        // Only URLs whose last path part has a dot are requested, e.g. "a/b.png", "a/b.jpeg" or
        // "a/b.png?v=2"; anything else is replaced by null.
        if (URL.LastIndexOf('.') < URL.LastIndexOf('/'))
        {
            URL = null;
        }
        WWW www = new WWW(URL);
        yield return www;
        if (www.error == null)
        {
            // A 1x1 placeholder; LoadImage resizes the texture to the downloaded image's own
            // dimensions.
            Texture2D myTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            myTexture.LoadImage(www.bytes);
			// The rect covers the whole texture and the pivot is centred; storing the result in
			// icon lets later popups skip the download.
			icon = Sprite.Create(myTexture, new Rect(0, 0, myTexture.width, myTexture.height), new Vector2(0.5f, 0.5f));
            SetSprite(icon);
            www.Dispose();
        }
        else
        {
            Debug.Log(www.error);
            www.Dispose();
        }
    }

    public void SetSprite(Sprite newSprite)
    {
        // Shows the cached icon field, then replaces the loading indicator with the download
        // button.
        imageAds.sprite = icon;
        loading.SetActive(false);
        downloadBtn.SetActive(true);
    }
}
