using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level map camera and level dialog. A press on a tile that moves more than dragDistance world
/// units sets movement, so the release does not open the level.
/// </summary>
public class CameraMovement : MonoBehaviour {
	public static CameraMovement mcamera;
	/// <summary>
	/// True while a map tile is pressed.
	/// </summary>
	public static bool tilePressed;
	public static bool movement;
	/// <summary>
	/// Zero-based index of the last level opened from the map.
	/// </summary>
	public static int StarPointMoveIndex;
	public static readonly string KEY_STAR_POINT_INDEX = "KEY_STAR_POINT_INDEX_";
	private const float dragDistance = 0.5f;

	public GameObject StarPoint;
	/// <summary>
	/// When set, closing the shop on the map reopens the level dialog of StarPointMoveIndex.
	/// </summary>
	public bool checkToPopupGetFreeCoin;
	public GameObject levelDialog;
	public Text levelText;
	public GameObject[] dialogStars;

	private Player player;
	private Vector2 pressPoint;

	void Awake () {
		mcamera = this;
	}

	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			pressPoint = MouseWorldPoint ();
		}
		if (tilePressed && Vector2.Distance (pressPoint, MouseWorldPoint ()) > dragDistance) {
			movement = true;
		}
	}

	private static Vector2 MouseWorldPoint () {
		return Camera.main.ScreenToWorldPoint (Input.mousePosition);
	}

	public static string GetGameMode () {
		return InitGamePlay.GAME_MODE;
	}

	/// <summary>
	/// Opens the level dialog for this level and blocks map clicks until it closes.
	/// </summary>
	public void PopUpShow (Player map) {
		player = map;
		levelDialog.SetActive (true);
		levelText.text = map.Level.ToString ();
		for (int i = 0; i < dialogStars.Length; i++) {
			dialogStars [i].SetActive (i < map.Stars);
		}
		DataLoader.enableclick = false;
	}

	/// <summary>
	/// Level files are named n + "_Level" + level, n being 1 Arcade, 2 Puzzle, 3 Challenge, 4 Action.
	/// </summary>
	public void HandlePlayBtn () {
		SoundController.sound.Click ();
		int n = System.Array.IndexOf (new string[] { InitGamePlay.ARCADE, InitGamePlay.PUZZLE, InitGamePlay.CHALLENGE, InitGamePlay.ACTION }, GetGameMode ()) + 1;
		InitGamePlay.SetMapFileName (n + "_Level" + player.Level);
		Application.LoadLevel ("GamePlay");
	}

	public void HandleCloseBtn () {
		SoundController.sound.Click ();
		levelDialog.SetActive (false);
		DataLoader.enableclick = true;
	}
}
