/*
 * Runs the arcade goal of a level: it counts the plates on the level map, runs the countdown timer
 * and keeps the score. CellEventHandler removes plates by calling UpdateNumberPlateRemain and then
 * HandleCollectPlate. When no plates are left, the target switches to cookie stars, which are
 * gathered through CollectCookieStar. Counts and scores live in static fields that static getters
 * read. Start and InitArcadeConstraints reset them, and InitArcadeConstraints must run before the
 * timer or the bottom-row checks are used. Collecting the last star stops play, waits for the
 * board to settle, then spends the time left on fired pointers.
 */
using cookiestar;
using cookiestar.models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArcadeHandler : MonoBehaviour
{
    public FireController fireController;
    public EatHandler eatHandler;

    public GameObject targetRemainObject;
    public GameObject plateObject;
    public GameObject cookieStarObject;
    public GameObject finishPrefab;
    public Text scoreText;
    public Text targetRemainTxt;
    public Image timerProgress;
    public GameObject clock;
    private float playTime;
    public Text levelTxt;

    /// <summary>
    /// Local position of the finish marker after it is parented under the target counter text.
    /// </summary>
    private Vector3 finishObjectPosition = new Vector3(-65f, -10f, 0);

    /// <summary>
    /// Plates left to clear. It is static so GetNumberPlate can read it without an instance, and
    /// InitArcadeConstraints rebuilds it.
    /// </summary>
    private static int numberPlate = 0;
    private static int numberCookieStar = 0;

    /// <summary>
    /// Seconds for a collected cookie star to reach the counter. HandleCollectCookieStar spends
    /// 1/30 of it pausing and 29/30 of it flying.
    /// </summary>
    private float moveCookieStarDuration = 6f;
    private float notifyDuration = 1.0f;

    private float epsilon = 0.1f;

    /// <summary>
    /// Squashed scale for the short drop when a star is collected. cookieStarMoveScale is the
    /// smaller size used during the flight.
    /// </summary>
    private Vector3 cookieStarDropScale = new Vector3(1.4f, 0.7f, 1.0f);
    private Vector3 cookieStarMoveScale = new Vector3(0.7f, 0.7f, 1f);

    /// <summary>
    /// Seconds added to the level time at start. It is zero here, so arcade levels keep their
    /// configured time.
    /// </summary>
    private const float timeExtra = 0f;

    public static readonly float scaleCookieStarDuration = 0.2f;

    /// <summary>
    /// currentScore is the value last shown and score is the real total. UpdateScore counts the
    /// label from one to the other.
    /// </summary>
    private static int currentScore = 0;
    private static int score = 0;

    /// <summary>
    /// Bottom cell where CheckCookieStarInBottom last found a star; GetCookieStarPosition returns
    /// it.
    /// </summary>
    private static Vector2 postionOfCookie = new Vector2();

    /// <summary>
    /// Seconds of remaining time traded for each pointer fired after a win.
    /// </summary>
    private int secondForEachPointer = 20; // s
    /// <summary>
    /// One (row, col) entry per column: the lowest cell in that column that is not vacancy.
    /// SetBottomsOfItemMatrix fills it.
    /// </summary>
    List<Vector2> bottoms = new List<Vector2>();

    /// <summary>
    /// Pause between successive pointer shots in FirePointer.
    /// </summary>
    private float timeNextFirePointer = 0.33f;

    void Start()
    {
        // The score fields are static, so they are reset here on each start instead of carrying
        // over from the last level.
        score = 0;
        currentScore = 0;
        scoreText.text = score.ToString();
    }

    void Update()
    {
        // Counting also stops on a win, so the bar keeps the time left for FirePointer to spend.
        if (GamePlayController.isPlay && !GamePlayController.isWin) {
            CountDownTimer();
        }
    }

    /// <summary>
    /// Sets the level label and the target counts from InitGamePlay.levelConf, starts the timer and
    /// the score bar, and schedules the bottom-row scan. Until it runs, CheckCookieStarInBottom
    /// finds nothing.
    /// </summary>
    public void InitArcadeConstraints()
    {
        Debug.Log("InitArcadeGame");

        if (levelTxt != null)
        {
            levelTxt.text = InitGamePlay.levelConf.level.ToString("00");
        }

        numberCookieStar = InitGamePlay.levelConf.starCookie;

        numberPlate = 0;

        // Plate cells count once and double plates twice, matching the two removals a double plate
        // needs in CellEventHandler.RemoveCell. For example, three plates and two double plates
        // give 7.
        for (int row = 0; row < Level.row; row++)
        {
            for (int col = 0; col < Level.col; col++)
            {
                if (InitGamePlay.levelConf.map[row, col].Contains(Cell.plate))
                {
                    numberPlate++;
                } else if (InitGamePlay.levelConf.map[row, col].Contains(Cell.platex2))
                {
                    numberPlate += 2;
                }
            }
        }

        if (targetRemainTxt != null)
        {
            targetRemainTxt.text = numberPlate.ToString();
        }

        InitGamePlayTime();
        ScoreProgressController.scoreProgressController.InitScoreProgress();
        StartCoroutine(SetBottomsOfItemMatrix());
    }

    public static int GetNumberPlate()
    {
        return numberPlate;
    }

    public static int GetNumberCookieStar()
    {
        return numberCookieStar;
    }

    private void InitGamePlayTime()
    {
        // Adds to the shared level config itself, so the bar rate in CountDownTimer and the cap in
        // HandleBonusTime both use the adjusted time.
        InitGamePlay.levelConf.time += Mathf.RoundToInt(timeExtra);
        playTime = InitGamePlay.levelConf.time;
    }

    /// <summary>
    /// Removes deltaTime/time from the bar, so a full bar empties in exactly the level time. For a
    /// 120 s level that is 1/120 per second.
    /// </summary>
    public void CountDownTimer()
    {
        if (timerProgress.fillAmount > 0)
        {
            if (GamePlayController.isPlay)
            {
                playTime -= Time.deltaTime;
                timerProgress.fillAmount -= (1.0f / InitGamePlay.levelConf.time) * Time.deltaTime;
            }
        }
        else
        {
            // Running out of time during play loses the level. Clearing isPlay first stops Update
            // from calling this again, so the failure dialog loads once.
            if (GamePlayController.isPlay)
            {
                GamePlayController.isPlay = false;
                GamePlayController.isFail = true;
                SetClockAnimation(false);
                GamePlayController.gamePlayController.LoadGameFailureDlg();
            }
        }
    }

    public void SetClockAnimation(bool val)
    {
    }

    /// <summary>
    /// Lowers the plate count but never below zero. HandleCollectPlate refreshes the label
    /// separately, after the plate has finished flying.
    /// </summary>
    public void UpdateNumberPlateRemain()
    {
        if (numberPlate > 0)
        {
            numberPlate--;
        }
    }

    /// <summary>
    /// While plates remain, the counter shows the new count. At zero, the plate icon is swapped for
    /// the cookie star icon and the counter shows the stars left.
    /// </summary>
    public void HandleCollectPlate()
    {
        if (numberPlate > 0)
        {
            if (targetRemainTxt != null)
            {
                targetRemainTxt.text = numberPlate.ToString();
            }
        }
        else
        {
            plateObject.SetActive(false);
            cookieStarObject.SetActive(true);
            targetRemainTxt.text = numberCookieStar.ToString();
        }
    }

    /// <summary>
    /// A new star is wanted only when every plate is cleared, stars are still owed and none is
    /// already on the board.
    /// </summary>
    public bool CheckToCreateCookieStar()
    {
        if (numberPlate == 0 && numberCookieStar > 0 && !HasCookieStar())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Scans the whole item matrix for any item whose type is the cookie star.
    /// </summary>
    private bool HasCookieStar()
    {
        for (int row = 0; row < InitGamePlay.row; row++)
        {
            for (int col = 0; col < InitGamePlay.col; col++)
            {
                if (ItemEventHandler.itemMatrix[row, col].GetItemType().Equals(Cookie.cookie))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Waits two seconds. Then, for each column, it walks up from the last row and records the
    /// first cell that is not vacancy. A fully vacant column adds nothing. Entries are stored as x
    /// = row, y = col.
    /// </summary>
    private IEnumerator SetBottomsOfItemMatrix()
    {
        yield return new WaitForSeconds(2f);

        for (int col = 0; col < InitGamePlay.col; col++)
        {
            for (int row = InitGamePlay.row - 1; row >= 0; row--)
            {
                if (!InitGamePlay.levelConf.map[row, col].Equals(Cell.vacancy))
                {
                    bottoms.Add(new Vector2(row, col));
                    break;
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Checks only the recorded bottom cells. It returns true at the first one holding a star and
    /// stores that position for GetCookieStarPosition. Before the bottom scan has run, the list is
    /// empty and this returns false.
    /// </summary>
    public bool CheckCookieStarInBottom()
    {
        Debug.Log("CheckCookieStarInBottom");

        for (int i = 0; i < bottoms.Count; i++)
        {
            if (ItemEventHandler.itemMatrix[Mathf.RoundToInt(bottoms[i].x), Mathf.RoundToInt(bottoms[i].y)]
                .GetItemType().Equals(Cookie.cookie))
            {
                Debug.Log("Co Cookie Star o day !!!!!!!!!!!");
                postionOfCookie = bottoms[i];
                return true;
            }
        }

        return false;
    }

    public Vector2 GetCookieStarPosition()
    {
        return postionOfCookie;
    }

    /// <summary>
    /// The count drops at once, before the animation, so CheckToCreateCookieStar sees it straight
    /// away. The last star clears isPlay, which stops the countdown in Update.
    /// </summary>
    public void CollectCookieStar(GameObject obj)
    {
        Debug.Log("CollectCookieStar");

        if (obj != null && numberCookieStar > 0)
        {
            numberCookieStar--;
            if (numberCookieStar == 0)
            {
                GamePlayController.isPlay = false;
                SetClockAnimation(false);
            }

            StartCoroutine(HandleCollectCookieStar(obj, scaleCookieStarDuration, moveCookieStarDuration));
        }
    }

    /// <summary>
    /// Drops the star one unit while squashing it over scaleDuration. If it has an Animator, it
    /// then spins it, waits moveDuration/30, and flies it to the star icon over the other 29/30
    /// while shrinking it over half of moveDuration. With 6 s, that is a 0.2 s pause and a 5.8 s
    /// flight.
    /// </summary>
    private IEnumerator HandleCollectCookieStar(GameObject obj, float scaleDuration, float moveDuration)
    {
        Debug.Log("HandleCollectCookieStar");

        if (obj != null)
        {
            Vector3 newPosition = new Vector3(
                obj.transform.localPosition.x,
                obj.transform.localPosition.y - 1f,
                obj.transform.localPosition.z
            );
            StartCoroutine(Common.MoveLocalObject(obj, newPosition, scaleDuration, epsilon));

            SoundController.sound.GetCookie();

            StartCoroutine(Common.ScaleLocalObject(obj, cookieStarDropScale, scaleDuration, epsilon));

            yield return new WaitForSeconds(scaleDuration);

            Animator animator = obj.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetBool("isRotate", true);
                yield return new WaitForSeconds(moveDuration / 30f);

                StartCoroutine(Common.ScaleLocalObject(obj, cookieStarMoveScale, moveDuration / 2f, epsilon));
                yield return StartCoroutine(Common.MoveObject(obj, cookieStarObject.transform.position,
                    (29 * moveDuration / 30f), epsilon));

                if (numberCookieStar > 0)
                {
                    targetRemainTxt.text = numberCookieStar.ToString();
                }
                else
                {
                    targetRemainTxt.text = string.Empty;
                }
            }

            // The star is hidden at once but destroyed only after 3 seconds.
            obj.SetActive(false);
            Destroy(obj, 3f);
            
            // After the last star: hide the star icon, show the finish marker on the counter and
            // announce that the target is complete.
            if (numberCookieStar == 0)
            {
                cookieStarObject.SetActive(false);
                
                GameObject finishObj = Instantiate(finishPrefab, InitGamePlay.eVector, Quaternion.identity) as GameObject;
                if (finishObj != null)
                {
                    finishObj.transform.SetParent(targetRemainTxt.transform);
                    finishObj.transform.localPosition = finishObjectPosition;
                    finishObj.transform.localScale = InitGamePlay.iVector;
                }
                
                PopupController.popup.PopupCompleteTargetDlg(notifyDuration);
                yield return new WaitForSeconds(notifyDuration);

                // Polls every 0.3 s until refilling, magic effects and matrix filling have all
                // finished, so pointers are not fired at a board that is still moving.
                while (ItemEventHandler.filling || ItemEventHandler.fireMagic || ItemEventHandler.fillItemMatrix != ItemEventHandler.FILL_IEM_MATRIX_COMPLETE)
                {
                    yield return new WaitForSeconds(0.3f);
                }
                
                // isWin is set only at this point, after the board has settled.
                GamePlayController.isWin = true;
                yield return StartCoroutine(FirePointer());
                yield return StartCoroutine(eatHandler.EatMagicTime());
            }
        }

        yield return null;
    }

    public IEnumerator HandleBonusScore(int bonus)
    {
        // Adds the bonus to the total and starts the label count-up.
        score += bonus;
        StartCoroutine(UpdateScore());
        yield return null;
    }

    /// <summary>
    /// Counts the label up from the last shown value in steps of 10, one step per frame. Going from
    /// 100 to 150 shows 100, 110 … 150 over six frames.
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

    /// <summary>
    /// Hides the bonus item and flies a copy of the clock to the timer clock. It then adds
    /// bonusTime to playTime, capped at the level time, animates the bar, and plays the bonus
    /// animation on the clock's fifth child.
    /// </summary>
    public IEnumerator HandleBonusTime(GameObject obj, Vector3 clockScale, float timeMoveClock, int bonusTime)
    {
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
                    // Example with a 100 s level: 60 s left plus a 20 s bonus gives 80 s. With 85
                    // s left, 85 < 80 is false, so the time is capped at 100 s.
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
    /// Moves the bar toward playTime/time by 5% of t/time each frame: up for positive t, down for
    /// negative t. With t = 20 and a 100 s level, each frame moves 0.01.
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

    private IEnumerator FirePointer()
    {
        // The bar fill times the level time is truncated to whole seconds, then divided by
        // secondForEachPointer. For example, 0.5 of a 130 s level is 65 s, which gives 3 pointers.
        int numberPointer = (int) (timerProgress.fillAmount * InitGamePlay.levelConf.time) / secondForEachPointer;

        if (numberPointer > 0)
        {
            yield return new WaitForSeconds(notifyDuration / 5);
            PopupController.popup.PopupMagicTimeDlg(notifyDuration);
            
            yield return new WaitForSeconds(notifyDuration);

            // ItemHandler marks the target items as selected. Each selected item on a non-vacant
            // cell then costs 20 s of playTime, clamped at zero, and gets one shot from the clock.
            ItemEventHandler.itemMatrix = ItemHandler.GetItemsToFirePointer(CellEventHandler.cellMatrix,
                ItemEventHandler.itemMatrix, numberPointer);
            for (int row = 0; row < InitGamePlay.row; row++)
            {
                for (int col = 0; col < InitGamePlay.col; col++)
                {
                    if (ItemEventHandler.itemMatrix[row, col].GetGameObject() != null
                        && ItemEventHandler.itemMatrix[row, col].GetSelected()
                        && !CellEventHandler.cellMatrix[row, col].GetCellType().Equals(Cell.vacancy))
                    {
                        if (playTime > secondForEachPointer)
                        {
                            playTime -= secondForEachPointer;
                        } else
                        {
                            playTime = 0;
                        }

                        StartCoroutine(UpdateTimerProgress(-secondForEachPointer));

                        SoundController.sound.FirePointerTime();

                        StartCoroutine(fireController.FirePointer(
                            clock.transform.position,
                            ItemEventHandler.itemMatrix[row, col].GetGameObject().transform.position,
                            row, col));
                        
                        yield return new WaitForSeconds(timeNextFirePointer);
                    }
                }
            }
            
            // Gives the last shots time to land before EatMagicTime runs.
            yield return new WaitForSeconds(3 * timeNextFirePointer);
        }

        yield return null;
    }
}
