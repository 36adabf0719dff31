// Stand-in for the Vungle video ad SDK: no real video. An advert is cached a frame after a fetch while the
// device is online (unless a test sets failLoads); playing it raises started, viewed and ended at once.
using System;
using UnityEngine;

public static class Vungle
{
	/// <summary>Test switch: fetches never cache an advert.</summary>
	public static bool failLoads;
	public static event Action onAdStartedEvent;
	public static event Action onAdEndedEvent;
	/// <summary>Seconds watched and the advert's total length.</summary>
	public static event Action<double, double> onAdViewedEvent;
	/// <summary>The stand-in's advert is always watched to its end.</summary>
	const double duration = 15;
	static bool inited, available, fetching;

	public static void init(string androidId, string iosId)
	{
		inited = true;
		Debug.Log("Vungle: init " + androidId);
		Fetch();
	}

	/// <summary>Caches an advert a frame later while online; a later check starts a new fetch if this one fails.</summary>
	static void Fetch()
	{
		fetching = true;
		Engine.Later(() => {
			fetching = false;
			available = Application.internetReachability != NetworkReachability.NotReachable && !failLoads;
		});
	}

	public static bool isAdvertAvailable()
	{
		if (inited && !available && !fetching)
			Fetch();
		return available;
	}

	public static void playAd(bool incentivized, string user)
	{
		if (!available) {
			Debug.Log("Vungle: no advert cached");
			return;
		}
		available = false;
		Debug.Log("Vungle: playing advert" + (incentivized ? " (incentivized)" : ""));
		onAdStartedEvent?.Invoke();
		onAdViewedEvent?.Invoke(duration, duration);
		onAdEndedEvent?.Invoke();
		Fetch();
	}
}
