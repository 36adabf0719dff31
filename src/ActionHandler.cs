/*
 * Runs the timed level's score and countdown. Update drains the timer bar while play is on. When
 * the bar empties it stops play, marks the level won, opens the completion dialog and stores a new
 * best score. Gift pickups and bonuses add to the static score, and UpdateScore animates the shown
 * number up toward it. Bonus clocks raise playTime and refill the bar. InitActionConstraints must
 * run before the countdown so that playTime and the level time include the extra 30 seconds. The
 * score fields are static, so Start resets them for each scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ActionHandler : MonoBehaviour {
	public static readonly string KEY_BESTSCORE = "KEY_BESTSCORE_ACTION";
	public GameObject scoreObject;
	public Text scoreText;
	public Text maxScoreText;
	public Image timerProgress;
	public GameObject clock;


	/// <summary>
	/// Remaining seconds. It is kept alongside the bar's fillAmount, and UpdateTimerProgress aims
	/// the bar at playTime / level time.
	/// </summary>
	private float playTime;
	/// <summary>
	/// Added to the level time.
	/// </summary>
	private const float timeExtra = 30f;
	private float epsilon = 0.1f;
	private float scaleGiftDuration = 0.2f;
	private float moveGiftDuration = 6f;
	private Vector3 giftDropScale = new Vector3 (1.2f, 0.8f, 1f);
	private Vector3 moveGiftScale = new Vector3 (0.7f, 0.7f, 1f);

	int scoreEachGift = 1000;

	/// <summary>
	/// The value now shown in scoreText; UpdateScore counts it up toward score.
	/// </summary>
	private static int currentScore;
	/// <summary>
	/// The real total. It is static so that GetScore can return it without an instance.
	/// </summary>
	private static int score;

	#region [Unity]
	void Start () {
		score = 0;
		currentScore = 0;
		scoreText.text = score.ToString ();
		// With an argument of 0 this returns the stored best, or 0 when none is stored.
		maxScoreText.text = GetBestScore(0).ToString();

	}

	void Update () {
		// isWin is set once the timer runs out, so the countdown stops after the level ends.
		if (GamePlayController.isPlay && !GamePlayController.isWin) {
			CountDownTimer ();
		}

	}
	#endregion

	private void InitBehavior(){
	}
		
	#region [InitAction]
	public void InitActionConstraints(){
		Debug.Log("InitActionConstraints");
		InitGamePlayTime ();
	}

	private void InitGamePlayTime(){
		// Writes back into the shared level config, so each call adds another 30 seconds: a 90 s
		// level becomes 120 s, and a second call would make it 150 s.
		InitGamePlay.levelConf.time += Mathf.RoundToInt (timeExtra);
		playTime = InitGamePlay.levelConf.time;
	}
	#endregion

	public void CountDownTimer (){
		if (timerProgress.fillAmount > 0) {
			if (GamePlayController.isPlay) {
				playTime -= Time.deltaTime;
				// Drains a full bar in exactly the level time: with 120 s the bar loses 1/120 of
				// its length per second.
				timerProgress.fillAmount -= (1.0f / InitGamePlay.levelConf.time) * Time.deltaTime;
			}
		} else {
			// The isPlay guard makes the end sequence and score save run once, and setting isWin
			// stops Update from calling here again.
			if (GamePlayController.isPlay) {
				GamePlayController.isPlay = false;
				GamePlayController.isWin = true;
				SetClockAnimation (false);
				GamePlayController.gamePlayController.LoadGameCompleteDlg ();

				SaveBestScore (score);
			}
		}
	}

	public void SetClockAnimation(bool val){
	}
	#region [Collect]
	public void CollectGift(GameObject obj){
		Debug.Log ("CollectGift");
		StartCoroutine (HandleCollectGift(obj, scaleGiftDuration, moveGiftDuration));
	}

	IEnumerator HandleCollectGift(GameObject obj, float scaleDuration, float moveDuration){
		Debug.Log ("HandleCollectCookieStar");
		if (obj != null) {
			// Drops the gift one unit down in local space over the scale duration.
			Vector3 newPosition = new Vector3 (obj.transform.localPosition.x, obj.transform.localPosition.y - 1, obj.transform.localPosition.z);
			StartCoroutine (cookiestar.Common.MoveLocalObject (obj, newPosition, scaleDuration, epsilon));

			// The first child is the floating score label. It is shown for displayScoreDuration
			// and then destroyed before the gift flies away.
			GameObject scoreGiftObj = obj.transform.GetChild (0).gameObject;
			if (scoreGiftObj != null) {
				scoreGiftObj.GetComponent<Text> ().text = scoreEachGift.ToString ();
				Animator animatorScoreGift = scoreGiftObj.GetComponent<Animator> ();
				if (animatorScoreGift != null) {
					animatorScoreGift.SetBool ("isScale", true);
					yield return new WaitForSeconds (ScoreHandler.displayScoreDuration);
					animatorScoreGift.SetBool ("isScale", false);
				}

				Destroy (scoreGiftObj);
			}	
				
			SoundController.sound.GetGift ();
			StartCoroutine (cookiestar.Common.ScaleLocalObject (obj, giftDropScale, scaleDuration, epsilon));
			yield return new WaitForSeconds (scaleDuration);
			// Only a gift with an Animator flies to the score and adds points; without one it is
			// just hidden and destroyed.
			Animator animator = obj.GetComponent<Animator> ();
			if (animator != null) {
				animator.SetBool ("isRotate", true);
				// The move time is split 1/30 wait plus 29/30 flight: with moveDuration 6 the gift
				// waits 0.2 s, then moves for 5.8 s.
				yield return new WaitForSeconds (moveDuration / 30f);
				StartCoroutine (cookiestar.Common.ScaleLocalObject (obj, moveGiftScale, moveDuration / 2, epsilon));
				yield return StartCoroutine (cookiestar.Common.MoveObject (obj, scoreObject.transform.position, (29.0f * moveDuration) / 30f	, epsilon));
				
				// Points are credited only after MoveObject finishes, so the counter rises when
				// the gift reaches scoreObject.
				score += scoreEachGift;
				StartCoroutine (UpdateScore ());

			}

			obj.SetActive (false);
			Destroy (obj, 3.0f);
		}

		yield return null;
	}

	public IEnumerator HandleBonusScore(int bonus){
		score += bonus;
		StartCoroutine (UpdateScore ());
		yield return null;
	}


	/// <summary>
	/// Steps the label by 10 per frame from currentScore up to score. Going from 0 to 1000 takes
	/// 101 frames (0, 10, ..., 1000) before currentScore catches up. It does nothing when score is
	/// not above currentScore.
	/// </summary>
	IEnumerator UpdateScore(){
		if (currentScore < score) {
			for (int i = currentScore; i <= score; i = i + 10) {
				scoreText.text = i.ToString ();
				yield return null;
			}
			currentScore = score;
		}
	}

	public static int GetScore(){
		return score;
	}
	#endregion

	#region [Extra time]
	public IEnumerator HandleBonusTime(GameObject obj, Vector3 clockScale, float timeMoveClock, int bonusTime){
		Debug.Log ("HandleBonusTime");
		if (obj != null) {
			// Hides the pickup's renderers and flies a copy of the clock from the pickup to the
			// HUD clock's position, starting at InitGamePlay.iVector scale.
			cookiestar.Common.SetRendererAllChild (obj, false);
			GameObject clockTmp = (GameObject)Instantiate (clock, obj.transform.position, Quaternion.identity);
			if (clockTmp != null) {
				clockTmp.transform.localScale = InitGamePlay.iVector;

				StartCoroutine (cookiestar.Common.ScaleLocalObject (clockTmp, clockScale, timeMoveClock, epsilon));
				yield return StartCoroutine (cookiestar.Common.MoveObject (clockTmp, clock.transform.position, timeMoveClock, epsilon));

				Destroy (clockTmp);

				//play time
				if (GamePlayController.isPlay == true) {
					// Adds the bonus but caps playTime at the full level time. With time 120,
					// playTime 100 and bonus 30, the test 100 < 90 fails, so playTime becomes 120.
					if (playTime < (InitGamePlay.levelConf.time - bonusTime)) {
						playTime += bonusTime;
					} else {
						playTime = InitGamePlay.levelConf.time;
					}
					StartCoroutine (UpdateTimerProgress (bonusTime));
				}

				// The fifth child of the clock carries the bonus pulse animation.
				Animator clockAni = clock.transform.GetChild (4).gameObject.GetComponent<Animator> ();
				if (clockAni != null) {
					clockAni.SetBool ("hasBonus", true);
					yield return new WaitForSeconds (TimeController.clockScaleWhenBonusDuration);
					clockAni.SetBool ("hasBonus", false);
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Moves the bar by 0.05·t/levelTime per frame toward playTime / levelTime, up for positive t
	/// and down for negative t. With t 30 and a level time of 120, each frame adds 0.0125.
	/// CountDownTimer keeps draining the bar at the same time.
	/// </summary>
	IEnumerator UpdateTimerProgress(int t){
		if (t >= 0) {
			while (timerProgress.fillAmount < (playTime / InitGamePlay.levelConf.time)) {
				timerProgress.fillAmount += (0.05f * t) / InitGamePlay.levelConf.time;
				yield return null;
			}
		} else {
			while (timerProgress.fillAmount > (playTime / InitGamePlay.levelConf.time)) {
				timerProgress.fillAmount += (0.05f * t) / InitGamePlay.levelConf.time;
				yield return null;
			}
		}

		yield return null;
	}
	#endregion

	#region [Score]
	/// <summary>
	/// Returns the larger of the stored best and the given score, or 0 if reading PlayerPrefs
	/// throws.
	/// </summary>
	private static int GetBestScore(int score = 0){
		try{
			int max = PlayerPrefs.GetInt (KEY_BESTSCORE, 0);
			if (score > max) {
				max = score;
			}
			return max;
		} catch (System.Exception ex) {
			Debug.Log (ex.Message);
		}
		return 0;
	}

	/// <summary>
	/// Overwrites the stored best only when the new score beats it.
	/// </summary>
	private static void SaveBestScore(int score = 0){
		try{
			int max = PlayerPrefs.GetInt (KEY_BESTSCORE, 0);
			if (score > max) {
				PlayerPrefs.SetInt (KEY_BESTSCORE, score);
			}
		} catch (System.Exception ex) {
			Debug.Log (ex.Message);
		}
	}
	#endregion
}
