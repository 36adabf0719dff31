/*
 * Fills the mission dialog's three texts from InitGamePlay.levelConf and the current game mode.
 * InitMissionUI therefore has to run after the level and mode are set. Other code reaches the
 * instance through missionUI, which Awake sets. A mode that matches none of the four branches
 * leaves the texts unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using cookiestar.models;

/// <summary>
/// Fills the mission dialog shown before play: level number, the mode's target and its limit
/// (time in seconds, or moves in Puzzle).
/// </summary>
public class MissionUI : MonoBehaviour {
	public static MissionUI missionUI;
	public Text levelText;
	public Text targetText;
	public Text limitText;

	void Awake () {
		missionUI = this;
	}

	public void InitMissionUI () {
		Level level = InitGamePlay.levelConf;
		// "00" pads the level to two digits: level 7 shows "07".
		levelText.text = level.level.ToString ("00");
		if (InitGamePlay.GAME_MODE.Equals (InitGamePlay.ARCADE)) {
			targetText.text = "Plates x " + ArcadeHandler.GetNumberPlate () + ", Cookie stars x " + level.starCookie;
			limitText.text = level.time + "s";
		} else if (InitGamePlay.GAME_MODE.Equals (InitGamePlay.PUZZLE)) {
			string targets = "";
			// Pairs stop at the shorter array. Types [a, b] with targets [5] show only "a x 5".
			for (int i = 0; i < level.collectType.Length && i < level.collectTarget.Length; i++) {
				targets += (i > 0 ? ", " : "") + level.collectType [i] + " x " + level.collectTarget [i];
			}
			targetText.text = targets;
			limitText.text = PuzzleHandler.GetNumberMove () + " moves";
		} else if (InitGamePlay.GAME_MODE.Equals (InitGamePlay.CHALLENGE)) {
			targetText.text = "Catch animals";
			limitText.text = level.time + "s";
		} else if (InitGamePlay.GAME_MODE.Equals (InitGamePlay.ACTION)) {
			targetText.text = "High score";
			limitText.text = level.time + "s";
		}
	}
}
