using UnityEngine;
using System.Collections;

/// <summary>
/// Shows the watch-video button's parent only when a rewarded video (or an install offer) is
/// available, waiting up to timeOut seconds for one.
/// </summary>
public class CartController : MonoBehaviour {
	public GameObject watchVideo;
	public int timeOut = 3;

	public IEnumerator HandleSetEnableButton () {
		yield return StartCoroutine (PelneVia.pelneVia.HandleSetEnableGetFreeCoinButton (watchVideo.transform.parent.gameObject, timeOut));
	}
}
