using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using cookiestar;
using cookiestar.models;
using UnityEngine;
using Xunit;

/// <summary>
/// The flows between Home, MapScene and GamePlay and their dialogs, run through the host's scenes
/// and typed commands; separate program starts run the built host as a subprocess.
/// </summary>
public class FlowTests
{
	/// <summary>
	/// Typed wait commands that let a level run out. Tests pair Win and WinAfterReplay with Action
	/// and Lose with Arcade. WinAfterReplay is six seconds longer than Win, matching the "wait 6"
	/// the pause-replay test allows after a replay.
	/// </summary>
	const string Win = "wait 61.5", WinAfterReplay = "wait 67.5", Lose = "wait 63.5";

	/// <summary>The SDK stand-ins' switches these flows rely on: no native ad (the plain win and
	/// lose dialogs), videos load.</summary>
	public FlowTests()
	{
		// Both switches are static and xUnit builds a new instance for every test, so this reset
		// runs before each test whatever an earlier test left behind.
		AudienceNetwork.NativeAd.servedTitle = null;
		Vungle.failLoads = false;
	}

	/// <summary>Runs the host with this prefs file and these typed commands; its standard output.</summary>
	static string Host(string prefs, params string[] commands)
	{
		// The host is started as "dotnet Host.dll prefs" from the test assembly's folder. Both
		// paths are quoted so that a temp path with spaces stays one argument.
		var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Host.dll")}\" \"{prefs}\"")
			{ RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
		start.Environment["http_proxy"] = "http://127.0.0.1:9";   // ad requests fail at once
		using Process p = Process.Start(start);
		// Standard error is drained asynchronously and never inspected, so a full error pipe
		// cannot stall the child while standard output is read.
		p.BeginErrorReadLine();
		// All commands are written at once, one per line. Closing stdin marks the end of input, so
		// the host can finish and ReadToEnd can return.
		p.StandardInput.Write(string.Join("\n", commands) + "\n");
		p.StandardInput.Close();
		// Output is read to the end before WaitForExit so that a full output pipe cannot block the
		// child from exiting.
		string output = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		return output;
	}

	/// <summary>
	/// Gives each call a fresh, unique temp path, so a restart test starts from empty prefs. The
	/// callers delete the file in finally.
	/// </summary>
	static string NewPrefsFile() => Path.Combine(Path.GetTempPath(), "flow-" + Guid.NewGuid() + ".prefs");

	/// <summary>
	/// Child 0 of a tile holds its state sprite ("unplayed", "locked", "played") and children 2 to
	/// 4 hold its star sprites. Null means the child has no sprite.
	/// </summary>
	static string Sprite(string tile, int child) => GameObject.Find(tile).transform.GetChild(child).GetComponent<SpriteRenderer>().sprite?.name;

	/// <summary>
	/// Counts which of prefix1..prefix3 are open. For example, "completeStar" gives 0 to 3.
	/// </summary>
	static int OpenCount(string prefix) => Enumerable.Range(1, 3).Count(i => Play.Open(prefix + i));

	/// <summary>
	/// Sets the stored startup status that the rate rules read, standing in for a first or later
	/// program start.
	/// </summary>
	static void Status(string status) => PlayerPrefs.SetString(MenuController.STARTUP_APP_STATUS_KEY, status);

	// ---------------------------------------------------------------- Home

	[Fact]
	public void FirstStartRecordsFirstAndLaterStartsNone()
	{
		string prefs = NewPrefsFile();
		// Reads the key back from the prefs file's JSON, under its "strings" object.
		string Recorded() => JsonDocument.Parse(File.ReadAllText(prefs)).RootElement.GetProperty("strings").GetProperty(MenuController.STARTUP_APP_STATUS_KEY).GetString();
		try
		{
			Host(prefs, "show");
			Assert.Equal(MenuController.STARTUP_APP_STATUS_FIRST, Recorded());
			// The same file is reused, so this second start finds the status saved by the first
			// and records NONE.
			Host(prefs, "show");
			Assert.Equal(MenuController.STARTUP_APP_STATUS_NONE, Recorded());
		}
		finally { File.Delete(prefs); }
	}

