/*
 * Turns JSON strings, read with MiniJSON's Json.Deserialize, into data objects. GetMoreApp maps a
 * top-level array to MoreVo entries. GetInstallApp writes the rating and watch_video coins into
 * the caller's rewardInfo and returns the install_apps entries. GetFullScreen builds a DataInfo
 * and also appends smart more-app entries and ad network orders to lists on PelneVia.pelneVia,
 * only ever adding to them. Errors are swallowed rather than thrown, and any JSON object that
 * carries an ErrorCode key is treated as switched off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class Parse
{
    /// <summary>
    /// Key names in the JSON; they must match the server's spelling exactly.
    /// </summary>
    private const string APP_URL = "appUrl";
    private const string TITLE = "title";
    private const string DESCRIPTION = "description";
    private const string THUMBNAI_URL = "thumbnailUrl";
    private const string STAR = "star";
    private const string URL = "url";

    private const string NUMBER_LEVEL_PASSED_TO_RATE = "number_level_passed_to_rate";
    private const string MESSAGE = "message";
    private const string ERROR_CODE = "ErrorCode";
    private const string FACEBOOK_SHARE = "facebook_share";
    private const string NAME = "name";
    private const string CAPTION = "caption";
    private const string LINK = "link";
    private const string PICTURE = "picture";
    private const string TWITTER_SHARE = "twiter_share";
    private const string FACEBOOK_INVITE = "facebook_invite";
	private const string RATE_CONDITION = "rate_condition";
	private const string DAILYREWARD = "daily_reward";
	private const string TIME = "time";
	private const string ITEM = "item";

    /// <summary>
    /// Keys inside each install_apps entry; several share a value with NAME and URL.
    /// </summary>
    private const string IST_NAME = "name";
    private const string IST_ICON = "icon";
    private const string IST_URL = "url";
    private const string IST_COIN = "coin";

	private const string RATING = "rating";
	private const string WATCH_VIDEO = "watch_video";
	private const string INSTALL_APPS = "install_apps";

    private const string LEVEL_ADS = "level_ad";
    private const string LEVEL_ADS_URL = "url";
    private const string LEVEL_ADS_IMAGE = "image";

    private const string SMART_MORE_APPS = "smart_more_app";
    private const string SMART_MORE_APPS_BIG_ADS = "big_ad";
    private const string SMART_MORE_APPS_MORE_APPS = "more_app";
    private const string SMART_MORE_APPS_URL = "url";
    private const string SMART_MORE_APPS_IMAGE = "image";

    private const string AD_SHOW = "ad_show";
    private const string BANNER = "banner";
    private const string FULLSCREEN = "fullscreen";
    /// <summary>
    /// Public because they serve both as JSON keys and as the network names stored in AdShow.
    /// </summary>
    public const string ADMOB = "admob";
    public const string FACEBOOK = "facebook";

    /// <summary>
    /// Scratch fields that each call overwrites; every entry still gets its own new object.
    /// </summary>
    private MoreVo moreVo;
	private InstallItem installItem;

    public Parse()
    {
    }

	public List<MoreVo> GetMoreApp(string strJson)
    {
        if (string.IsNullOrEmpty(strJson)) return null;
        List<MoreVo> objects_list = new List<MoreVo>();
        try
        {
            // Expects an array of objects. A non-string value fails its cast, and the whole result
            // becomes null: "star": 4 is read as a long, so the string cast throws.
            var apps = (IList)Json.Deserialize(strJson);
            
            foreach (IDictionary app in apps)
            {
                {
					moreVo = new MoreVo();
					moreVo.appUrl = (string)(app[APP_URL]);
					moreVo.title = (string)(app[TITLE]);
					moreVo.description = (string)(app[DESCRIPTION]);
					moreVo.thumbnailUrl = (string)(app[THUMBNAI_URL]);
					moreVo.star = ((string)(app[STAR]));
                }
				objects_list.Add(moreVo);

            }

        }
        catch
        {
            return null;
        }
        return objects_list;
    }

	/// <summary>
	/// Each of the three sections has its own try, so a broken rating section does not stop
	/// watch_video or install_apps from being read.
	/// </summary>
	public List<InstallItem> GetInstallApp(string strJson, ref RewardInfo rewardInfo, ref string stringdebug)
    {
		if (string.IsNullOrEmpty(strJson)) return null;
		List<InstallItem> objects_list = new List<InstallItem>();
		// Not inside a try; if the text is not a JSON object, dict is null and every section below
		// throws and is swallowed, leaving an empty list.
		var dict = Json.Deserialize(strJson) as Dictionary<string, object>;
		try {
			var rating = (Dictionary<string, object>)dict[RATING];
			if(!rating.ContainsKey(ERROR_CODE)){
				// Coins arrive as strings: "50" gives 50 and "abc" gives 0, because TryParse
				// zeroes its out value. A JSON number fails the string cast and skips the url read
				// too.
				if(rating.ContainsKey(IST_COIN))
					int.TryParse(((string)rating[IST_COIN]), out rewardInfo.rate_reward.coin);

				if(rating.ContainsKey(URL))
					rewardInfo.rate_reward.url = (string)rating[URL];
			}
		} catch(Exception ){}

		try {
			var video = (Dictionary<string, object>)dict[WATCH_VIDEO];
			if(!video.ContainsKey(ERROR_CODE)){
				if(video.ContainsKey(IST_COIN))
					int.TryParse(((string)video[IST_COIN]), out rewardInfo.video_reward.coin);
			}
		} catch(Exception){}

		try{
			// A top-level ErrorCode skips only the install list; rating and video were already
			// read.
			if(!dict.ContainsKey(ERROR_CODE)){
				if(dict.ContainsKey(INSTALL_APPS)){
					var apps = (IList)dict[INSTALL_APPS];
					// Ids follow array order, 0, 1, 2 and so on. An item that throws ends the
					// loop, but the items before it are kept.
					int id = 0;
					foreach (Dictionary<string, object> itemList in apps) {
						installItem = GetInstallItem(itemList, id);
						objects_list.Add(installItem);
						id++;
					}
				}
			}
		}catch (Exception){
		}
		return objects_list;

    }

	/// <summary>
	/// Every key is required; a missing one throws KeyNotFoundException to the caller's catch. An
	/// unparseable coin becomes 0.
	/// </summary>
	private InstallItem GetInstallItem(Dictionary<string, object> item, int id){
		var result = new InstallItem();
		result.id = id;
		result.name = ((string)item[IST_NAME]);
		result.iconUrl = ((string)item[IST_ICON]);
		result.installUrl = ((string)item[IST_URL]);
		int.TryParse((string)(item[IST_COIN]), out result.coin);
		result.description = (string)item[DESCRIPTION];
		return result;
	}

    public DataInfo GetFullScreen(string strJson)
    {
        if (string.IsNullOrEmpty(strJson)) return null;
		// Created before any parsing, so a failure part-way still returns the partly filled info
		// rather than null.
		DataInfo info = null;
        try
        {
			info = new DataInfo();
			var dict = Json.Deserialize(strJson) as Dictionary<string, object>;
			if(dict.ContainsKey(APP_URL))
				info.appUrl = ((string)(dict[APP_URL]));
			if(dict.ContainsKey(THUMBNAI_URL))
				info.thumbnailUrl = (string)(dict[THUMBNAI_URL]);
			
			// These four sections sit directly in the outer try and are required. If one is
			// missing, everything after it is skipped: level ad, smart apps, daily reward and ad
			// order.
			var facebookShare = (Dictionary<string, object>)(dict[FACEBOOK_SHARE]);
			if(!facebookShare.ContainsKey(ERROR_CODE)){
				if(facebookShare.ContainsKey(NAME))
					info.facebook_share.name = (string)facebookShare[NAME];
				if(facebookShare.ContainsKey(CAPTION))
					info.facebook_share.caption = (string)facebookShare[CAPTION];
				if(facebookShare.ContainsKey(DESCRIPTION))
					info.facebook_share.description = (string)facebookShare[DESCRIPTION];
				if(facebookShare.ContainsKey(LINK))
					info.facebook_share.link = (string)facebookShare[LINK];
				if(facebookShare.ContainsKey(PICTURE))
					info.facebook_share.picture = (string)facebookShare[PICTURE];
			}
			
			var twitterShare = (Dictionary<string, object>)(dict[TWITTER_SHARE]);
			if(!twitterShare.ContainsKey(ERROR_CODE)){
				if(twitterShare.ContainsKey(MESSAGE))
					info.twiter_share.message = (string)twitterShare[MESSAGE];
				if(twitterShare.ContainsKey(PICTURE))
					info.twiter_share.picture = (string)twitterShare[PICTURE];
			}
			
			var facebookInvite = (Dictionary<string, object>)(dict[FACEBOOK_INVITE]);
			if(!facebookInvite.ContainsKey(ERROR_CODE)){
				if(facebookInvite.ContainsKey(MESSAGE))
					info.facebook_invite.message = (string)facebookInvite[MESSAGE];
					}

			var rateCondition = (Dictionary<string, object>)(dict[NUMBER_LEVEL_PASSED_TO_RATE]);
			if(!rateCondition.ContainsKey(ERROR_CODE)){
				if(rateCondition.ContainsKey(RATE_CONDITION))
					info.number_level_passed_to_rate.rate_condition = (string)rateCondition[RATE_CONDITION];
					}
			// From here on each section has its own try, so each is optional and independent.
			try{
				var levelAd = (Dictionary<string, object>)(dict[LEVEL_ADS]);
				if(!levelAd.ContainsKey(ERROR_CODE)){
					if(levelAd.ContainsKey(LEVEL_ADS_URL))
						info.levelAds.url = (string)levelAd[LEVEL_ADS_URL];
					if(levelAd.ContainsKey(LEVEL_ADS_IMAGE))
						info.levelAds.image = (string)levelAd[LEVEL_ADS_IMAGE];
				}
			}catch{}

			try{
				var smartApps = (Dictionary<string, object> )(dict[SMART_MORE_APPS]);
				if(!smartApps.ContainsKey(ERROR_CODE)){
					if(smartApps.ContainsKey(SMART_MORE_APPS_BIG_ADS)){
						var bigAd = (Dictionary<string, object>)(smartApps[SMART_MORE_APPS_BIG_ADS]);
						if(!bigAd.ContainsKey(ERROR_CODE)){
							var smartApp1 = new SmartMoreApp();
							if(bigAd.ContainsKey(SMART_MORE_APPS_URL))
								smartApp1.url = (string)bigAd[SMART_MORE_APPS_URL];
							if(bigAd.ContainsKey(SMART_MORE_APPS_IMAGE))
								smartApp1.image = (string)bigAd[SMART_MORE_APPS_IMAGE];
							
							// Goes into the shared PelneVia list, not into info. The big ad is
							// added ahead of the more_app entries.
							PelneVia.pelneVia.smartMoreApps.Add(smartApp1);
						}
					}
					if(smartApps.ContainsKey(SMART_MORE_APPS_MORE_APPS)){
						var moreApps = (IList)smartApps[SMART_MORE_APPS_MORE_APPS];
						foreach (Dictionary<string, object> moreApp in moreApps)
						{
							if(!moreApp.ContainsKey(ERROR_CODE)){
								var smartApp2 = new SmartMoreApp();
								if(moreApp.ContainsKey(SMART_MORE_APPS_URL))
									smartApp2.url = (string)moreApp[SMART_MORE_APPS_URL];
								if(moreApp.ContainsKey(SMART_MORE_APPS_IMAGE))
									smartApp2.image = (string)moreApp[SMART_MORE_APPS_IMAGE];
								
								PelneVia.pelneVia.smartMoreApps.Add(smartApp2);
							}
						}
					}
				}
			}catch{}

			try{
				var dailyReward = (Dictionary<string, object>)(dict[DAILYREWARD]);
				if(!dailyReward.ContainsKey(ERROR_CODE)){
					if(dailyReward.ContainsKey(TIME))
						info.daily_reward.time = (string)dailyReward[TIME];
					if(dailyReward.ContainsKey(ITEM))
						info.daily_reward.item = dailyReward[ITEM].ToString();
				}
			}catch{}

			try{
				// Ad order per network: each index must be a JSON integer, read as a long. A value
				// like 1.5 parses as a double, fails the cast, and skips the rest of ad_show. An
				// index of 0 or below leaves that network out.
				var adShow = (Dictionary<string, object>) (dict[AD_SHOW]);
				if(!adShow.ContainsKey(ERROR_CODE)){
					var retBanner = (Dictionary<string, object>)(adShow[BANNER]);
					if (!retBanner.ContainsKey(ERROR_CODE)) {
						if(retBanner.ContainsKey(ADMOB)){
							long index = (long)(retBanner[ADMOB]);
							if(index > 0){
								PelneVia.pelneVia.lstBanner.Add(new AdShow(ADMOB, index));
							}
						}
						if(retBanner.ContainsKey(FACEBOOK)){
							long index = (long)(retBanner[FACEBOOK]);
							if(index > 0){
								PelneVia.pelneVia.lstBanner.Add(new AdShow(FACEBOOK, index));
							}
						}
						// Sorts by ascending index once both networks are present. With admob 2
						// and facebook 1, the order becomes facebook, then admob.
						if(PelneVia.pelneVia.lstBanner.Count == 2){
							PelneVia.pelneVia.lstBanner.Sort(delegate(AdShow a, AdShow b) { return a.index.CompareTo(b.index); } );
						}
					}

					// Shares the banner's try, so a missing or malformed banner section also skips
					// fullscreen.
					var retFullScreen = (Dictionary<string, object>)(adShow[FULLSCREEN]);
					if(!retFullScreen.ContainsKey(ERROR_CODE)){
						if(retFullScreen.ContainsKey(ADMOB)){
							long index = (long)(retFullScreen[ADMOB]);
							if(index > 0){
								PelneVia.pelneVia.lstFullScreen.Add(new AdShow(ADMOB, index));
							}
						}
						if(retFullScreen.ContainsKey(FACEBOOK)){
							long index = (long)(retFullScreen[FACEBOOK]);
							if(index > 0){
								PelneVia.pelneVia.lstFullScreen.Add(new AdShow(FACEBOOK, index));
							}
						}
						if(PelneVia.pelneVia.lstFullScreen.Count == 2){
							PelneVia.pelneVia.lstFullScreen.Sort(delegate(AdShow a, AdShow b) { return a.index.CompareTo(b.index); } );
						}
					}
				}
			}catch{}
			
        }
        catch
        {

        }

        return info;
    }

	public string GetRateUrl(string strJson)
	{
		// Returns an empty string, never null, for empty input or any failure.
		string url = string.Empty;
		if (string.IsNullOrEmpty(strJson)) return url;
		try
		{
			var dict = Json.Deserialize(strJson) as Dictionary<string, object>;
			// dict is null when the top level is not an object. A missing url key throws and is
			// caught, leaving the empty string.
			if(dict != null)
				url = ((string)(dict[URL]));
			
		}
		catch
		{
			
		}
		
		return url;
	}

}
