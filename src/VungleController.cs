/*
 * Connects the Vungle ad SDK to the coin balance. InitVungle must run first: it initializes with
 * the platform app IDs and subscribes the start, end and viewed handlers. When an ad starts, music
 * is muted and an analytics event is sent; when it ends, volume is restored and the configured
 * video reward is added to the shared FreeCoinHandler cart, saved, and counted up in the CoinText
 * labels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class VungleController : MonoBehaviour
{
    public CartController shop;
	public string androidAppID;
	public string iosAppID;
    
    public Text[] CoinText;

    /// <summary>
    /// Inits the vungle.
    /// </summary>
	public void InitVungle ()
	{
        Vungle.init(this.androidAppID, this.iosAppID);
        // Each call to InitVungle adds the handlers again, so calling it twice would grant the
        // reward twice per ad.
        Vungle.onAdStartedEvent += adStarted;
        Vungle.onAdEndedEvent += adFinished;
        Vungle.onAdViewedEvent += videoViewed;
	}

    /// <summary>
    /// Starts the video.
    /// </summary>
    public void StartVideo()
    {
        // Does nothing when no ad is cached.
        if (Vungle.isAdvertAvailable())
        {
            Vungle.playAd(true, string.Empty);
        }
    }

    /// <summary>
    /// Ads the started.
    /// </summary>
    public void adStarted()
    {
        PelneVia.pelneVia.SendEvent("Free Coins View Video Vungle", "View Video", "View");
        MusicController.music.SetVolumn(0f);
    }

    /// <summary>
    /// Ads the finished.
    /// </summary>
    public void adFinished()
    {
        MusicController.music.SetVolumn(1f);
        // The reward is granted on every ad end, whatever the watched duration.
        AddCoin(PelneVia.pelneVia.rewardInfo.video_reward.coin);
        PelneVia.pelneVia.SendEvent("Free Coins View Video Vungle OK", "View Video", "View");
    }

    /// <summary>
    /// Videos the viewed.
    /// </summary>
    /// <param name="timeWatched">Time watched.</param>
    /// <param name="totalDuration">Total duration.</param>
    public void videoViewed(double timeWatched, double totalDuration)
    {
        int watched = Mathf.RoundToInt((float)timeWatched);
        int total = Mathf.RoundToInt((float)totalDuration);

        if (watched + 2 >= total)
        {
        }
    }

    /// <summary>
    /// Ons the cached ad available.
    /// </summary>
    public void onCachedAdAvailable()
    {
        // Shows the parent of the watch-video control once an ad is cached.
        shop.watchVideo.transform.parent.gameObject.SetActive(true);
    }

    public void AddCoin(int coin)
    {
        int oldCoin = FreeCoinHandler.cart.coin;
        FreeCoinHandler.cart.coin += coin;
        FreeCoinHandler.SaveDataToPlayerPref(FreeCoinHandler.cart);

        // Labels first show the old balance and are then counted up; CoinText needs at least three
        // entries.
        CoinText[0].text = oldCoin.ToString();
        CoinText[1].text = oldCoin.ToString();
        CoinText[2].text = oldCoin.ToString();
        // For coin = 5 the count-up takes 0.5 s delay plus 5 × 0.1 s, about one second.
        StartCoroutine(IEIncCoins(coin, oldCoin));
    }

    public void MinusCoin(int coin)
    {
        // Works only on the "coin" PlayerPrefs key, defaulting to 0, and can store a negative
        // value; the cart and labels are not updated.
        int savedCoin = PlayerPrefs.GetInt("coin", 0);
        savedCoin -= coin;
        PlayerPrefs.SetInt("coin", savedCoin);
    }

    //Interpolation Coin
    private IEnumerator IEIncCoins(int coins, int start)
    {
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < coins; i++)
        {
            start++;
            CoinText[0].text = start.ToString();
            CoinText[1].text = start.ToString();
            CoinText[2].text = start.ToString();
            yield return new WaitForSeconds(0.1f);
        }
    }
}
