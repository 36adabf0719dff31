using System;

/// <summary>
/// Coins offered for rating and for watching a video, filled by Parse.GetInstallApp.
/// </summary>
[Serializable]
public class RewardInfo
{
	public RateReward rate_reward = new RateReward();
	public VideoReward video_reward = new VideoReward();

	[Serializable]
	public class RateReward
	{
		public int coin;
		public string url;
	}

	[Serializable]
	public class VideoReward
	{
		public int coin;
	}
}
