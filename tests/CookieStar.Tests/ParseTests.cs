/*
 * Tests how Parse reads the server's JSON answers. GetFullScreen returns a DataInfo and also fills
 * the banner and full-screen ad lists on PelneVia.pelneVia. GetInstallApp returns the apps and
 * fills a RewardInfo by reference. Malformed text gives null, empty or default results. Answer
 * joins the always-required sections with any optional ones into one object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ParseTests
{
	/// <summary>
	/// The sections every answer carries. "twiter_share" is spelled as the parser expects, and its
	/// picture value keeps both URLs, separated by ";", as one string.
	/// </summary>
	const string Required = "\"appUrl\":\"market://a\",\"thumbnailUrl\":\"http://x/t.png\","
		+ "\"facebook_share\":{\"name\":\"N\",\"caption\":\"C\",\"description\":\"D\",\"link\":\"http://fb/l\",\"picture\":\"http://fb/p.png\"},"
		+ "\"twiter_share\":{\"message\":\"M\",\"picture\":\"http://tw/1.png;http://tw/2.png\"},"
		+ "\"facebook_invite\":{\"message\":\"I\"},\"number_level_passed_to_rate\":{\"rate_condition\":\"5\"}";
	const string LevelAd = "\"level_ad\":{\"url\":\"http://ad/u\",\"image\":\"http://ad/i.png\"}";
	/// <summary>
	/// The item is a JSON number, but it is expected back as the string "3".
	/// </summary>
	const string Daily = "\"daily_reward\":{\"time\":\"24\",\"item\":3}";
	/// <summary>
	/// Maps each ad network name to its order index for banners and full-screen ads.
	/// </summary>
	const string Shows = "\"ad_show\":{\"banner\":{\"admob\":1},\"fullscreen\":{\"facebook\":1}}";

	readonly Parse parse = new Parse();
	readonly PelneVia ads;

	public ParseTests()
	{
		Engine.Reset();
		// Adding the component gives the static PelneVia.pelneVia its value. The lists are cleared
		// so that only this test's parse fills them.
		new GameObject("ads").AddComponent<PelneVia>();
		ads = PelneVia.pelneVia;
		ads.lstBanner.Clear();
		ads.lstFullScreen.Clear();
		ads.smartMoreApps.Clear();
	}

	static string Answer(params string[] optional)
	{
		return "{" + string.Join(",", new[] { Required }.Concat(optional)) + "}";
	}

	static IEnumerable<string> Names(List<AdShow> list)
	{
		return list.Select(a => a.name);
	}

	[Fact]
	public void FullScreenAnswerFillsEverySection()
	{
		DataInfo info = parse.GetFullScreen(Answer(LevelAd, Daily, Shows));
		Assert.Equal("market://a", info.appUrl);
		Assert.Equal("http://x/t.png", info.thumbnailUrl);
		Assert.Equal(new[] { "N", "C", "D", "http://fb/l", "http://fb/p.png" }, new[] { info.facebook_share.name, info.facebook_share.caption, info.facebook_share.description, info.facebook_share.link, info.facebook_share.picture });
		Assert.Equal("M", info.twiter_share.message);
		Assert.Equal("http://tw/1.png;http://tw/2.png", info.twiter_share.picture);
		Assert.Equal("I", info.facebook_invite.message);
		Assert.Equal("5", info.number_level_passed_to_rate.rate_condition);
		Assert.Equal(new[] { "http://ad/u", "http://ad/i.png", "24", "3" }, new[] { info.levelAds.url, info.levelAds.image, info.daily_reward.time, info.daily_reward.item });
		Assert.Equal(new[] { "admob" }, Names(ads.lstBanner));
		Assert.Equal(new[] { "facebook" }, Names(ads.lstFullScreen));
	}

	[Fact]
	public void MissingOptionalSectionKeepsTheRest()
	{
		// Without level_ad, levelAds exists but its url stays null, and the sections after it are
		// still read.
		DataInfo info = parse.GetFullScreen(Answer(Daily, Shows));
		Assert.Null(info.levelAds.url);
		Assert.Equal("24", info.daily_reward.time);
		Assert.Equal(new[] { "admob" }, Names(ads.lstBanner));
	}

	[Fact]
	public void AdOrderSortsByIndexAndZeroDisables()
	{
		// Networks sort by index, so banner facebook 1 comes before admob 2. In full screen, admob
		// 0 is dropped, leaving facebook alone.
		parse.GetFullScreen(Answer("\"ad_show\":{\"banner\":{\"admob\":2,\"facebook\":1},\"fullscreen\":{\"admob\":0,\"facebook\":3}}"));
		Assert.Equal(new[] { "facebook", "admob" }, Names(ads.lstBanner));
		Assert.Equal(new[] { "facebook" }, Names(ads.lstFullScreen));
	}

	[Fact]
	public void InstallAnswerFillsRewards()
	{
		RewardInfo reward = new RewardInfo();
		string url = "";
		// Coin values given as strings such as "50" come back as ints.
		var apps = parse.GetInstallApp("{\"rating\":{\"coin\":\"50\",\"url\":\"market://rate\"},\"watch_video\":{\"coin\":\"20\"},"
			+ "\"install_apps\":[{\"name\":\"A\",\"icon\":\"i\",\"url\":\"u\",\"coin\":\"10\",\"description\":\"d\"}]}", ref reward, ref url);
		Assert.Equal(50, reward.rate_reward.coin);
		Assert.Equal("market://rate", reward.rate_reward.url);
		Assert.Equal(20, reward.video_reward.coin);
		Assert.Equal(10, Assert.Single(apps).coin);
	}

	[Fact]
	public void MalformedTextGivesEmptyResults()
	{
		// Unparseable text: GetMoreApp gives null, GetInstallApp an empty list with the reward
		// left at 0, and GetRateUrl "".
		const string bad = "{not json";
		RewardInfo reward = new RewardInfo();
		string url = "";
		Assert.Null(parse.GetMoreApp(bad));
		Assert.Empty(parse.GetInstallApp(bad, ref reward, ref url));
		Assert.Equal(0, reward.rate_reward.coin);
		Assert.Equal("", parse.GetRateUrl(bad));
	}
}
