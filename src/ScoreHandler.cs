/*
 * Turns each scored bonus into a floating number on the board, forwards it to whichever mode
 * handler InitGamePlay.GAME_MODE selects, and plays praise sounds when bonuses pile up quickly.
 * BonusScore starts one display coroutine per piece. After the number has been shown, EchoLaud
 * compares the running scoreCounter with the good, awesome and perfect thresholds, while Update
 * clears that counter once about five seconds of play have passed with it nonzero. SetBoosterPower
 * doubles later bonuses until its accumulated time runs out in CountDownBoosterPowerTime. The
 * static scoreMatrix must hold a text cell for every board position before any bonus arrives.
 */
using System.Collections;
using cookiestar;
using cookiestar.models;
using UnityEngine;
using UnityEngine.UI;

public class ScoreHandler : MonoBehaviour {
	public static ScoreHandler scoreHandler;
    /// <summary>
    /// Score text cells indexed [row, col], with row 0 at the top of the board; HandleBonusScore
    /// shows and hides one cell per bonus.
    /// </summary>
    public static GameObject[,] scoreMatrix;
	public ArcadeHandler arcadeHandler;
    public PuzzleHandler puzzleHandler;
    public ChallengeHandler challengeHandler;
	public ActionHandler actionHandler;
    public static readonly float displayScoreDuration = 0.33f;
	public GameObject scorePrefab;
	public GameObject scoreObject;
	public Text scoreText;

    /// <summary>
    /// Static, so every caller sees the same doubling state; SetBoosterPower sets it and
    /// CountDownBoosterPowerTime clears it.
    /// </summary>
    public static bool isBoosterPower;
    float timeBoosterPower = 5.0f;
    float timeBoosterPowerRemain;

    /// <summary>
    /// Length of the window, in seconds of play, during which bonuses add up in scoreCounter toward
    /// a praise sound.
    /// </summary>
    float timeToCount = 5.0f; 
    float timeCounter;
    int scoreCounter;

    /// <summary>
    /// EchoLaud checks these thresholds from highest to lowest; the flags below stop the same sound
    /// repeating until the counter drops under goodScore.
    /// </summary>
    int goodScore = 300;
    int awesomeScore = 600;
    int perfectScore = 1000;
    bool isGood, isAwesome, isPerfect;

    public Font[] fontTypes;
    public Material[] materialTypes;
	void Awake() {
		if(scoreHandler == null) {
			scoreHandler = this;
		}
	}

	// Update is called once per frame
	void Update () {
        if (GamePlayController.isPlay)
        {
            CountScoreListener();
        }
        if(GamePlayController.isPlay && isBoosterPower)
        {
            CountDownBoosterPowerTime();
        }   
	}