	[Fact]
	public void EachModeButtonSetsTheModeAndOpensItsMap()
	{
		foreach (var (button, mode) in new[] { ("arcadeBtn", InitGamePlay.ARCADE), ("puzzleBtn", InitGamePlay.PUZZLE), ("challengeBtn", InitGamePlay.CHALLENGE), ("actionBtn", InitGamePlay.ACTION) })
		{
			// Each mode starts from a fresh local start so that the previous iteration's map scene
			// does not carry over.
			Play.StartLocal(1);
			Play.Run("click " + button);
			Assert.Equal(mode, InitGamePlay.GAME_MODE);
			Assert.Equal("MapScene", Application.loadedLevelName);
			Assert.True(Play.Open("tile2"));
		}
	}

	// ---------------------------------------------------------------- Map

	[Fact]
	public void MapOpensLevelOneOnlyAndAStillTapOpensItsDialogWhosePlayLoadsTheLevel()
	{
		Play.StartLocal(1);
		// Tapping locked tile 2 and dragging on tile 1 both leave the level dialog closed. Only
		// the still tap that follows opens it.
		Play.Run("click puzzleBtn", "tile 2", "drag 1");
		Assert.Equal(("unplayed", "locked"), (Sprite("tile1", 0), Sprite("tile2", 0)));
		Assert.False(Play.Open("levelDialog"));

		Play.Run("tile 1");
		Assert.True(Play.Open("levelDialog"));
		Assert.Equal("1", Play.Text("levelText"));
		// An unplayed level shows none of its three stars.
		Assert.Equal(0, OpenCount("levelStar"));

		Play.Run("click playBtn");
		Assert.Equal("GamePlay", Application.loadedLevelName);
		// The loaded level comes from the map's selection: Puzzle mode, level 1.
		Assert.Equal((Level.PUZZLE, 1), (InitGamePlay.levelConf.gameMode, InitGamePlay.levelConf.level));
	}

	[Fact]
	public void ProgressAndLastTileAreKeptPerModeAcrossStarts()
	{
		string prefs = NewPrefsFile();
		try
		{
			// Win Action level 1, then press tile 2 (the last tile of Action).
			Host(prefs, "click actionBtn", "tile 1", "click playBtn", "wait 68", "click completeNextBtn", "click closeLevelBtn", "tile 2");
			// Closing the map's shop opens the last tile's dialog; level 2 opens by a tap.
			string[] action = Host(prefs, "click actionBtn", "click mapShopBtn", "click closeShopBtn", "wait 0.5", "show", "click closeLevelBtn", "tile 2", "show").Split("> show");
			// Splitting on the echoed "> show" gives one chunk per show. Chunk 1 follows the shop
			// closing (the last tile's dialog shows level 2), and chunk 2 follows the tap on tile
			// 2.
			Assert.Contains("text levelText: 2", action[1]);
			Assert.Contains("open: levelDialog", action[2]);
			// Puzzle keeps its own: level 2 locked, last tile 1.
			string[] puzzle = Host(prefs, "click puzzleBtn", "tile 2", "show", "click mapShopBtn", "click closeShopBtn", "wait 0.5", "show").Split("> show");
			// Chunk 1 follows the tap on Puzzle's locked tile 2, and chunk 2 follows the shop
			// closing, which reopens Puzzle's own last tile, 1.
			Assert.DoesNotContain("open: levelDialog", puzzle[1]);
			Assert.Contains("text levelText: 1", puzzle[2]);
		}
		finally { File.Delete(prefs); }
	}

	// ---------------------------------------------------------------- In play

