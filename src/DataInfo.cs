using System;
using UnityEngine;

/// <summary>
/// Promotion data from the ad server, filled by Parse.GetFullScreen. Each section is created with
/// its owner so the parser can write into it.
/// </summary>
[Serializable]
public class DataInfo
{
	public string appUrl;
	public string thumbnailUrl;
	public FacebookShare facebook_share = new FacebookShare();
	public TwitterShare twiter_share = new TwitterShare();
	public FacebookInvite facebook_invite = new FacebookInvite();
	public RateCondition number_level_passed_to_rate = new RateCondition();
	public LevelAds levelAds = new LevelAds();
	public DailyReward daily_reward = new DailyReward();

	[Serializable]
	public class FacebookShare
	{
		public string name;
		public string caption;
		public string description;
		public string link;
		public string picture;
	}

	/// <summary>
	/// picture may hold several image urls separated by ';'.
	/// </summary>
	[Serializable]
	public class TwitterShare
	{
		public string message;
		public string picture;
		public Texture2D twitterImage;
	}

	[Serializable]
	public class FacebookInvite
	{
		public string message;
	}

	/// <summary>
	/// rate_condition is the number of levels passed, as a string.
	/// </summary>
	[Serializable]
	public class RateCondition
	{
		public string rate_condition;
	}

	[Serializable]
	public class LevelAds
	{
		public string url;
		public string image;
	}

	[Serializable]
	public class DailyReward
	{
		public string time;
		public string item;
	}
}
