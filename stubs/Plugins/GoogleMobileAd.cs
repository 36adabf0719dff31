// Stand-in for the Google Mobile Ads (AdMob) plugin: banners and interstitials with no ad server.
// A request loads a frame later while the device is online and fails otherwise (or when a test sets failLoads).
using System;
using UnityEngine;

public enum GADBannerSize { BANNER }

public enum GoogleGender { Male, Female }

public enum AndroidMonth { JANUARY, FEBRUARY, MARCH, APRIL, MAY, JUNE, JULY, AUGUST, SEPTEMBER, OCTOBER, NOVEMBER, DECEMBER }

/// <summary>
/// AdMob entry point: targeting settings are only logged (no server uses them); one interstitial at a time.
/// </summary>
public static class GoogleMobileAd
{
	/// <summary>Test switch: every banner and interstitial request fails.</summary>
	public static bool failLoads;
	public static bool IsInited { get; private set; }
	public static event Action OnInterstitialOpened;
	public static event Action OnInterstitialClosed;
	public static event Action OnInterstitialFailedLoading;
	public static event Action OnInterstitialLoaded;
	static bool interstitialLoaded;

	public static void Init()
	{
		IsInited = true;
		Debug.Log("GoogleMobileAd: Init");
	}

	public static void SetGender(GoogleGender gender) { Debug.Log("GoogleMobileAd: gender " + gender); }

	public static void AddKeyword(string keyword) { Debug.Log("GoogleMobileAd: keyword " + keyword); }

	public static void SetBirthday(int year, AndroidMonth month, int day) { Debug.Log("GoogleMobileAd: birthday " + year + " " + month + " " + day); }

	public static void TagForChildDirectedTreatment(bool tag) { Debug.Log("GoogleMobileAd: child directed " + tag); }

	/// <summary>True when a request made now would be filled.</summary>
	internal static bool CanFill()
	{
		return Application.internetReachability != NetworkReachability.NotReachable && !failLoads;
	}

	/// <summary>Creates a banner and starts loading it; its callbacks come a frame later.</summary>
	public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		return new GoogleMobileAdBanner(anchor, size);
	}

	public static void LoadInterstitialAd()
	{
		Engine.Later(() => {
			interstitialLoaded = CanFill();
			if (interstitialLoaded)
				OnInterstitialLoaded?.Invoke();
			else
				OnInterstitialFailedLoading?.Invoke();
		});
	}

	/// <summary>Shows the loaded interstitial once: opened now, closed (the user dismissing it) a frame later.</summary>
	public static void ShowInterstitialAd()
	{
		if (!interstitialLoaded) {
			Debug.Log("GoogleMobileAd: no interstitial loaded");
			return;
		}
		interstitialLoaded = false;
		Debug.Log("GoogleMobileAd: interstitial shown");
		OnInterstitialOpened?.Invoke();
		Engine.Later(() => OnInterstitialClosed?.Invoke());
	}
}

/// <summary>
/// An AdMob banner: loads a frame after creation and shows itself on load while ShowOnLoad is set.
/// </summary>
public class GoogleMobileAdBanner
{
	public event Action<GoogleMobileAdBanner> OnLoadedAction;
	public event Action<GoogleMobileAdBanner> OnFailedLoadingAction;
	public bool ShowOnLoad = true;
	public bool IsLoaded { get; private set; }
	/// <summary>Whether the banner is showing.</summary>
	public bool IsOnScreen { get; private set; }
	readonly TextAnchor anchor;
	readonly GADBannerSize size;

	internal GoogleMobileAdBanner(TextAnchor anchor, GADBannerSize size)
	{
		this.anchor = anchor;
		this.size = size;
		Engine.Later(() => {
			if (GoogleMobileAd.CanFill()) {
				IsLoaded = true;
				if (ShowOnLoad)
					Show();
				OnLoadedAction?.Invoke(this);
			} else {
				OnFailedLoadingAction?.Invoke(this);
			}
		});
	}

	public void Show()
	{
		IsOnScreen = true;
		Debug.Log("GoogleMobileAd: " + size + " banner shown at " + anchor);
	}

	public void Hide()
	{
		IsOnScreen = false;
		Debug.Log("GoogleMobileAd: " + size + " banner hidden");
	}
}
