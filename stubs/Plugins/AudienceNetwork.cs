// Stand-in for the Facebook Audience Network SDK: banner, interstitial and native ads with no ad server.
// A load succeeds a frame later while the device is online and fails otherwise (or when a test sets failLoads).
// Callbacks reach the game only while the ad is not disposed and its registered object lives.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork
{
	public enum AdSize { BANNER_HEIGHT_50 }

	public static class AdSettings
	{
		/// <summary>Every ad here is a test ad, so registering test devices changes nothing.</summary>
		public static void AddTestDevice(string deviceIdHash) { }
	}

	/// <summary>Device pixels to points: the stand-in's screen has one pixel per point.</summary>
	public static class Utility
	{
		public static class AdUtility
		{
			public static double convert(double deviceSize) { return deviceSize; }
		}
	}

	/// <summary>Shared load and lifetime rules of the three ad kinds.</summary>
	public abstract class AdBase : IDisposable
	{
		protected GameObject registered;
		protected bool disposed;

		/// <summary>Runs the load result a frame later: success while online and not failing, else the error.</summary>
		protected void LoadLater(bool fail, Func<string> servedError, Action loaded, Action<string> failed)
		{
			Engine.Later(() => {
				if (disposed || !registered)
					return;
				string error = Application.internetReachability == NetworkReachability.NotReachable ? "No internet connection"
					: fail ? "No fill (test)" : servedError();
				if (error == null)
					loaded?.Invoke();
				else
					failed?.Invoke(error);
			});
		}

		public void Dispose()
		{
			disposed = true;
			Debug.Log("AudienceNetwork: " + GetType().Name + " disposed");
		}

		/// <summary>False for null and after Dispose.</summary>
		public static implicit operator bool(AdBase ad)
		{
			return !ReferenceEquals(ad, null) && !ad.disposed;
		}
	}

	public class AdView : AdBase
	{
		/// <summary>Test switch: banner loads fail.</summary>
		public static bool failLoads;
		public Action AdViewDidLoad;
		public Action<string> AdViewDidFailWithError;
		public Action AdViewWillLogImpression;
		public Action AdViewDidClick;
		readonly string placementId;
		readonly AdSize size;
		bool loaded;

		public AdView(string placementId, AdSize size)
		{
			this.placementId = placementId;
			this.size = size;
		}

		public void Register(GameObject gameObject) { registered = gameObject; }

		public void LoadAd()
		{
			LoadLater(failLoads, () => null, () => { loaded = true; AdViewDidLoad?.Invoke(); }, AdViewDidFailWithError);
		}

		/// <summary>Puts the loaded banner on screen at y (points) and logs its impression.</summary>
		public void Show(double y)
		{
			if (!loaded || disposed)
				return;
			Debug.Log("AudienceNetwork: " + size + " banner " + placementId + " shown at y " + y);
			AdViewWillLogImpression?.Invoke();
		}
	}

	public class InterstitialAd : AdBase
	{
		/// <summary>Test switch: interstitial loads fail.</summary>
		public static bool failLoads;
		public Action InterstitialAdDidLoad;
		public Action<string> InterstitialAdDidFailWithError;
		public Action InterstitialAdWillLogImpression;
		public Action InterstitialAdDidClick;
		readonly string placementId;
		bool loaded;

		public InterstitialAd(string placementId) { this.placementId = placementId; }

		public void Register(GameObject gameObject) { registered = gameObject; }

		public void LoadAd()
		{
			LoadLater(failLoads, () => null, () => { loaded = true; InterstitialAdDidLoad?.Invoke(); }, InterstitialAdDidFailWithError);
		}

		/// <summary>Shows the loaded interstitial once and logs its impression.</summary>
		public void Show()
		{
			if (!loaded || disposed)
				return;
			loaded = false;
			Debug.Log("AudienceNetwork: interstitial " + placementId + " shown");
			InterstitialAdWillLogImpression?.Invoke();
		}
	}

	/// <summary>
	/// A native ad: its content is what the host or a test serves through the static served* members;
	/// nothing is served while servedTitle is empty. A press on a registered button is an ad click.
	/// </summary>
	public class NativeAd : AdBase
	{
		/// <summary>Test switch: native loads fail.</summary>
		public static bool failLoads;
		public static string servedTitle, servedCallToAction, servedIconUrl, servedCoverUrl;
		public Action NativeAdDidLoad;
		public Action<string> NativeAdDidFailWithError;
		public Action NativeAdWillLogImpression;
		public Action NativeAdDidClick;
		public string Title { get; private set; }
		public string CallToAction { get; private set; }
		public string IconImageURL { get; private set; }
		public string CoverImageURL { get; private set; }
		public Sprite IconImage { get; private set; }
		public Sprite CoverImage { get; private set; }
		readonly string placementId;

		public NativeAd(string placementId) { this.placementId = placementId; }

		public void RegisterGameObjectForImpression(GameObject gameObject, Button[] clickableButtons)
		{
			registered = gameObject;
			foreach (Button button in clickableButtons)
				button.onClick.AddListener(() => {
					if (this)
						NativeAdDidClick?.Invoke();
				});
		}

		public void LoadAd()
		{
			LoadLater(failLoads, () => string.IsNullOrEmpty(servedTitle) ? "No fill for " + placementId : null, () => {
				Title = servedTitle;
				CallToAction = servedCallToAction;
				IconImageURL = servedIconUrl;
				CoverImageURL = servedCoverUrl;
				NativeAdDidLoad?.Invoke();
			}, NativeAdDidFailWithError);
		}

		public IEnumerator LoadIconImage(string url)
		{
			yield return Download(url, sprite => IconImage = sprite);
		}

		public IEnumerator LoadCoverImage(string url)
		{
			yield return Download(url, sprite => CoverImage = sprite);
		}

		/// <summary>Downloads an image and hands it on as a Sprite; a failed download is only logged.</summary>
		static IEnumerator Download(string url, Action<Sprite> done)
		{
			if (string.IsNullOrEmpty(url))
				yield break;
			using (WWW www = new WWW(url)) {
				yield return www;
				if (www.error != null) {
					Debug.Log("AudienceNetwork: image download failed " + url + ": " + www.error);
					yield break;
				}
				Texture2D texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
				texture.LoadImage(www.bytes);
				done(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
			}
		}
	}
}
