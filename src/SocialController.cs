using System;
using UnityEngine;

/// <summary>
/// Opens the share pages for the texts the ad server sent in PelneVia.pelneVia.dataInfo, or
/// without them while none has come.
/// </summary>
public class SocialController
{
	public static SocialController instance;

	public void PostFB()
	{
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + Uri.EscapeDataString(PelneVia.pelneVia.dataInfo.facebook_share.link ?? ""));
	}

	public void PostTwitter()
	{
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(PelneVia.pelneVia.dataInfo.twiter_share.message ?? ""));
	}
}