	[Fact]
	public void PauseByButtonAndEscapeThenContinueReplayAndHome()
	{
		Play.StartLocal(1);
		Play.Level("puzzleBtn");
		// The starting move count, compared after the swap and again after the replay.
		string moves = Play.Text("puzzleMoveRemainText");
		Play.Swap(Play.ValidSwap());   // the first-play instruction holds Escape back until a swap
		Play.Run("wait 2");
		Assert.NotEqual(moves, Play.Text("puzzleMoveRemainText"));

		Play.Run("click pauseBtn");
		// Pausing clears the static GamePlayController.isPlay, and continuing sets it again.
		// Escape toggles both the same way as the buttons.
		Assert.True(Play.Open("gamePauseDlg") && !GamePlayController.isPlay);
		Play.Run("click pauseContinueBtn", "wait 0.5");
		Assert.True(!Play.Open("gamePauseDlg") && GamePlayController.isPlay);
		Play.Run("key Escape");
		Assert.True(Play.Open("gamePauseDlg") && !GamePlayController.isPlay);
		Play.Run("key Escape", "wait 0.5");
		Assert.True(!Play.Open("gamePauseDlg") && GamePlayController.isPlay);

		Play.Run("click pauseBtn", "click pauseReplayBtn", "wait 6");
		// The replay reloads level 1 with its original move count after the six-second wait.
		Assert.Equal(("GamePlay", moves, 1), (Application.loadedLevelName, Play.Text("puzzleMoveRemainText"), InitGamePlay.levelConf.level));
		Assert.False(Play.Open("gamePauseDlg"));

		Play.Run("click pauseBtn", "click pauseHomeBtn");
		Assert.Equal("Home", Application.loadedLevelName);
	}

	[Fact]
	public void WinShowsScoreAndStarsSharesAndNextOpensTheNextLevelOnTheMap()
	{
		Play.StartLocal(3);
		Play.Level("actionBtn");
		// Four swaps at two seconds each plus the 53.5 s wait total 61.5 s, the same as Win.
		for (int i = 0; i < 4; i++)
		{
			Play.Swap(Play.ValidSwap());
			Play.Run("wait 2");
		}
		Play.Run("wait 53.5");
		// Stars are the number of scoreOfStar thresholds the score reaches. For example, a score
		// of 2500 against 1000, 2000 and 3000 gives 2.
		int score = ScoreHandler.GetScore(), stars = InitGamePlay.levelConf.scoreOfStar.Count(s => score >= s);
		Assert.True(Play.Open("gameCompleteDlg"));
		Assert.True(stars >= 2);
		Assert.Equal(score.ToString(), Play.Text("completeScoreText"));
		Assert.Equal(stars, OpenCount("completeStar"));

		// Sets the share texts the buttons read. The expected URLs show them escaped: the space
		// becomes %20, "/" becomes %2F and "!" becomes %21.
		PelneVia.pelneVia.dataInfo.facebook_share.link = "https://example.com/cookie star";
		PelneVia.pelneVia.dataInfo.twiter_share.message = "Cookie Star!";
		Play.Run("click completeShareFacebookBtn", "click completeShareTwitterBtn");
		Assert.Equal(new[] { "https://www.facebook.com/sharer/sharer.php?u=https%3A%2F%2Fexample.com%2Fcookie%20star", "https://twitter.com/intent/tweet?text=Cookie%20Star%21" },
			Engine.OpenedUrls.Where(u => u.Contains("share") || u.Contains("tweet")));

		// Next returns to the map with level 2's dialog open.
		Play.Run("click completeNextBtn");
		Assert.Equal("MapScene", Application.loadedLevelName);
		Assert.Equal("2", Play.Text("levelText"));
		Assert.True(Play.Open("levelDialog"));
		Assert.Equal(("played", "unplayed"), (Sprite("tile1", 0), Sprite("tile2", 0)));
		// Tile 1's star children 2 to 4 show as many "star" sprites as the win earned.
		Assert.Equal(stars, Enumerable.Range(2, 3).Count(c => Sprite("tile1", c) == "star"));
	}

	[Fact]
	public void LoseShowsTheLoseDialogWhoseInviteDialogReachesTheInvite()
	{
		Play.StartLocal(1);
		Play.Level("arcadeBtn");
		// In Arcade this wait ends in the failure dialog, not the win dialog.
		Play.Run(Lose);
		Assert.True(Play.Open("gameFailureDlg") && !Play.Open("gameCompleteDlg"));

		// Logged returns what these commands wrote to the log, where the invite call appears.
		string log = Play.Logged("click failInviteBtn", "click inviteBtn");
		Assert.True(Play.Open("inviteDlg") && !Play.Open("gameFailureDlg"));
		Assert.Contains("GameSlyce: invite friends", log);
		Play.Run("click closeInviteBtn");
		// Closing the invite dialog returns to the plain failure dialog. No native-ad variant
		// appears because servedTitle is null.
		Assert.True(!Play.Open("inviteDlg") && Play.Open("gameFailureDlg") && !Play.Open("gameFailureNativeDlg"));
	}

