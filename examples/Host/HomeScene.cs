// The host's part: the "Home" scene as Unity would load it, with the persistent ads and sound
// object (PelneVia keeps the first one across scene loads), the menu and a button per game mode.
// The ad SDK stand-ins have no server; two optional environment settings drive them:
// NATIVE_AD="title|call to action|icon URL|cover URL" is the native ad Audience Network serves
// (none by default), AD_NO_FILL="admob,facebook" names the networks whose loads fail.
using System;
using System.Collections.Generic;
using System.Reflection;
using AudienceNetwork;
using UnityEngine;
using UnityEngine.UI;

public static class HomeScene
{
	public static void Build()
	{
		Make.MainCamera();
		Transform prefabs = Make.Prefabs();

		GameObject ads = Make.Obj("ads");
		AdColonyController adColony = ads.AddComponent<AdColonyController>();
		adColony.zoneID = "zone1";
		VungleController vungle = ads.AddComponent<VungleController>();
		vungle.androidAppID = "vungleAndroid";
		vungle.iosAppID = "vungleIos";
		vungle.CoinText = new Text[] { Make.Text("videoCoinText0", ads.transform), Make.Text("videoCoinText1", ads.transform), Make.Text("videoCoinText2", ads.transform) };
		PelneVia pelneVia = ads.AddComponent<PelneVia>();
		pelneVia.packageName = "com.example.cookiestar";
		pelneVia.APPID_ANDROID = "cookiestar.android";
		pelneVia.GA = ads.AddComponent<GoogleAnalyticsV3>();
		pelneVia.VideoAds = vungle;
		// Unity's serializer gives serialized fields their empty values.
		pelneVia.dataInfo = new DataInfo();
		pelneVia.rewardInfo = new RewardInfo();
		pelneVia.MoreApp = new List<MoreVo>();
		pelneVia.InstallApp = new List<InstallItem>();
		pelneVia.IconInstallAppList = new List<Sprite>();
		SoundController sound = ads.AddComponent<SoundController>();
		sound.audioSource = ads.AddComponent<AudioSource>();
		SetClips(sound);
		MusicController music = ads.AddComponent<MusicController>();
		music.audioSource = ads.AddComponent<AudioSource>();
		SetClips(music);

		string[] native = (Environment.GetEnvironmentVariable("NATIVE_AD") ?? "").Split('|');
		if (native.Length == 4)
		{
			NativeAd.servedTitle = native[0];
			NativeAd.servedCallToAction = native[1];
			NativeAd.servedIconUrl = native[2];
			NativeAd.servedCoverUrl = native[3];
		}
		string noFill = Environment.GetEnvironmentVariable("AD_NO_FILL") ?? "";
		if (noFill.Contains("admob"))
			GoogleMobileAd.failLoads = true;
		if (noFill.Contains("facebook"))
			AdView.failLoads = InterstitialAd.failLoads = NativeAd.failLoads = true;

		Make.Obj("HomeController").AddComponent<HomeController>();
		MenuController menu = Make.Obj("MenuController").AddComponent<MenuController>();
		menu.moreAppContent = Make.Obj("moreAppContent").transform;
		menu.itemPrefab = MoreAppItem(prefabs);
		Make.Button("arcadeBtn", null, menu.HandleArcadeBtn);
		Make.Button("puzzleBtn", null, menu.HandlePuzzleBtn);
		Make.Button("challengeBtn", null, menu.HandleChallengeBtn);
		Make.Button("actionBtn", null, menu.HandleActionBtn);
	}

	/// <summary>One clip per AudioClip field, named after it.</summary>
	static void SetClips(MonoBehaviour behaviour)
	{
		foreach (FieldInfo f in behaviour.GetType().GetFields())
			if (f.FieldType == typeof(AudioClip))
				f.SetValue(behaviour, new AudioClip { name = f.Name });
	}

	/// <summary>An entry of the more apps list: child 1 is the placeholder the thumbnail replaces.</summary>
	static GameObject MoreAppItem(Transform prefabs)
	{
		GameObject prefab = Make.Obj("moreAppItem", prefabs);
		Item item = prefab.AddComponent<Item>();
		item.image = Make.Image("moreAppImage", prefab.transform);
		Make.Obj("moreAppPlaceholder", prefab.transform);
		item.Title = Make.Text("moreAppTitle", prefab.transform);
		item.Description = Make.Text("moreAppDescription", prefab.transform);
		item.Star = Make.Obj("moreAppStar", prefab.transform);
		item.Star.AddComponent<RectTransform>();
		prefab.AddComponent<Button>().onClick.AddListener(item.ItemClick);
		return prefab;
	}
}
