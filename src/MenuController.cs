using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Home scene menu: records whether this is the app's first start, opens the map for a game mode,
/// and lists the other apps once PelneVia has received them.
/// </summary>
public class MenuController : MonoBehaviour {
	public const string STARTUP_APP_STATUS_KEY = "STARTUP_APP_STATUS_KEY";
	public const string STARTUP_APP_STATUS_NONE = "STARTUP_APP_STATUS_NONE";
	public const string STARTUP_APP_STATUS_FIRST = "STARTUP_APP_STATUS_FIRST";
	public GameObject itemPrefab;
	public Transform moreAppContent;
	/// <summary>
	/// Static, so returning to Home later in the same run does not count as a new start.
	/// </summary>
	private static bool startupStatusWritten;
	private List<MoreVo> moreAppShown;

	void Start () {
		if (!startupStatusWritten) {
			startupStatusWritten = true;
			PlayerPrefs.SetString (STARTUP_APP_STATUS_KEY, PlayerPrefs.HasKey (STARTUP_APP_STATUS_KEY) ? STARTUP_APP_STATUS_NONE : STARTUP_APP_STATUS_FIRST);
		}
	}

	/// <summary>
	/// The list request is asynchronous, so this waits until it has arrived.
	/// </summary>
	void Update () {
		if (PelneVia.pelneVia.MoreApp != null && PelneVia.pelneVia.MoreApp != moreAppShown) {
			moreAppShown = PelneVia.pelneVia.MoreApp;
			foreach (MoreVo moreVo in PelneVia.pelneVia.MoreApp) {
				GameObject obj = (GameObject)Instantiate (itemPrefab);
				obj.transform.SetParent (moreAppContent, false);
				obj.GetComponent<Item> ().SetItem (moreVo);
			}
		}
	}

	public void HandleArcadeBtn () {
		OpenMap (InitGamePlay.ARCADE);
	}

	public void HandlePuzzleBtn () {
		OpenMap (InitGamePlay.PUZZLE);
	}

	public void HandleChallengeBtn () {
		OpenMap (InitGamePlay.CHALLENGE);
	}

	public void HandleActionBtn () {
		OpenMap (InitGamePlay.ACTION);
	}

	private void OpenMap (string gameMode) {
		SoundController.sound.Click ();
		InitGamePlay.SetGameMode (gameMode);
		Application.LoadLevel ("MapScene");
	}
}
