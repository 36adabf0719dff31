/*
 * Tests the game's ad layer from config fetch to what the player sees. A private copy of
 * examples/ads is served by the backend's Program.Main, started once per test process on a free
 * loopback port. Each test starts the game with Engine.Proxy pointing at that backend, plays it
 * through Play commands and asserts on the parsed config, the log, open dialogs and
 * Engine.OpenedUrls. Serve rewrites the served config file for one test, and Dispose restores it
 * and clears the static failure switches so later tests start clean. One test instead runs
 * Host.dll as a separate process to count failover retries.
 */
extern alias backend;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AudienceNetwork;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The ad layer as the game meets it: the ads backend stand-in serves examples/ads (in-process, on a
/// free loopback port) and the game reaches it as its HTTP proxy.
/// </summary>
public class AdsTests : IDisposable
{
	/// <summary>
	/// Static initializers run in textual order, and StartBackend reads adsFolder, so this field
	/// must stay above served.
	/// </summary>
	static readonly string adsFolder = CopyOfAds();
	static readonly string served = StartBackend();
	/// <summary>
	/// Points into the temporary copy, so edits made through Serve never touch examples/ads itself.
	/// </summary>
	static readonly string config = Path.Combine(adsFolder, "get_android_ad.json");

	/// <summary>examples/ads copied to a temporary folder (removed when the tests end), so that a
	/// test can change the ad config served.</summary>
	static string CopyOfAds()
	{
		string root = AppContext.BaseDirectory;
		// Climbs from the test binaries' folder one parent at a time until one holds examples/ads;
		// past the drive root GetDirectoryName gives null and Path.Combine throws.
		while (!Directory.Exists(Path.Combine(root, "examples", "ads")))
			root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
		// A new Guid per run keeps concurrent test processes from sharing one copy.
		string examples = Path.Combine(root, "examples", "ads"), folder = Path.Combine(Path.GetTempPath(), "ads-" + Guid.NewGuid());
		foreach (string file in Directory.GetFiles(examples, "*", SearchOption.AllDirectories))
		{
			// The relative path keeps subfolders such as images in the copy.
			string copy = Path.Combine(folder, Path.GetRelativePath(examples, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(folder, true);
		return folder;
	}

	static string StartBackend()
	{
		int port = FreePort();
		// A background thread does not keep the test process alive once the tests end; the backend
		// gets the folder to serve and the port as arguments.
		new Thread(() => backend::Program.Main(new[] { adsFolder, port.ToString() })) { IsBackground = true }.Start();
		// Polls up to 100 times at 20 ms, about 2 s, until a connection succeeds; if none does,
		// the URL is still returned and the game's first requests fail.
		for (int i = 0; i < 100; i++)
			try
			{
				new TcpClient("127.0.0.1", port).Dispose();
				break;
			}
			catch (SocketException)
			{
				Thread.Sleep(20);
			}
		return "http://127.0.0.1:" + port;
	}

	/// <summary>
	/// Untouched config text, read on the first Serve; xUnit builds a new AdsTests for each test,
	/// so this holds only for the current test.
	/// </summary>
	string original;

	/// <summary>The backend, serving the example ad config as edit changes it until the test ends.</summary>
	string Serve(Func<string, string> edit)
	{
		// Every edit starts from the original text, not the previous edit: a second Serve in one
		// test replaces the share URLs in a config without the earlier "?v=2".
		original ??= File.ReadAllText(config);
		File.WriteAllText(config, edit(original));
		return served;
	}

	static int FreePort()
	{
		// Port 0 lets the system pick an unused port, which is read back and released for the
		// caller.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>Play.Start with the game's requests going through proxy.</summary>
	static PelneVia Start(string proxy)
	{
		// Seed 3 makes the game's Random draws repeat from run to run.
		Engine.Reset();
		Engine.Proxy = proxy;
		Debug.unityLogger.logEnabled = false;
		UnityEngine.Random.InitState(3);
		Program.Start(null);
		// Half a second of game time passes before returning, since callers read pelneVia's parsed
		// config right away.
		Engine.Run(0.5f);
		return PelneVia.pelneVia;
	}

	/// <summary>
	/// Counts lines that begin with the text: "a\nab\nb" with "a" gives 2.
	/// </summary>
	static int Count(string log, string line) => log.Split('\n').Count(l => l.StartsWith(line));

	public void Dispose()
	{
		// These switches are static and outlive a test, so each is reset here.
		GoogleMobileAd.failLoads = AdView.failLoads = InterstitialAd.failLoads = Vungle.failLoads = false;
		NativeAd.servedTitle = null;
		// Stays null when the test never called Serve, and then there is nothing to restore.
		if (original != null)
			File.WriteAllText(config, original);
	}

	[Fact]
	public void ConfigOrdersBannerInterstitialAndFallback()
	{
		PelneVia ads = Start(served);
		Assert.Equal(new[] { "https://example.com/apps/level-ad-game", "2", "https://example.com/store/match3" },
			new[] { ads.dataInfo.levelAds.url, ads.dataInfo.number_level_passed_to_rate.rate_condition, ads.RateURL });
		Assert.Equal(new[] { 5, 10 }, new[] { ads.rewardInfo.rate_reward.coin, ads.rewardInfo.video_reward.coin });
		Assert.Equal("Puzzle One", ads.InstallApp.Single().name);
		Assert.Equal(2, ads.MoreApp.Count);
		Assert.Equal(new[] { "admob", "facebook" }, ads.lstBanner.Select(a => a.name));
		Assert.Equal(new[] { "facebook", "admob" }, ads.lstFullScreen.Select(a => a.name));

		string log = Play.Logged("click arcadeBtn", "tile 1", "click playBtn", "wait 14");
		Assert.Contains("GoogleMobileAd: BANNER banner shown", log);
		Assert.Contains("Interstitial facebook ad loaded.", log);
		log = Play.Logged("click pauseBtn", "click pauseHomeBtn", "wait 1");
		Assert.Contains("GoogleMobileAd: BANNER banner hidden", log);
		Assert.DoesNotContain("banner shown", log);

		// Every network failing, in a program of its own (the SDKs' events are process-wide): each
		// failure tries the other network, four retries in all (the Facebook tries are logged).
		string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
		// The host takes the prefs path as its argument, so this run keeps its own prefs file,
		// deleted afterwards.
		var start = new System.Diagnostics.ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + " " + prefs)
			{ RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
		start.Environment["http_proxy"] = served;
		// Names the networks that report no fill, here both, so every load fails.
		start.Environment["AD_NO_FILL"] = "admob,facebook";
		using (var host = System.Diagnostics.Process.Start(start))
		{
			host.StandardInput.Write("click arcadeBtn\ntile 1\nclick playBtn\nwait 20\n");
			// Closing input ends the command list the host plays.
			host.StandardInput.Close();
			// Output is drained in the background and dropped, so the host cannot block on a full
			// output pipe while error output is read to the end.
			host.StandardOutput.ReadToEndAsync();
			log = host.StandardError.ReadToEnd();
			host.WaitForExit();
		}
		File.Delete(prefs);
		Assert.Equal(2, Count(log, "Ad view failed to load"));
		Assert.Equal(3, Count(log, "Interstitial facebook ad failed to load"));
	}

	[Fact]
	public void LevelAdButtonOnlyWithUrlAndImage()
	{
		PelneVia ads = Start(served);
		Play.Level("arcadeBtn");
		Assert.Equal("clicked levelAdsBtn", Play.Run("click levelAdsBtn"));
		Play.Run("wait 0.1");
		Assert.Equal(60, GameObject.Find("imageAds").GetComponent<Image>().sprite.texture.width);
		Assert.Equal("clicked downloadBtn", Play.Run("click downloadBtn"));
		Assert.Equal("https://example.com/apps/level-ad-game", Engine.OpenedUrls.Last());

		// The level ad button needs both a URL and an image; blanking the image in the loaded
		// config and replaying the level leaves the button inactive.
		ads.dataInfo.levelAds.image = "";
		Play.Run("click pauseBtn", "click pauseReplayBtn", "wait 1");
		Assert.Equal("no active button levelAdsBtn", Play.Run("click levelAdsBtn"));
	}

	[Fact]
	public void ImageUrlsWithAQueryLoadAndEveryLoadStepIsCounted()
	{
		// The config request, the full-screen image, the share image (or its skip) and
		// the more apps list make four steps.
		PelneVia ads = Start(Serve(json => json.Replace(".png", ".png?v=2")));
		Assert.True(ads.FullSceenImage.width > 1 && ads.dataInfo.twiter_share.twitterImage.width > 1);
		Assert.Equal(4, ads.finishLoadedAds);
		Play.Level("arcadeBtn");
		Play.Run("click levelAdsBtn", "wait 0.1");
		Assert.Equal(60, GameObject.Find("imageAds").GetComponent<Image>().sprite.texture.width);

		ads = Start(Serve(json => json.Replace("\"http://ads-backend.example/images/share1.png;http://ads-backend.example/images/share2.png\"", "\"\"")));
		Assert.Equal(4, ads.finishLoadedAds);
	}

	[Fact]
	public void BannerAskedForAgainOnceItsRetriesRanOut()
	{
		// AdMob alone and failing uses up the retries with the index past the list.
		GoogleMobileAd.failLoads = true;
		Start(Serve(json => json.Replace("\"facebook\": 2", "\"facebook\": 0")));
		Play.Level("arcadeBtn");
		Play.Run("wait 8");
		// Loads succeed again, so replaying the level must ask for the banner anew and show it.
		GoogleMobileAd.failLoads = false;
		Assert.Contains("GoogleMobileAd: BANNER banner shown", Play.Logged("click pauseBtn", "click pauseReplayBtn", "wait 14"));
	}

	[Fact]
	public void NativeAdOnWinAndLoseDialogs()
	{
		Start(served);
		// The native ad content is set before the level so the win and lose dialogs fill from it.
		NativeAd.servedTitle = "Puzzle One";
		NativeAd.servedCallToAction = "Install Now";
		NativeAd.servedCoverUrl = "http://ads-backend.example/images/big_ad.png";
		Play.Level("arcadeBtn");
		// 65 s outlasts arcade level 1's 60 s limit, so the level is lost and the lose dialog
		// opens.
		Play.Run("wait 65");
		Assert.True(Play.Open("gameFailureNativeDlg"));
		Assert.Equal(new[] { "Puzzle One", "Install Now" }, new[] { Play.Text("nativeTitleLose"), Play.Text("nativeCallToActionLose") });
		Assert.Equal(64, GameObject.Find("nativeCoverImageLose").GetComponent<Image>().sprite.texture.width);

		Play.Run("click failNativeHomeBtn", "wait 1");
		Play.Level("challengeBtn");
		Play.Run("wait 100");
		Assert.True(Play.Open("gameCompleteNativeDlg"));
		Assert.Equal(new[] { "Puzzle One", "Install Now" }, new[] { Play.Text("nativeTitleWin"), Play.Text("nativeCallToActionWin") });
	}

	[Fact]
	public void MoreAppsListOnHome()
	{
		Start(served);
		Transform content = GameObject.Find("moreAppContent").transform;
		Assert.Equal(2, content.childCount);
		Transform[] items = { content.GetChild(0), content.GetChild(1) };
		Assert.Equal(new[] { "Puzzle One", "Jelly Garden Ad..." }, items.Select(i => i.Find("moreAppTitle").GetComponent<Text>().text));
		// Star counts come from each item's child transforms named moreAppStar.
		Assert.Equal(new[] { 4, 3 }, items.Select(i => i.Cast<Transform>().Count(t => t.name.StartsWith("moreAppStar"))));
		Assert.Equal("clicked moreAppItem(Clone)", Play.Run("click moreAppItem(Clone)"));
		// Both items share one name and the click command reached the first, so the second is
		// clicked by invoking its listeners.
		items[1].GetComponent<Button>().onClick.Invoke();
		Assert.Equal(new[] { "https://example.com/apps/puzzle-one", "https://example.com/apps/puzzle-two" }, Engine.OpenedUrls);
	}

	[Fact]
	public void FreeCoinButtonForInstallOfferOrReadyVideo()
	{
		// Video loads fail at first, so no video is ready.
		Vungle.failLoads = true;
		PelneVia ads = Start(served);
		Play.Level("arcadeBtn");
		CartController cart = GameObject.Find("cartController").GetComponent<CartController>();
		bool Shown(string wait)
		{
			Play.Run("wait " + wait);
			return Play.Open("watchVideoGroup");
		}
		PlayerPrefs.SetInt("installed-https://example.com/apps/puzzle-one", 1);
		GameObject.Find("freeCoinHandler").GetComponent<FreeCoinHandler>().PopupGetFreeCoin();
		// With the offer's app marked installed and no video ready, the free coin group stays
		// hidden.
		Assert.False(Shown("4"));
		Vungle.failLoads = false;
		cart.StartCoroutine(cart.HandleSetEnableButton());
		Assert.True(Shown("2"));
		// A zero video reward hides the group even with a video ready.
		ads.rewardInfo.video_reward.coin = 0;
		cart.StartCoroutine(cart.HandleSetEnableButton());
		Assert.False(Shown("2"));
		// Removing the installed mark brings back the install offer, which shows the group.
		PlayerPrefs.DeleteKey("installed-https://example.com/apps/puzzle-one");
		cart.StartCoroutine(cart.HandleSetEnableButton());
		Assert.True(Shown("0.1"));
	}

	[Fact]
	public void NoBackendEveryRequestFailsAndTheGamePlaysOn()
	{
		// A freshly freed port with nothing listening, so every request fails to connect.
		PelneVia ads = Start("http://127.0.0.1:" + FreePort());
		Assert.Null(ads.dataInfo.levelAds.url);
		// Without a config, RateURL falls back to the package name.
		Assert.Equal(ads.packageName, ads.RateURL);
		Assert.Equal(0, ads.MoreApp.Count + ads.InstallApp.Count + ads.lstBanner.Count + ads.lstFullScreen.Count);
		Assert.Equal(0, GameObject.Find("moreAppContent").transform.childCount);
		Play.Level("arcadeBtn");
		Assert.Equal("no active button levelAdsBtn", Play.Run("click levelAdsBtn"));
		Play.Run("wait 65");
		Assert.True(Play.Open("gameFailureDlg"));
		Assert.Empty(Engine.Exceptions);
	}
}