	public void BonusScore(Cookie item, int bonus) {
        if(isBoosterPower)
        {
            // The doubled value is what gets counted, shown and passed on, so a bonus of 50 under
            // booster power becomes 100 everywhere below.
            bonus *= 2;
        }
        scoreCounter += bonus;
		StartCoroutine(HandleBonusScore(item, bonus));
		if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE)) {

            StartCoroutine(arcadeHandler.HandleBonusScore(bonus));
            // Only the arcade and puzzle modes move the star progress bar; the challenge and
            // action modes do not update it.
            ScoreProgressController.scoreProgressController.UpdateScoreProgress(bonus);
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE)) {

            StartCoroutine(puzzleHandler.HandleBonusScore(bonus));
            ScoreProgressController.scoreProgressController.UpdateScoreProgress(bonus);
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.CHALLENGE)) {

            StartCoroutine(challengeHandler.HandleBonusScore(bonus));
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ACTION)) {

            StartCoroutine(actionHandler.HandleBonusScore(bonus));
		}
	}

	IEnumerator HandleBonusScore(Cookie item, int bonus) {
		// Local y counts up from the bottom, but scoreMatrix rows count down from the top. With
		// row = 8, a piece at y = 0 maps to row 7. A position outside the grid throws here.
		int rowIndex = InitGamePlay.row - 1 - Mathf.RoundToInt(item.GetLocalPostion().y);
		int colIndex = Mathf.RoundToInt(item.GetLocalPostion().x);
		scoreMatrix[rowIndex,colIndex].SetActive(true);
		Text scoreTxt = scoreMatrix[rowIndex,colIndex].GetComponent<Text>();
		Animator animator = scoreMatrix[rowIndex,colIndex].GetComponent<Animator>();
		if(scoreTxt != null && animator != null) {
            // The piece's tag is parsed as an index into fontTypes and materialTypes, so tag "2"
            // picks the third font and material; a non-numeric tag or an index past either array
            // falls back to entry 0, which therefore must exist.
            int type = 0;
            try
            {
               type = int.Parse(item.GetGameObjectTagName());
               scoreTxt.font = fontTypes[type];
               scoreTxt.material = materialTypes[type];
            }
            catch (System.Exception e)
            {
                print(e.Message);
                type = 0;
                scoreTxt.font = fontTypes[type];
                scoreTxt.material = materialTypes[type];
            }
			scoreTxt.text = bonus.ToString();
			animator.SetBool("isScale", true);
			yield return new WaitForSeconds(displayScoreDuration);
            // The cell may have been hidden during the wait, so the scale flag is reset only while
            // the cell is still active.
            if (scoreMatrix[rowIndex, colIndex].activeSelf && animator != null)
            {
                animator.SetBool("isScale", false);
            }
            scoreMatrix[rowIndex,colIndex].SetActive(false);
		}
        // Praise is checked only after the number has been shown for displayScoreDuration, and by
        // then scoreCounter already includes this bonus.
        EchoLaud();
		yield return null;
	}

	/// <summary>
	/// Reads the current total from the static score of the active mode's handler; an unrecognised
	/// mode yields 0.
	/// </summary>
	public static int GetScore() {
		if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE)) {

			return ArcadeHandler.GetScore();
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE)) {

			return PuzzleHandler.GetScore();
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.CHALLENGE)) {

			return ChallengeHandler.GetScore();
		} else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ACTION)) {

			return ActionHandler.GetScore();
		}
		return 0;
	}


    public void SetBoosterPower()
    {
        print("SetBoosterPower");
        if(!isBoosterPower)
        {
            isBoosterPower = true;
            StartCoroutine(HandleBoosterPower(isBoosterPower));
        }
        // Each call adds another five seconds to whatever time is left, so a second pickup with 3
        // seconds remaining extends the boost to 8; only a call made while the boost is inactive
        // starts the highlight coroutine.
        timeBoosterPowerRemain += timeBoosterPower;
    }

    /// <summary>
    /// The parameter shadows the static field. When true, the coroutine waits
    /// ItemEventHandler.explodeItemDuration, then plays the double-score sound and sets isCollect
    /// on every board item that is not selected and can both drop and be eaten.
    /// </summary>
    IEnumerator HandleBoosterPower(bool isBoosterPower)
    {
        print("HandleBoosterPower");
        if(isBoosterPower)
        {
            yield return new WaitForSeconds(ItemEventHandler.explodeItemDuration);
        }
        SoundController.sound.DoubleScore();
        for (int row = 0; row < InitGamePlay.row; row++)
        {
            for (int col = 0; col < InitGamePlay.col; col++)
            {
                if (!ItemEventHandler.itemMatrix[row, col].GetSelected() && ItemEventHandler.itemMatrix[row, col].GetCanDrop() && ItemEventHandler.itemMatrix[row, col].GetCanEat())
                {
                    GameObject item = ItemEventHandler.itemMatrix[row, col].GetGameObject();
                    if (item != null)
                    {
                        Animator animator = item.GetComponent<Animator>();
                        if (animator != null)
                        {
                            animator.SetBool("isCollect", true);
                        }
                    }
                }
                
            }
        }
        yield return null;
    }

    /// <summary>
    /// Clears isCollect on the same set of items HandleBoosterPower marked, printing and swallowing
    /// any exception raised while walking itemMatrix.
    /// </summary>
    void DisableBoosterPower()
    {
        print("DisableBoosterPower");
        try
        {
            for (int row = 0; row < InitGamePlay.row; row++)
            {
                for (int col = 0; col < InitGamePlay.col; col++)
                {
                    if (!ItemEventHandler.itemMatrix[row, col].GetSelected() && ItemEventHandler.itemMatrix[row, col].GetCanDrop() && ItemEventHandler.itemMatrix[row, col].GetCanEat())
                    {
                        GameObject item = ItemEventHandler.itemMatrix[row, col].GetGameObject();
                        if (item != null)
                        {
                            Animator animator = item.GetComponent<Animator>();
                            if (animator != null)
                            {
                                animator.SetBool("isCollect", false);
                            }
                        }
                    }

                }
            }
        }catch(System.Exception e) {
            print(e.Message);
        }
    }

    void CountDownBoosterPowerTime()
    {
        // The remaining time can end slightly below zero, and that leftover is subtracted from the
        // next five seconds SetBoosterPower adds.
        if (timeBoosterPowerRemain > 0)
        {
            timeBoosterPowerRemain -= Time.deltaTime;
        }
        else
        {
            // The flag is cleared first, so Update stops calling this method and
            // DisableBoosterPower runs once per boost.
            isBoosterPower = false;
            DisableBoosterPower();
        }
    }

    void CountScoreListener()
    {
        // The window timer runs only while some score has been counted, and after timeToCount
        // seconds the counter and timer both return to zero. Bonuses of 200 and 150 within five
        // seconds total 350 and reach goodScore, but they do not if they fall in separate windows.
        if(scoreCounter > 0)
        {
            if(timeCounter < timeToCount)
            {
                timeCounter += Time.deltaTime;
            }
            else
            {
                scoreCounter = 0;
                timeCounter = 0;
            }
        }
    }

    void EchoLaud()
    {
        // Perfect also restarts the count and timer, so the next bonus is measured from zero.
        // Awesome and good keep accumulating, so 350 followed by another 300, making 650, plays
        // awesome after good.
        if(scoreCounter >= perfectScore)
        {
            if(!isPerfect)
            {
                SoundController.sound.NotifyPerfect();
                scoreCounter = 0;
                timeCounter = 0;
                isPerfect = true;
            }
        }
        else if (scoreCounter >= awesomeScore)
        {
            if(!isAwesome)
            {
                SoundController.sound.NotifyAwesome();
                isAwesome = true;
            }
        }
        else if (scoreCounter >= goodScore)
        {
            if(!isGood)
            {
                SoundController.sound.NotifyGood();
                isGood = true;
            }
        }
        else
        {
            // The flags clear only when a check finds the counter under goodScore, which lets each
            // sound play again in a later streak.
            isGood = false;
            isAwesome = false;
            isPerfect = false;
        }
    }
}