	[Fact]
	public void RateDialogAfterTenWinsByDefaultAndClosingItLeadsToTheWinDialog()
	{
		Play.StartLocal(1);
		// A later-start status and a cleared static isShowRate, so only the win count decides.
		Status(MenuController.STARTUP_APP_STATUS_NONE);
		GamePlayController.isShowRate = false;
		Play.Level("actionBtn");
		// Wins 1 to 9 each show the win dialog and replay. The tenth shows the rate dialog in its
		// place.
		for (int win = 1; win <= 10; win++)
		{
			Play.Run(win == 1 ? Win : WinAfterReplay);
			Assert.Equal((win == 10, win < 10), (Play.Open("rateDlg"), Play.Open("gameCompleteDlg")));
			if (win < 10)
				Play.Run("click completeReplayBtn");
		}
		// Closing the rate dialog leads back to the win dialog it replaced.
		Play.Run("click closeRateBtn", "wait 1");
		Assert.True(!Play.Open("rateDlg") && Play.Open("gameCompleteDlg"));
	}

	[Fact]
	public void RateConditionFromTheServerNeverInTheFirstSessionAndRatingLeadsToTheWinDialog()
	{
		Play.StartLocal(1);
		Status(MenuController.STARTUP_APP_STATUS_FIRST);
		GamePlayController.isShowRate = false;
		// A server condition of one win, which would allow the rate dialog on the first win.
		PelneVia.pelneVia.dataInfo.number_level_passed_to_rate.rate_condition = "1";
		Play.Level("actionBtn");
		Play.Run(Win);
		// Even with the condition met, a FIRST status keeps the rate dialog away.
		Assert.True(!Play.Open("rateDlg") && Play.Open("gameCompleteDlg"));

		Status(MenuController.STARTUP_APP_STATUS_NONE);   // as a later start records
		Play.Run("click completeReplayBtn", WinAfterReplay);
		Assert.True(Play.Open("rateDlg") && !Play.Open("gameCompleteDlg"));
		Play.Run("click rateBtn", "wait 1");
		// Rating opens the Play Store page for the package name.
		Assert.Contains("https://play.google.com/store/apps/details?id=" + PelneVia.pelneVia.packageName, Engine.OpenedUrls);
		Assert.True(!Play.Open("rateDlg") && Play.Open("gameCompleteDlg"));
	}

	// ---------------------------------------------------------------- Shop

	[Fact]
	public void BuyingOnTheMapAndInPlayUpdatesTheTextsAndSavesTheCart()
	{
		Play.StartLocal(1);
		// Starts with 60 coins. Spider and cookie together cost 40, leaving the "20" the shop
		// shows. The in-play popcorn then costs the last 20, ending at 0.
		FreeCoinHandler.SaveDataToPlayerPref(new Cart(60, 0, 0, 0));   // coins as the game saves them
		Play.Run("click arcadeBtn", "click mapShopBtn", "click buySpiderBtn", "click buyCookieBtn", "wait 3.5");
		Assert.Equal(new[] { "20", "3", "0", "1" }, new[] { "shopCoinTxt", "shopSpiderTxt", "shopPopcornTxt", "shopCookieTxt" }.Select(Play.Text));

		// Closes the map shop and level dialog, plays level 1, waits for play to start, then opens
		// the in-play shop.
		Play.Run("click closeShopBtn", "wait 0.5", "click closeLevelBtn", "tile 1", "click playBtn", "wait 6", "click shopBtn", "click buyPopcornBtn", "wait 3.5");
		Assert.Equal("0", Play.Text("shopCoinTxt"));
		Play.Run("click closeShopBtn", "wait 0.5");
		Assert.True(GamePlayController.isPlay);
		// After the shop closes, the in-play cart shows the same stock that was saved to prefs.
		Assert.Equal(new[] { "3", "1", "1" }, new[] { "cartSpiderTxt", "cartPopcornTxt", "cartCookieTxt" }.Select(Play.Text));
		Cart saved = DataUtil.LoadCartFromPlayerPref(CartHandler.KEY_CART);
		Assert.Equal((0, 3, 1, 1), (saved.coin, saved.spider, saved.popcorn, saved.cookie));
	}

