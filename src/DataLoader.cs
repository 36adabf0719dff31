using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Level map loader (MapScene). Builds one Player per map tile for the current game mode from the
/// saved stars: level 1 and every level after a completed one are unlocked.
/// </summary>
public class DataLoader : MonoBehaviour {
	public static DataLoader Data;
	public static List<Player> MyData = new List<Player> ();
	/// <summary>
	/// True while no map dialog is open, so tiles can be clicked.
	/// </summary>
	public static bool enableclick = true;
	/// <summary>
	/// Set by the win dialog's Next button: the map opens on the next level's dialog.
	/// </summary>
	public static bool hasPopup;
	public static readonly string LAST_POSX = "LAST_POSX_";
	public static readonly string LAST_POSY = "LAST_POSY_";
	/// <summary>
	/// Stars are saved under KEY_STARS + mode + "_" + level; a missing key means never completed.
	/// </summary>
	private const string KEY_STARS = "KEY_STARS_";
	/// <summary>
	/// 0 locked, 1 unplayed, 2 played, 3 earned star, 4 empty star slot (see Map.SetMapInfo).
	/// </summary>
	public Sprite[] MapSprite;
	/// <summary>
	/// The map tiles, tile i for level i + 1.
	/// </summary>
	public Map[] maps;

	void Awake () {
		Data = this;
	}

	void Start () {
		GamePlayController.isGamePlay = false;
		enableclick = true;
		string mode = CameraMovement.GetGameMode ();
		MyData = new List<Player> ();
		for (int i = 0; i < maps.Length; i++) {
			Player player = new Player ();
			player.Level = i + 1;
			player.Stars = Mathf.Max (0, GetStars (mode, i + 1));
			player.Locked = i > 0 && GetStars (mode, i) < 0;
			MyData.Add (player);
			maps [i].map = player;
			maps [i].SetMapInfo ();
		}
		if (hasPopup) {
			hasPopup = false;
			// levelConf.level is the level just won, so it is also the next level's index.
			int next = InitGamePlay.levelConf.level;
			if (next < MyData.Count) {
				CameraMovement.mcamera.PopUpShow (MyData [next]);
			}
		}
	}

	/// <summary>
	/// Records a completed level, keeping the best star count (0 stars still counts as completed).
	/// </summary>
	public static void SaveStars (string mode, int level, int stars) {
		PlayerPrefs.SetInt (KEY_STARS + mode + "_" + level, Mathf.Max (stars, GetStars (mode, level)));
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Saved stars of a level, -1 when it was never completed.
	/// </summary>
	private static int GetStars (string mode, int level) {
		return PlayerPrefs.GetInt (KEY_STARS + mode + "_" + level, -1);
	}
}
