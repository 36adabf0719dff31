using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a win dialog: shows the score and the stars earned, and saves them for the level map.
/// </summary>
public class WinUI : MonoBehaviour {
	public Text scoreText;
	public GameObject[] stars;

	/// <summary>
	/// One star per levelConf.scoreOfStar threshold the score reaches.
	/// </summary>
	public void LoadUI () {
		int score = ScoreHandler.GetScore ();
		int earned = 0;
		foreach (int threshold in InitGamePlay.levelConf.scoreOfStar) {
			if (score >= threshold)
				earned++;
		}
		scoreText.text = score.ToString ();
		for (int i = 0; i < stars.Length; i++) {
			stars [i].SetActive (i < earned);
		}
		DataLoader.SaveStars (InitGamePlay.GAME_MODE, InitGamePlay.levelConf.level, earned);
	}
}
