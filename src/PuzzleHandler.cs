/*
 * Runs the move-limited collect mode. It loads the move count and builds one target icon per
 * configured collect type, then lowers moves as the player plays and counts down each type's
 * remaining target as pieces fly into its icon. Score and moves are static and read through static
 * getters, and UpdateScore counts the score text up toward the total. CheckMoves decides the
 * outcome: out of moves with targets unmet loads the failure dialog, and all targets met starts
 * completion. Completion waits for the board to settle, fires one pointer per leftover move at
 * selected items and then runs EatMagicTime.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using cookiestar;
using cookiestar.models;

public class PuzzleHandler : MonoBehaviour {
	public FireController fireController;
    public EatHandler eatHandler;
	public Text scoreText;
	public Text moveRemainText;
    public GameObject moveBg;
    public GameObject targetBg;

    public Vector2 sizeOfTargetBg;
    public Vector2 sizeOfType;

    public string targetRemainName;
    public string collectName;
    public GameObject finishPrefab;
    public GameObject[] targetPrefabs;
    

    /// <summary>
    /// TYPEn strings are matched against levelConf.collectType; the matching TYPEn_INDEX picks the
    /// icon prefab from targetPrefabs.
    /// </summary>
    public static readonly string TYPE1 = "Type1";
    public static readonly string TYPE2 = "Type2";
    public static readonly string TYPE3 = "Type3";
    public static readonly string TYPE4 = "Type4";
    public static readonly string TYPE5 = "Type5";
    public static readonly string TYPE6 = "Type6";

    public static readonly int TYPE1_INDEX = 0;
    public static readonly int TYPE2_INDEX = 1;
    public static readonly int TYPE3_INDEX = 2;
    public static readonly int TYPE4_INDEX = 3;
    public static readonly int TYPE5_INDEX = 4;
    public static readonly int TYPE6_INDEX = 5;

    /// <summary>
    /// Added to levelConf.move itself, not to a copy, in InitPuzzleGameMode.
    /// </summary>
    private const int movesExtra=0;

    /// <summary>
    /// Static so GetNumberMove can read it without an instance; FirePointer and MinusMoves both
    /// decrement it.
    /// </summary>
    private static int moves;
    /// <summary>
    /// currentScore is what scoreText last settled on, and score is the real total; UpdateScore
    /// walks the text from one to the other.
    /// </summary>
    private static int currentScore;
    private static int score;
	public Text levelTxt;

	private Vector3 finishObjectPosition = new Vector3(20, 0, 0);
	private Vector3 finishObjectScale = new Vector3(0.5f, 0.5f, 1);

    private IDictionary<string, Text> collectTargetText = new Dictionary<string, Text>();

    private IDictionary<string, int> collectTarget = new Dictionary<string, int>();
    private IDictionary<string, GameObject> collectObjects = new Dictionary<string, GameObject>();

    public static int sortingOrderCollected = 6;
    /// <summary>
    /// collectDuration and epsilon are handed to Common.ScaleLocalObject and Common.MoveObject for
    /// the fly-to-icon animation.
    /// </summary>
    private float collectDuration = 6.0f;
    private float epsilon = 0.1f;

    private Vector3 collectScale = new Vector3(0.4f, 0.4f, 1);

    private float notifyDuration = 1.0f;
    private int scoreEachCollect = 50;
    private float timeNextFirePointer = 0.33f;

    void Start()
    {
       
		score = 0;
		currentScore = 0;
		scoreText.text = score.ToString();
    }

	/// <summary>
	/// Needs InitGamePlay.levelConf already loaded; the level is shown in two digits, so level 7
	/// displays as "07".
	/// </summary>
	public void InitPuzzleGameMode()
	{   
		if (levelTxt != null) {
			levelTxt.text = InitGamePlay.levelConf.level.ToString ("00");
		}			
        InitGamePlay.levelConf.move += movesExtra;
		SetMoves(InitGamePlay.levelConf.move);
        InitCollectType();
        ScoreProgressController.scoreProgressController.InitScoreProgress();
    }
	public static int GetNumberMove()
	{
		return moves;
	}
    void SetMoves(int val)
    {
        moves = val;
        moveRemainText.text = moves.ToString();
    }

    /// <summary>
    /// Unknown type strings are skipped but still advance i, so icon slot and collectTarget index
    /// stay aligned with the config. Any exception, such as a duplicate type key, is logged and
    /// stops the remaining types.
    /// </summary>
    void InitCollectType()
    {
        Debug.Log("InitCollectType...........");
        try
        {
            int numberType = InitGamePlay.levelConf.collectType.Length;
            for (int i = 0; i < numberType; i++)
            {
                string collectTypeStr = InitGamePlay.levelConf.collectType[i];

                if (TYPE1.Equals(collectTypeStr))
                {
                    CreateCollectType(collectTypeStr, TYPE1_INDEX, numberType, i);
                }
                else if (TYPE2.Equals(collectTypeStr))
                {
                    CreateCollectType(collectTypeStr, TYPE2_INDEX, numberType, i);
                }
                else if (TYPE3.Equals(collectTypeStr))
                {
                    CreateCollectType(collectTypeStr, TYPE3_INDEX, numberType, i);
                }
                else if (TYPE4.Equals(collectTypeStr))
                {
                    CreateCollectType(collectTypeStr, TYPE4_INDEX, numberType, i);
                }
                else if (TYPE5.Equals(collectTypeStr))
                {
                    CreateCollectType(collectTypeStr, TYPE5_INDEX, numberType, i);
                }
                else if (TYPE6.Equals(collectTypeStr))
                {
                    CreateCollectType(collectTypeStr, TYPE6_INDEX, numberType, i);

                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log("Errors In InitCollectType");
            Debug.Log(e.Message);
        }
    }

    /// <summary>
    /// The first two targets sit side by side at x = -30 + indexTarget * 60, which gives -30 and
    /// 30. They are lifted to y = 20 when there are three or more targets, and every later target
    /// is placed at (0, -20).
    /// </summary>
    void CreateCollectType(string typeName, int indexType, int numberType, int indexTarget)
    {
        if (0 <= indexType && indexType < targetPrefabs.Length)
        {
            GameObject targetObj = (GameObject)Instantiate(targetPrefabs[indexType],
                InitGamePlay.eVector,
                 Quaternion.identity);

            targetObj.transform.SetParent(targetBg.transform);

            if (indexTarget <= 1)
            {
                float offSetY = 0;
                if (numberType >= 3)
                {
                    offSetY = 20;
                }
                targetObj.transform.localPosition = new Vector3(-30 + indexTarget * 60,
                    offSetY,
                    0);
            }
            else
            {
                targetObj.transform.localPosition = new Vector3(0,
                    -20,
                    0);
            }
			targetObj.transform.localScale = 0.7f * InitGamePlay.iVector;

            if (targetObj != null)
            {
                GameObject type_remain = Common.GetChildGameObjectByName(targetObj, targetRemainName);
                GameObject collect_obj = Common.GetChildGameObjectByName(targetObj, collectName);
                // Registers the remaining count, its Text and the icon under typeName;
                // Dictionary.Add throws on a repeated typeName.
                if (type_remain != null && collect_obj != null)
                {
                    Text typeNumberRemain = type_remain.GetComponent<Text>();
                    typeNumberRemain.text = InitGamePlay.levelConf.collectTarget[indexTarget].ToString();
                    collectTarget.Add(typeName, InitGamePlay.levelConf.collectTarget[indexTarget]);
                    collectTargetText.Add(typeName, typeNumberRemain);
                    collectObjects.Add(typeName, collect_obj);

                }
            }

        }
    }

    /// <summary>
    /// Ends play once moves reach zero or every target is met. A call when play is already off or
    /// no moves remain also sets isPlay false.
    /// </summary>
    public void MinusMoves()
    {
        if (GamePlayController.isPlay && moves > 0)
        {
            moves--;
            SetMoves(moves);
            if (moves == 0 || CheckCompleteCollect())
            {
			  GamePlayController.isPlay = false;
            }

        }
        else
        {
            GamePlayController.isPlay = false;
        }
    }
    public int GetMoves()
    {
        return moves;
    }

    /// <summary>
    /// Fails only when moves are zero and targets are unmet; met targets start completion whatever
    /// moves remain, and unmet targets with moves left do nothing.
    /// </summary>
    public void CheckMoves()
    {
        if (moves == 0 && !CheckCompleteCollect())
        {
            GamePlayController.isPlay = false;
            GamePlayController.isFail = true;
            GamePlayController.gamePlayController.LoadGameFailureDlg();
        }
        else if(CheckCompleteCollect())
        {
            StartCoroutine(HandleCompleteGame());
        }
    }
    /// <summary>
    /// Stops play, shows the complete-target popup after half a second, then polls every 0.3 s
    /// until the board is not filling, no magic is firing and the fill matrix reports complete.
    /// Only then is isWin set and the leftover-move pointers fired.
    /// </summary>
    IEnumerator HandleCompleteGame()
    {
	    GamePlayController.isPlay = false;
        yield return new WaitForSeconds(notifyDuration/2);
        PopupController.popup.PopupCompleteTargetDlg(notifyDuration);
        yield return new WaitForSeconds(notifyDuration);
        while (ItemEventHandler.filling||ItemEventHandler.fireMagic||!ItemEventHandler.fillItemMatrix.Equals( ItemEventHandler.FILL_IEM_MATRIX_COMPLETE))
        {
            yield return new WaitForSeconds(0.3f);
        }

		GamePlayController.isWin = true;
        yield return StartCoroutine(FirePointer());
        yield return StartCoroutine(eatHandler.EatMagicTime());
    }

    /// <summary>
    /// The total changes at once; only the on-screen text catches up frame by frame.
    /// </summary>
    public IEnumerator HandleBonusScore(int bonus)
    {
        score += bonus;
        StartCoroutine(UpdateScore());
        yield return null;
    }
    /// <summary>
    /// Steps the text by 10 per frame, so going from 120 to 170 shows 120, 130, and so on up to 170
    /// over six frames, after which currentScore takes the total.
    /// </summary>
    IEnumerator UpdateScore()
    {
        
        if (currentScore < score)
        {

            for (int i = currentScore; i <= score; i+=10)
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
    /// Uses the first key that contains tagName as a substring; returns true only if that type
    /// still has a positive remaining count, and false when no key matches.
    /// </summary>
    public bool CheckInCollectType(string tagName)
    {
        foreach(string key in collectTarget.Keys)
        {
            
            if (key.Contains(tagName))
            {
                int tmp = 0;
                try
                {
                    collectTarget.TryGetValue(key, out tmp);
                    if (tmp > 0)
                        return true;
                    else
                        return false;
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.Message);
                }
                break;
                
            }
        }

        return false;
    }

    /// <summary>
    /// Raises the piece's sorting order even when its tag matches no target. For the first key
    /// containing the tag, the count drops by one but never below zero, by removing and re-adding
    /// the key. The fly animation starts with the new count, so a type already at zero still
    /// animates with val 0.
    /// </summary>
    public void CollectType(Cookie item)
    {
        GameObject clone = item.GetGameObject(); 
        if (clone != null)
        {
            clone.GetComponent<Renderer>().sortingOrder = sortingOrderCollected;

            foreach (string key in collectTarget.Keys)
            {

                if (key.Contains(clone.tag))
                {
                    int tmp = 0;
                    try
                    {
                        collectTarget.TryGetValue(key, out tmp);
                        if (tmp > 0)
                        {
                            tmp--;
                            collectTarget.Remove(key);
                            collectTarget.Add(key, tmp);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                    if (tmp >= 0)
                    {
                        StartCoroutine(HandleCollectType(item, key, tmp));
                    }
                    break;

                }
            }
        } 
    }

    /// <summary>
    /// val is the remaining count after this piece. After any magic wait it awards 50 points, plays
    /// the collect animation for collectItemDuration, and flies to the icon only if one was found.
    /// At val 0 the icon parent's child 1 is hidden and a finish marker is added under the icon;
    /// otherwise the count text is updated. In both branches the piece is hidden and returned to
    /// the pool.
    /// </summary>
    IEnumerator HandleCollectType(Cookie item, string typeName, int val)
    {

        GameObject obj = item.GetGameObject();
        if (ItemEventHandler.fireMagic)
        {
            yield return new WaitForSeconds(2* ItemEventHandler.explodeMagicDuration);
        }
        if (obj != null)
        {
            

            GameObject collectObj;
            try
            {
                collectObjects.TryGetValue(typeName, out collectObj);
			
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                collectObj = null;
            }

            ScoreHandler.scoreHandler.BonusScore(item, scoreEachCollect);

            Animator anim = obj.GetComponent<Animator>();
            if (anim != null)
            {
                anim.SetBool("isCollect", true);
				yield return new WaitForSeconds(ItemEventHandler.collectItemDuration);
            }

            if (collectObj != null && obj != null)
            {

                // Scaling is started without waiting so it runs alongside the awaited move toward
                // the icon.
                StartCoroutine(Common.ScaleLocalObject(obj, collectScale, collectDuration, epsilon));
                yield return StartCoroutine(Common.MoveObject(obj, collectObj.transform.position, collectDuration, epsilon));


                try
                {
                    Text collectTargetTxt;
                    collectTargetText.TryGetValue(typeName, out collectTargetTxt);
                    if (val == 0)
                    {
                        collectObj.transform.parent.GetChild(1).gameObject.SetActive(false);

                        GameObject finishObj = (GameObject)Instantiate(finishPrefab,
                                                                       InitGamePlay.eVector,
                                                                       Quaternion.identity);
                        if (finishObj != null)
                        {
                            finishObj.transform.SetParent(collectObj.transform);
                            finishObj.transform.localPosition = finishObjectPosition;
                            finishObj.transform.localScale = finishObjectScale;
                        }
                    }
                    else
                    {
                        collectTargetTxt.text = val.ToString();
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.Message);
                }

                if (obj != null)
                {
                    obj.GetComponent<Renderer>().enabled = false;
                    
                    InitGamePlay.initGamePlay.AddToPool(obj);
                 

                }
                
            }
            else
            {
                // Without an icon the piece does not fly; the same counter update runs, any
                // exception from it is logged, and the piece still goes back to the pool.
                try
                {
                    Text collectTargetTxt;
                    collectTargetText.TryGetValue(typeName, out collectTargetTxt);
                    if (val == 0)
                    {
                        collectObj.transform.parent.GetChild(1).gameObject.SetActive(false);

                        GameObject finishObj = (GameObject)Instantiate(finishPrefab,
                                                                       InitGamePlay.eVector,
                                                                       Quaternion.identity);
                        if (finishObj != null)
                        {
                            finishObj.transform.SetParent(collectObj.transform);
                            finishObj.transform.localPosition = finishObjectPosition;
                            finishObj.transform.localScale = finishObjectScale;
                        }
                    }
                    else
                    {
                        collectTargetTxt.text = val.ToString();
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.Message);
                }
                if (obj != null)
                {
                    obj.GetComponent<Renderer>().enabled = false;
                    InitGamePlay.initGamePlay.AddToPool(obj);
                }

            }


                
        }
        yield return null;
    }

    /// <summary>
    /// True when no type has a positive count, which includes a level with no collect targets at
    /// all.
    /// </summary>
    public bool CheckCompleteCollect()
    {
        int tmp = 0;
        foreach (string key in collectTarget.Keys)
        {
            try
            {
                collectTarget.TryGetValue(key, out tmp);
                if (tmp > 0)
                    return false;

            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                return false;
            }
            
        }
        return true;
    }

    /// <summary>
    /// Runs only with moves left. After the magic-time popup, ItemHandler picks the items for the
    /// remaining moves, and the board is scanned row by row. Each selected item on a non-vacancy
    /// cell uses one move and gets a pointer fired from the move display, 0.33 s apart.
    /// </summary>
    IEnumerator FirePointer()
    {
        if (moves > 0)
        {
            yield return new WaitForSeconds(notifyDuration/5);
            PopupController.popup.PopupMagicTimeDlg(notifyDuration);

            yield return new WaitForSeconds(notifyDuration);

            ItemEventHandler.itemMatrix =
                ItemHandler.GetItemsToFirePointer(CellEventHandler.cellMatrix,
                                                  ItemEventHandler.itemMatrix, moves);
            for (int rowIndex = 0; rowIndex < InitGamePlay.row; rowIndex++)
            {
                for (int colIndex = 0; colIndex < InitGamePlay.col; colIndex++)
                {
                    if (ItemEventHandler.itemMatrix[rowIndex, colIndex].GetGameObject() != null &&
                        ItemEventHandler.itemMatrix[rowIndex, colIndex].GetSelected() &&
                        !CellEventHandler.cellMatrix[rowIndex, colIndex].GetCellType().Equals(Cell.vacancy))
                    {

                        // If more items are selected than moves remain, later pointers still fire
                        // while the counter stays at zero.
                        if (moves > 0)
                        {
                            moves--;
                            moveRemainText.text = moves.ToString();
                        }

                        SoundController.sound.FirePointerMove();

                        StartCoroutine(fireController.FirePointer(moveBg.transform.position, 
                                                                ItemEventHandler.itemMatrix[rowIndex, colIndex].GetGameObject().transform.position,
                                                                   rowIndex, colIndex));
                        yield return new WaitForSeconds(timeNextFirePointer);

                    }

                }
            }

            // A final wait of 3 × 0.33 s, about one second, lets the last pointers land before
            // EatMagicTime starts.
            yield return new WaitForSeconds(3*timeNextFirePointer);
        }
      
        yield return null;
    }
  
}