	[Fact]
	public void NotEnoughCoinsLeadsToTheFreeCoinDialog()
	{
		Play.StartLocal(1);
		// Nineteen coins are too few for a spider. The buy leads to the not-enough dialog, and the
		// saved cart stays unchanged.
		FreeCoinHandler.SaveDataToPlayerPref(new Cart(19, 0, 0, 0));
		Play.Run("click puzzleBtn", "click mapShopBtn", "click buySpiderBtn", "wait 0.5");
		Assert.True(Play.Open("notEnoughCoinDlg") && !Play.Open("shopDlg"));
		Play.Run("click notEnoughGetFreeBtn", "wait 0.5");
		Assert.True(Play.Open("getFreeCoinDlg") && !Play.Open("notEnoughCoinDlg"));
		Assert.Equal(FreeCoinHandler.FreeCoinState.GETFREECOIN, FreeCoinHandler.state);
		Assert.Equal((19, 0), (DataUtil.LoadCartFromPlayerPref(CartHandler.KEY_CART).coin, DataUtil.LoadCartFromPlayerPref(CartHandler.KEY_CART).spider));
	}

	[Fact]
	public void CoinDialogsOpenAndCloseThroughTheStateMachineAndEscapeGoesBack()
	{
		Play.StartLocal(1);
		Play.Level("arcadeBtn");
		// Asserts that exactly the named dialog is open, or none for null, and that the shop state
		// machine is in the matching state.
		void Shows(string dialog, FreeCoinHandler.FreeCoinState state)
		{
			foreach (string d in new[] { "shopDlg", "getCoinDlg", "getFreeCoinDlg" })
				Assert.Equal(d == dialog, Play.Open(d));
			Assert.Equal(state, FreeCoinHandler.state);
		}
		Play.Run("click shopBtn");
		Shows("shopDlg", FreeCoinHandler.FreeCoinState.SHOP);
		// The shop pauses play and hides the cart.
		Assert.False(GamePlayController.isPlay || Play.Open("cart"));
		Play.Run("click shopGetCoinBtn", "wait 0.5");
		Shows("getCoinDlg", FreeCoinHandler.FreeCoinState.GETCOIN);
		Play.Run("click closeGetCoinBtn", "wait 0.5");
		Shows("shopDlg", FreeCoinHandler.FreeCoinState.SHOP);
		Play.Run("click shopGetFreeBtn", "wait 0.5");
		Shows("getFreeCoinDlg", FreeCoinHandler.FreeCoinState.GETFREECOIN);
		// Each Escape goes back one step: free coin to shop, then shop to play, without opening
		// the pause dialog.
		Play.Run("key Escape", "wait 0.5");
		Shows("shopDlg", FreeCoinHandler.FreeCoinState.SHOP);
		Play.Run("key Escape", "wait 0.5");
		Shows(null, FreeCoinHandler.FreeCoinState.NOTHING);
		Assert.True(GamePlayController.isPlay && Play.Open("cart") && !Play.Open("gamePauseDlg"));
	}

	[Fact]
	public void WatchVideoShownForAVideoAndAWatchedVideoAddsTheReward()
	{
		// Earlier starts in this process left their video handlers on the SDK's static events.
		foreach (string e in new[] { "onAdStartedEvent", "onAdEndedEvent", "onAdViewedEvent" })
			typeof(Vungle).GetField(e, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		// The handlers from earlier starts were cleared from the private static events above, so
		// only this start's handlers react to the video.
		Play.StartLocal(1);
		PelneVia.pelneVia.rewardInfo.video_reward.coin = 10;   // as the server's watch_video reward
		Play.Run("click challengeBtn", "click mapShopBtn", "click shopGetFreeBtn", "wait 0.5");
		Assert.True(Play.Open("getFreeCoinDlg") && Play.Open("watchVideo"));
		// After the watched video, the saved coins and the video reward text both show the 10 set
		// above.
		Play.Run("click watchVideo", "wait 2");
		Assert.Equal(10, DataUtil.LoadCartFromPlayerPref(CartHandler.KEY_CART).coin);
		Assert.Equal("10", Play.Text("videoCoinText0"));
	}
}
