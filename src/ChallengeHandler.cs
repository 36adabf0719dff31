/*
 * Runs challenge mode: a countdown timer lengthened by 30 seconds at start, animals caught from
 * the board flying to a catch icon, a score, and a best-catch record kept in PlayerPrefs. Unlike
 * arcade, running out of time is a win. It opens the completion dialog and saves the catch count
 * if it beats the record. Score, shown score and catch count are static, reset in Start, and read
 * through static getters.
 */
using cookiestar;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeHandler : MonoBehaviour
{
	/// <summary>
	/// Added to the configured level time, so a 60 s level plays for 90 s.
	/// </summary>
	private const float timeExtra = 30f;

	public GameObject scoreObject;
	public Text scoreText;
	
	public GameObject catchAnimal;
	public Text animalCatchedText;
	public Text bestCatchedText;
	private static int animalCatched = 0;
	public Image timerProgress;
	public GameObject clock;
	private float playTime;

	private float epsilon = 0.1f;

	private float moveAnimalDuration = 6f;

	private Vector3 moveAnimalScale = new Vector3(0.7f, 0.7f, 1f);

	public static readonly string KEY_BESTCATCH = "KEY_BESTCATCH_ACTION";

	private static int currentScore = 0;
	private static int score = 0;

	/// <summary>
	/// Points added for each caught item in HandleCatchAnimal.
	/// </summary>
	public static readonly int scoreEachAnimal = 500;

	/// <summary>
	/// Name of the child object that is the animal inside a caught item.
	/// </summary>
	public String animalName;

	void Start ()
	{
		score = 0;
		currentScore = 0;
		animalCatched = 0;
		scoreText.text = score.ToString();
		animalCatchedText.text = "0";
		// With its default argument of 0, GetBestCatch simply returns the stored record.
		bestCatchedText.text = GetBestCatch().ToString();
	}

	void Update ()
	{
		if (GamePlayController.isPlay && !GamePlayController.isWin) {
			CountDownTimer();
		}
	}

	
	public void InitChallengeConstraints()
	{
		Debug.Log("InitChallengeConstraints");

		InitGamePlayTime();
	}

	private void InitGamePlayTime()
	{
		// Changes the shared level config, so the bar rate and the cap in HandleBonusTime both use
		// the extended time.
		InitGamePlay.levelConf.time += Mathf.RoundToInt(timeExtra);
		playTime = InitGamePlay.levelConf.time;
	}

	public void CountDownTimer()
	{
		if (timerProgress.fillAmount > 0)
		{
			if (GamePlayController.isPlay)
			{
				playTime -= Time.deltaTime;
				// A full bar empties in exactly the level time.
				timerProgress.fillAmount -= (1.0f/InitGamePlay.levelConf.time) * Time.deltaTime;
			}
		}
		else
		{
			// Running out of time ends the level as a win. isPlay is cleared first, so this branch
			// runs only once.
			if (GamePlayController.isPlay)
			{
				GamePlayController.isPlay = false;
				GamePlayController.isWin = true;
				SetClockAnimation(false);
				GamePlayController.gamePlayController.LoadGameCompleteDlg();

				SaveBestCatch(animalCatched);
			}
		}
	}

	public void SetClockAnimation(bool val)
	{
	}
	
	public void CatchAnimal(GameObject obj)
	{
		Debug.Log("CatchAnimal");

		StartCoroutine(HandleCatchAnimal(obj));
	}

	/// <summary>
	/// Hides the item's renderer, then flies its animal child to the catch icon while shrinking it
	/// over 6 s, and counts the catch. The item itself is destroyed after 3 s.
	/// </summary>
	private IEnumerator HandleCatchAnimal(GameObject obj)
	{
		Debug.Log("HandleCatchAnimal");

		if (obj != null)
		{
			obj.GetComponent<Renderer>().enabled = false;
			
			GameObject animal = Common.GetChildGameObjectByName(obj, animalName);
			if (animal != null) {
				SoundController.sound.CatchAnimal();
				
				StartCoroutine(Common.ScaleLocalObject(animal, moveAnimalScale, moveAnimalDuration, epsilon));
				yield return StartCoroutine(Common.MoveObject(animal, catchAnimal.transform.position, moveAnimalDuration, epsilon));
				Destroy(animal);
				animalCatched++;
				animalCatchedText.text = animalCatched.ToString();
			}
			
			// The 500 points are added whether or not the animal child was found.
			score += scoreEachAnimal;
			StartCoroutine(UpdateScore());

			Destroy(obj, 3f);
		}

		yield return null;
	}

	public IEnumerator HandleBonusScore(int bonus)
	{
		score += bonus;
		StartCoroutine(UpdateScore());
		yield return null;
	}

	/// <summary>
	/// Counts the label up in steps of 10, one step per frame, then records the total as shown.
	/// </summary>
	private IEnumerator UpdateScore()
	{
		if (currentScore < score)
		{
			for (int i = currentScore; i <= score; i += 10)
			{
				scoreText.text = i.ToString();
				yield return null;
			}

			currentScore = score;
		}
	}

	public static int GetScore()
	{
		return score;
	}

	public static int GetAnimalCatched()
	{
		return animalCatched;
	}

	/// <summary>
	/// Flies a clock copy to the timer and adds bonusTime capped at the level time. It then
	/// animates the bar and plays the bonus animation on the clock's fifth child.
	/// </summary>
	public IEnumerator HandleBonusTime(GameObject obj, Vector3 clockScale, float timeMoveClock, int bonusTime)
	{
		Debug.Log("HandleBonusTime");

		if (obj != null)
		{
			Common.SetRendererAllChild(obj, false);
			GameObject clockTmp =
				Instantiate(clock, obj.transform.position, Quaternion.identity) as GameObject;
			if (clockTmp != null)
			{
				clockTmp.transform.localScale = InitGamePlay.iVector;
				StartCoroutine(Common.ScaleLocalObject(clockTmp, clockScale, timeMoveClock, epsilon));
				yield return StartCoroutine(Common.MoveObject(clockTmp, clock.transform.position, timeMoveClock,
					epsilon));
				Destroy(clockTmp);

				if (GamePlayController.isPlay)
				{
				    if (playTime < (InitGamePlay.levelConf.time - bonusTime))
				    {
				        playTime += bonusTime;
				    } else
				    {
				        playTime = InitGamePlay.levelConf.time;
				    }
				    StartCoroutine(UpdateTimerProgress(bonusTime));
                }

				Animator clockAni = clock.transform.GetChild(4).gameObject.GetComponent<Animator>();
				if (clockAni != null)
				{
					clockAni.SetBool("hasBonus", true);
					yield return new WaitForSeconds(TimeController.clockScaleWhenBonusDuration);
					clockAni.SetBool("hasBonus", false);
				}
			}
		}

		yield return null;
	}

	/// <summary>
	/// Steps the bar toward playTime/time by 5% of t/time each frame: up for positive t, down for
	/// negative t.
	/// </summary>
	private IEnumerator UpdateTimerProgress(int t)
	{
	    if (t >= 0)
	    {
	        while (timerProgress.fillAmount < playTime / InitGamePlay.levelConf.time)
	        {
	            timerProgress.fillAmount += 0.05f * t / InitGamePlay.levelConf.time;
	            yield return null;
	        }
	    }
	    else
	    {
	        while (timerProgress.fillAmount > playTime / InitGamePlay.levelConf.time)
	        {
	            timerProgress.fillAmount += 0.05f * t / InitGamePlay.levelConf.time;
	            yield return null;
	        }
	    }
	    
	    yield return null;
	}

	/// <summary>
	/// Returns the larger of the stored record and animals, or 0 if reading PlayerPrefs throws.
	/// </summary>
	private static int GetBestCatch(int animals = 0)
	{
		try
		{
			int bestCatch = PlayerPrefs.GetInt(KEY_BESTCATCH, 0);
			if (animals > bestCatch)
			{
				bestCatch = animals;
			}

			return bestCatch;
		} catch (Exception e)
		{
			Debug.Log(e.Message);
		}

		return 0;
	}

	/// <summary>
	/// Writes animals only when it beats the stored record. Errors are logged and otherwise
	/// ignored.
	/// </summary>
	private static void SaveBestCatch(int animals = 0)
	{
		try
		{
			int bestCatch = PlayerPrefs.GetInt(KEY_BESTCATCH, 0);

			if (animals > bestCatch)
			{
				PlayerPrefs.SetInt(KEY_BESTCATCH, animals);
			}

		} catch (Exception e)
		{
			Debug.Log(e.Message);
		}
	}
}
