/*
 * Builds and runs the gameplay scene for a match-3 style board. On Start it scales the board,
 * switches on the UI for the current game mode, loads the level from a map file, and fills static
 * cell, item and score matrices that CellEventHandler, ItemEventHandler and ScoreHandler share. It
 * then plays the mission popup and the opening roll before it enables play. SetGameMode and, if
 * wanted, SetMapFileName must run before Start, because the mode and level setup read those
 * statics. Later, other code calls GetItemToFill for refill items and ResetBoard to fly a
 * replacement matrix into place. Grid cell (i, j) sits at local position (j, row - i - 1, 0), so
 * row 0 is the top row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using cookiestar;
using cookiestar.models;
using UnityEngine;

/// <summary>
/// A scene component that is also a container for static settings. GAME_MODE, levelConf and
/// mapFileName are static, so they keep their values from one scene load to the next and can be set
/// before this scene starts.
/// </summary>
public class InitGamePlay : MonoBehaviour
{
    //Singleton instance
    public static InitGamePlay initGamePlay;

    //Board size
    public static readonly int row = 8;
    public static readonly int col = 8;

    //Vector utils
    public static readonly Vector3 iVector = new Vector3(1f, 1f, 1f);
    public static readonly Vector3 eVector = new Vector3(0f, 0f, 0f);

    //Background
    public GameObject board;
    public GameObject topBar;
    public GameObject bottomBar;
    public GameObject cells;
    public GameObject play;
    public GameObject scores;
    public GameObject arcade;
    public GameObject puzzle;
    public GameObject challenge;
    public GameObject action;
    public GameObject cart;

    //Game mode handler
    public static String ARCADE = "Arcade";
    public static String PUZZLE = "Puzzle";
    public static String CHALLENGE = "Challenge";
    public static String ACTION = "Action";
    public ArcadeHandler arcadeHandler;
    public PuzzleHandler puzzleHandler;
    public ChallengeHandler challengeHandler;
    public ActionHandler actionHandler;
    public static string GAME_MODE;

    //Level config
    public static Level levelConf = new Level();

    //Scale
    public Vector3 boardScale;
    /// <summary>
    /// The point that every reshuffled item flies to during ResetBoard; speedMoveItemReseted is the
    /// speed of those moves.
    /// </summary>
    public Vector3 centerBoard;
    public Vector3 resetItemScale;
    public float speedMoveItemReseted;
    /// <summary>
    /// Sets the timing of the no-move box steps in ResetBoard, and with the box durations it sets
    /// how long each item waits before it flies back.
    /// </summary>
    public float timeMoveItemToCenter;
    /// <summary>
    /// The delay before a reset starts.
    /// </summary>
    private float timePreload = 0.5f;
    public int numberPointZiczac;
    //Cell prefabs
    public GameObject[] cellPrefabs;
    /// <summary>
    /// Indices into cellPrefabs; 0 and 1 are the two checkerboard backgrounds that InitCells picks
    /// with bgType % 2.
    /// </summary>
    public static readonly int PLATE_INDEX = 2;
    public static readonly int PLATEX2_INDEX = 3;
    public static readonly int VACANCY_INDEX = 4;
    public static readonly String BORDER_TOP = "border_top2";
    public static readonly String BORDER_BOTTOM = "border_bottom2";
    public static readonly String BORDER_RIGHT = "border_right2";
    public static readonly String BORDER_LEFT = "border_left2";
    public static readonly String BORDER_CORNER1 = "border_corner1";
    public static readonly String BORDER_CORNER2 = "border_corner2";
    public static readonly String BORDER_CORNER3 = "border_corner3";
    public static readonly String BORDER_CORNER4 = "border_corner4";
    public static readonly String CORNER1 = "corner1";
    public static readonly String CORNER2 = "corner2";
    public static readonly String CORNER3 = "corner3";
    public static readonly String CORNER4 = "corner4";


    //Normal item prefabs
    public GameObject[] typePrefabs;

    //Chocolate prefab
    public GameObject[] chocolatePrefabs;
    /// <summary>
    /// Indices into chocolatePrefabs for single-layer and double-layer chocolate.
    /// </summary>
    public static readonly int CHOCOLATE_INDEX = 0;
    public static readonly int CHOCOLATEX2_INDEX = 1;

    //Special prefab
    public GameObject[] boomPrefabs;
    public GameObject[] h_thunderPrefabs;
    public GameObject[] v_thunderPrefabs;
    public GameObject magicPrefab;
    public GameObject[] specialPrefabs;
    /// <summary>
    /// The number of special variants per cake type; specialPrefabs needs at least typeCakeNumber *
    /// specialNumber entries.
    /// </summary>
    public int specialNumber;
    /// <summary>
    /// Every 50th refill counted by countItemToCreateSpecial becomes a special item, unless the
    /// game is already won.
    /// </summary>
    private int numberToCreateSpecial = 50;
    private int countItemToCreateSpecial;

    //CookieStar Prefab
    public GameObject cookieStarPrefab;
    //Animal and gift prefabs
    public GameObject[] animalPrefabs;
    public GameObject giftPrefab;
    //Score prefab
    public GameObject scorePrefab;

    //Animation time
    private float startDuration = 1.6f;
    private float missionInDuration = 0.4f;
    private float missionDuration = 2.5f;
    private float missionOutDuration = 0.4f;

    //No move
    public GameObject noMoveBox;
    public float noMoveBoxMoveDuration = 1f;
    public float noMoveBoxShakeDuration = 1f;
    public float noMoveBoxOpenDuration = 0.334f;
    /// <summary>
    /// The no-move box rises from the bottom position, moves up to the top position when it leaves,
    /// and then drops back to the bottom.
    /// </summary>
    public Vector3 noMoveBoxBottomPos = new Vector3(0f, -6f, 0f);
    public Vector3 noMoveBoxTopPos = new Vector3(0f, 0.5f, 0f);

    //Filemap
    private static String mapFileName = "2_Level11";

    // Call awake for preloader initgame play
    void Awake()
    {
        // Keeps the first instance so that later copies don't replace the shared reference.
        if (initGamePlay == null)
        {
            initGamePlay = this;
        }
    }

    void Start()
    {
        // The order matters: InitGameMode and LoadMapFile need GAME_MODE, InitInstruction runs
        // after the level is parsed, and LoadLevel needs levelConf to be filled.
        SetScaleBoad();
        InitGameMode();
        LoadMapFile();
        SupportController.support.InitInstruction();
        LoadLevel();
        MusicController.music.PlayOnGamePlay();
        SoundController.sound.NotifyLetGo();
        // Logs the level number with two digits, for example level 7 becomes "07".
        PelneVia.pelneVia.SendLogScreen("Game Play - " + GAME_MODE + " - Level " + InitGamePlay.levelConf.level.ToString("00"));	
    }

    public static void SetGameMode(string gameMode)
    {
        Debug.Log("SetGameMode: " + gameMode);
        // Static, so it can be called from another scene before this one loads.
        GAME_MODE = gameMode;
    }

    private void InitGameMode()
    {
        // Only Arcade and Puzzle switch on the cart. A mode string that matches none of the four
        // switches on nothing.
        if (GAME_MODE.Equals(ARCADE))
        {
            arcade.SetActive(true);
            cart.SetActive(true);
        }
        else if (GAME_MODE.Equals(PUZZLE))
        {
            puzzle.SetActive(true);
            cart.SetActive(true);
        }
        else if (GAME_MODE.Equals(CHALLENGE))
        {
            challenge.SetActive(true);
        }
        else if (GAME_MODE.Equals(ACTION))
        {
            action.SetActive(true);
        }
    }

    //Load level
    private void LoadLevel()
    {

        // Cells must exist before their borders are set. Items are made next, and then ItemHandler
        // may supply a replacement matrix.
        InitCells();
        CellHandler.SetCellBorders(CellEventHandler.cellMatrix);
        InitPlay();
        Cookie[,] iMatrix = null;
        // A non-null result replaces the freshly built item matrix; a null result keeps it.
        iMatrix = ItemHandler.InitBoard(CellEventHandler.cellMatrix, ItemEventHandler.itemMatrix);
        if (iMatrix != null)
        {
            InitBoard(iMatrix);
        }
        StartCoroutine(StartPlayBoard());
    }

    // Set position and scale for board
    private void SetScaleBoad()
    {
        // Board and bars are multiplied by HomeController.ratioScale from their current scale, so
        // each call scales them again.
        board.transform.localScale = board.transform.localScale * HomeController.ratioScale;
        topBar.transform.localScale = topBar.transform.localScale * HomeController.ratioScale;
        bottomBar.transform.localScale = bottomBar.transform.localScale * HomeController.ratioScale;
        // Only the vertical offset is scaled, x is kept, and z is forced to 0.
        board.transform.localPosition = new Vector3(board.transform.localPosition.x, board.transform.localPosition.y * HomeController.ratioScale, 0f);
    }

    // Init Board
    private void InitBoard(Cookie[,] items)
    {
        // The positions come from the current item matrix before the swap, so every item in the
        // new matrix takes over the slot of the item at the same index.
        Vector3[,] originPositions = new Vector3[row, col];
        originPositions = ItemHandler.GetPositionItemInMatrix(CellEventHandler.cellMatrix, ItemEventHandler.itemMatrix);
        ItemEventHandler.itemMatrix = items;
        SetPositionForGameObjectInMatrix(originPositions);
    }

    // Start play
    private IEnumerator StartPlayBoard()
    {
        // The popup runs alone; the roll starts after in + shown time, for example 0.4 + 2.5 = 2.9
        // s, so it overlaps the popup's exit.
        StartCoroutine(PopupController.popup.PopupMissionDlg(missionInDuration, missionDuration, missionOutDuration));
        yield return new WaitForSeconds(missionInDuration + missionDuration);
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                // Starts one roll coroutine per cell, 64 in all, which run at the same time.
                StartCoroutine(RollingItem(ItemEventHandler.itemMatrix[i, j], startDuration));
            }
        }

        // Waits for startDuration only when play has an Animator; without one, play turns on at
        // once.
        Animator playAnimator = play.GetComponent<Animator>();
        if (playAnimator != null)
        {
            playAnimator.SetBool("isPlay", true);
            yield return new WaitForSeconds(startDuration);
            playAnimator.enabled = false;
        }
        // Input and the clock start only after the intro, so the player can't act while items
        // roll.
        GamePlayController.isPlay = true;
        TimeController.timeController.SetClockAnimation(true);
        SupportController.support.CheckToInstruct();
        // Any exception from the ad setup is swallowed, so the play start above is not affected.
        try
        {
            PelneVia.pelneVia.countRequestBanner = 0;
            PelneVia.pelneVia.countRequestInterstitial = 0;
            StartCoroutine(RequestAds());
        }
        catch
        {

        }
        yield return null;
    }

	private IEnumerator RequestAds() {
        // The banner shows 3.2 s after this starts, and the interstitial is requested 3.2 s after
        // that, at 6.4 s, with the default startDuration.
        yield return new WaitForSeconds(2f * startDuration);
        PelneVia.pelneVia.ShowBanner();
        yield return new WaitForSeconds(2f * startDuration);
        PelneVia.pelneVia.RequestInterstitial();
    }
    /// <summary>
    /// Each ad call sits in its own try block, so a failure in one does not skip the ones after it.
    /// </summary>
    void OnDestroy()
    {
        try
        {
            PelneVia.pelneVia.HideBanner();
        }
        catch (Exception e)
        {
            Debug.Log("OnDestroy in Ads method" + e.Message);
        }
        try
        {
            PelneVia.pelneVia.DestroyBannerFB();
            PelneVia.pelneVia.DestroyInterstitialFB();
        }
        catch (Exception e)
        {
            Debug.Log("OnDestroy in Ads method" + e.Message);
        }
        try
        {
            PelneVia.pelneVia.DestroyInterstitialFB();
        }
        catch (Exception e)
        {
            Debug.Log("OnDestroy in Ads method" + e.Message);
        }
    }

    //Rolling item in play board
    private IEnumerator RollingItem(Cookie item, float t)
    {
        // Items with no GameObject or no Animator finish at once; otherwise the rolling flag is on
        // for startDuration.
        GameObject obj = item.GetGameObject();
        if (obj != null)
        {
            Animator animator = obj.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetBool("isRolling", true);
                yield return new WaitForSeconds(startDuration);
                animator.SetBool("isRolling", false);
            }
        }
        yield return null;
    }

    //Set positions for gameObject
    private void SetPositionForGameObjectInMatrix(Vector3[,] positions)
    {
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                // Vacancy cells, chocolate, double chocolate, cookie, gift and selected items stay
                // where they are; only the other items get the new position.
                if (CellEventHandler.cellMatrix[i, j].GetCellType().Equals(Cell.vacancy)
                    || ItemEventHandler.itemMatrix[i, j].GetItemType().Equals(Cookie.chocolate)
                    || ItemEventHandler.itemMatrix[i, j].GetItemType().Equals(Cookie.chocolatex2)
                    || ItemEventHandler.itemMatrix[i, j].GetItemType().Equals(Cookie.cookie)
                    || ItemEventHandler.itemMatrix[i, j].GetItemType().Equals(Cookie.gift)
                    || ItemEventHandler.itemMatrix[i, j].GetSelected())
                    continue;
                // Sets both the stored logical position and the visible transform position.
                ItemEventHandler.itemMatrix[i, j].SetLocalPostion(positions[i, j]);
                GameObject obj = ItemEventHandler.itemMatrix[i, j].GetGameObject();
                if (obj != null)
                {
                    obj.transform.localPosition = positions[i, j];
                }

            }
        }
    }

    /// <summary>
    /// Same skip rules as SetPositionForGameObjectInMatrix, but it updates only the stored
    /// position. ResetBoard calls it once the items have already flown back on screen.
    /// </summary>
    private void SetPostionForItemInMatrix(Vector3[,] positions)
    {
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                if (CellEventHandler.cellMatrix[i, j].GetCellType().Equals(Cell.vacancy)
                    || ItemEventHandler.itemMatrix[i, j].GetItemType().Equals(Cookie.chocolate)
                    || ItemEventHandler.itemMatrix[i, j].GetItemType().Equals(Cookie.chocolatex2)
                    || ItemEventHandler.itemMatrix[i, j].GetItemType().Equals(Cookie.cookie)
                    || ItemEventHandler.itemMatrix[i, j].GetItemType().Equals(Cookie.gift)
                    || ItemEventHandler.itemMatrix[i, j].GetSelected())
                    continue;
                ItemEventHandler.itemMatrix[i, j].SetLocalPostion(positions[i, j]);

            }
        }
    }

    /***** Reset board when out of move *****/
    public IEnumerator ResetBoard(Cookie[,] items)
    {
        // Receives the replacement matrix, installs it at once, and animates the change over
        // several seconds.
        Debug.Log("ResetBoard");

        yield return new WaitForSeconds(timePreload);
        Vector3[,] tmpPositions = new Vector3[row, col];
        // Positions are captured from the old matrix before the swap; HandleResetItem sends each
        // new item at (i, j) back to the slot at that index.
        tmpPositions = ItemHandler.GetPositionItemInMatrix(CellEventHandler.cellMatrix, ItemEventHandler.itemMatrix);
        ItemEventHandler.itemMatrix = items;
        List<Vector3> ziczacLine = new List<Vector3>();
        ziczacLine = GetZiczacLineReseted();
        if (noMoveBox != null)
        {
            // Brings the no-move box to the origin and sets it open, waiting for the whole move
            // before items start flying.
            StartCoroutine(Common.MoveObject(noMoveBox, Vector3.zero, noMoveBoxMoveDuration, 0.01f));
            Animator animator = noMoveBox.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetBool("open", true);
            }
            yield return new WaitForSeconds(noMoveBoxMoveDuration);

        }

        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                if (CellEventHandler.cellMatrix[i, j].GetCellType().Equals(Cell.vacancy)
                    || ItemEventHandler.itemMatrix[i, j].GetItemType().Equals(Cookie.chocolate)
                    || ItemEventHandler.itemMatrix[i, j].GetItemType().Equals(Cookie.chocolatex2)
                    || ItemEventHandler.itemMatrix[i, j].GetItemType().Equals(Cookie.cookie)
                    || ItemEventHandler.itemMatrix[i, j].GetItemType().Equals(Cookie.gift)
                    || ItemEventHandler.itemMatrix[i, j].GetSelected())
                    continue;
                // Started for each movable item, and not waited for, so all items fly at once.
                StartCoroutine(HandleResetItem(ItemEventHandler.itemMatrix[i, j], ziczacLine, tmpPositions[i, j],
                    centerBoard, iVector, resetItemScale, speedMoveItemReseted));

            }
        }
        if (noMoveBox != null)
        {
            // Child 2 of the box gets sorting order 2 after one third of timeMoveItemToCenter, and
            // 8 again near the end of the sequence.
            yield return new WaitForSeconds(timeMoveItemToCenter / 3);
            noMoveBox.transform.GetChild(2).gameObject.GetComponent<Renderer>().sortingOrder = 2;
            yield return new WaitForSeconds(2 * timeMoveItemToCenter / 3);
            Animator animator = noMoveBox.GetComponent<Animator>();
            if (animator != null)
            {
                // The box closes, shakes, opens, closes, moves briefly to the top position in one
                // fifth of the move duration, then slides down to the bottom while the coroutine
                // waits a third of timeMoveItemToCenter.
                animator.SetBool("close", true);
                yield return new WaitForSeconds(noMoveBoxOpenDuration);
                animator.SetBool("close", false);
                animator.SetBool("shake", true);
                yield return new WaitForSeconds(noMoveBoxShakeDuration);
                animator.SetBool("shake", false);
                animator.SetBool("open", true);
                yield return new WaitForSeconds(noMoveBoxOpenDuration);
                animator.SetBool("close", true);
                yield return StartCoroutine(Common.MoveObject(noMoveBox, noMoveBoxTopPos, noMoveBoxMoveDuration / 5, 0.01f));
                StartCoroutine(Common.MoveObject(noMoveBox, noMoveBoxBottomPos, noMoveBoxMoveDuration, 0.01f));
                yield return new WaitForSeconds(timeMoveItemToCenter / 3);
                noMoveBox.transform.GetChild(2).gameObject.GetComponent<Renderer>().sortingOrder = 8;

            }
        }
        // Logical positions are written last, after the visible fly-back has had time to run.
        SetPostionForItemInMatrix(tmpPositions);
        yield return null;
    }

    private IEnumerator HandleResetItem(Cookie item, List<Vector3> zizacLine, Vector3 source,
        Vector3 targetIn, Vector3 startScale, Vector3 endScale, float speed)
    {
        // Each item gets its own random upper point, so items do not all follow the same arc.
        zizacLine = GetZiczacLineReseted();

        StartCoroutine(MoveZiczacItem(item, zizacLine, speed, ItemEventHandler.epsilon));
        // With the default shake 1 s and open 0.334 s, the wait is timeMoveItemToCenter + 1.768 s.
        yield return new WaitForSeconds(timeMoveItemToCenter + 1.1f * noMoveBoxShakeDuration + 2 * noMoveBoxOpenDuration);
        // The path [upper point, center] becomes [upper point, source], so the item rises above
        // the board and drops back into its slot.
        zizacLine.RemoveAt(zizacLine.Count - 1);
        zizacLine.Add(source);

        StartCoroutine(MoveZiczacItem(item, zizacLine, speed, ItemEventHandler.epsilon));
        yield return null;
    }

    /// <summary>
    /// Builds a two-point path: a point about 4 units above centerBoard, then centerBoard.
    /// </summary>
    private List<Vector3> GetZiczacLineReseted()
    {
        List<Vector3> result = new List<Vector3>();
        float xPoint = 0f;
        float yPoint = 0f;
        // The integer Random.Range excludes its upper bound, so this gives -10..10; after the
        // division the offset is -1.0..1.0 in steps of 0.1, for example -3 becomes -0.3.
        xPoint = UnityEngine.Random.Range(-10, 10 + 1);
        xPoint /= 10;

        yPoint = UnityEngine.Random.Range(-10, 10 + 1);
        yPoint /= 10;
        result.Add(new Vector3(centerBoard.x + xPoint, centerBoard.y + 4 + yPoint, centerBoard.z));

        result.Add(centerBoard);
        return result;
    }

    //Move a item in ziczac line
    private IEnumerator MoveZiczacItem(Cookie item, List<Vector3> zizacLine, float speed, float epsilon)
    {
        // Each leg is waited for before the next one starts, so the points are visited in list
        // order.
        GameObject obj = item.GetGameObject();

        if (obj != null)
        {
            for (int i = 0; i < zizacLine.Count; i++)
            {
                Vector3 dest = zizacLine[i];
                yield return StartCoroutine(Common.MoveLocalObjectBySpeed(obj, dest, speed, epsilon));
            }
        }
        yield return null;
    }

    // Init board
    private void InitCells()
    {
        // Builds the cell matrix from levelConf.map and lays out the checkerboard background under
        // cells.
        Debug.Log("InitCells");
        CellEventHandler.cellMatrix = new Cell[row, col];
        // bgType flips after each cell and once more after each row. With 8 columns, row 0 starts
        // with background 1, row 1 with 0, and so on, so neighbours alternate in both directions.
        int bgType = 1;
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                // The map entry is tested with Contains in this order, and the first match wins.
                if (levelConf.map[i, j].Contains(Cell.vacancy))
                {
                    // Vacancies get only the vacancy prefab and no checkerboard background.
                    GameObject cellObj = CreateCell(VACANCY_INDEX, new Vector3(j, row - i - 1, 0));
                    CellEventHandler.cellMatrix[i, j] = new Cell(cellObj, Cell.vacancy);
                }
                else if (levelConf.map[i, j].Contains(Cell.plate))
                {
                    // The background is created for its side effect of being parented under cells.
                    // The Cell keeps the plate object, not the background.
                    GameObject bg = CreateCell(bgType % 2, new Vector3(j, row - i - 1, 0));
                    GameObject cellObj = CreateCell(PLATE_INDEX, new Vector3(j, row - i - 1, 0));
                    CellEventHandler.cellMatrix[i, j] = new Cell(cellObj, Cell.plate);
                }
                else if (levelConf.map[i, j].Contains(Cell.platex2))
                {
                    GameObject bg = CreateCell(bgType % 2, new Vector3(j, row - i - 1, 0));
                    GameObject cellObj = CreateCell(PLATEX2_INDEX, new Vector3(j, row - i - 1, 0));
                    CellEventHandler.cellMatrix[i, j] = new Cell(cellObj, Cell.platex2);
                }
                else
                {
                    GameObject bg = CreateCell(bgType % 2, new Vector3(j, row - i - 1, 0));
                    CellEventHandler.cellMatrix[i, j] = new Cell(bg, Cell.normal);
                }
                bgType ^= 1;
            }
            bgType ^= 1;
        }

        // The scale is applied after all cells are parented, so every cell inherits it.
        cells.transform.localScale = boardScale;
    }

    // Create cell
    public GameObject CreateCell(int type, Vector3 position)
    {
        GameObject obj;
        // An index outside cellPrefabs returns null, and callers then store a Cell that holds
        // null.
        if (0 <= type && type < cellPrefabs.Length)
        {
            obj = Instantiate(cellPrefabs[type], position, Quaternion.identity) as GameObject;
            obj.transform.parent = cells.transform;
            obj.transform.localScale = iVector;
            obj.transform.localPosition = position;
            return obj;
        }
        return null;

    }

    // Init play
    private void InitPlay()
    {

        Debug.Log("Init play screen");
        // Both matrices are replaced on each call. Chocolate is tested first, then double
        // chocolate, then vacancy; anything else becomes a random normal item.
        ItemEventHandler.itemMatrix = new Cookie[row, col];
        ScoreHandler.scoreMatrix = new GameObject[row, col];
        int itemType = 0;
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                if (levelConf.map[i, j].Contains(Cookie.chocolate))
                {
                    GameObject obj = CreateChocolateItem(CHOCOLATE_INDEX, new Vector3(j, row - i - 1, 0));
                    ItemEventHandler.itemMatrix[i, j] = new Cookie(obj, Cookie.chocolate);
                    ItemEventHandler.itemMatrix[i, j].SetLocalPostion(obj.transform.localPosition);

                    ScoreHandler.scoreMatrix[i, j] = CreateScoreObject(obj.transform.localPosition);

                    // Set once any chocolate exists on the board.
                    if (!ItemEventHandler.hasZiczac)
                    {
                        ItemEventHandler.hasZiczac = true;
                    }
                    // A running static counter: single chocolate adds 1 and double adds 2, and
                    // nothing here resets it.
                    LockedController.lockItemNumber += 1;
                }
                else if (levelConf.map[i, j].Contains(Cookie.chocolatex2))
                {
                    GameObject obj = CreateChocolateItem(CHOCOLATEX2_INDEX, new Vector3(j, row - i - 1, 0));
                    ItemEventHandler.itemMatrix[i, j] = new Cookie(obj, Cookie.chocolatex2);
                    ItemEventHandler.itemMatrix[i, j].SetLocalPostion(obj.transform.localPosition);

                    ScoreHandler.scoreMatrix[i, j] = CreateScoreObject(obj.transform.localPosition);

                    if (!ItemEventHandler.hasZiczac)
                    {
                        ItemEventHandler.hasZiczac = true;
                    }
                    LockedController.lockItemNumber += 2;
                }
                else if (levelConf.map[i, j].Contains(Cell.vacancy))
                {
                    // Vacancies hold an empty Cookie with only a position and get no score object,
                    // so their scoreMatrix entry stays null.
                    ItemEventHandler.itemMatrix[i, j] = new Cookie();
                    ItemEventHandler.itemMatrix[i, j].SetLocalPostion(new Vector3(j, row - i - 1, 0));
                }
                else
                {

                    // The integer range excludes its upper bound, so the types run from 0 to
                    // typeCakeNumber - 1.
                    itemType = UnityEngine.Random.Range(0, levelConf.typeCakeNumber);
                    GameObject obj = CreateNormalItem(itemType, new Vector3(j, row - i - 1, 0));
                    ItemEventHandler.itemMatrix[i, j] = new Cookie(obj, Cookie.normal);
                    ItemEventHandler.itemMatrix[i, j].SetLocalPostion(obj.transform.localPosition);
                    ScoreHandler.scoreMatrix[i, j] = CreateScoreObject(obj.transform.localPosition);
                }
            }
        }
        play.transform.localScale = boardScale;
        scores.transform.localScale = boardScale;
    }

    // Create score
    private GameObject CreateScoreObject(Vector3 position)
    {
        // Score objects are created inactive under scores, at their item's local position.
        GameObject obj = Instantiate(scorePrefab, position, Quaternion.identity) as GameObject;
        obj.transform.SetParent(scores.transform);
        obj.transform.localPosition = position;
        obj.SetActive(false);
        return obj;
    }

    // Create object in playboard
    public GameObject CreateNormalItem(int type, Vector3 position)
    {
        GameObject obj;
        // An index outside typePrefabs is logged and returns null.
        if (0 <= type && type < typePrefabs.Length)
        {
            obj = Instantiate(typePrefabs[type], position, Quaternion.identity) as GameObject;
            obj.transform.parent = play.transform;
            obj.transform.localScale = iVector;
            obj.transform.localPosition = position;
            return obj;
        }
        else
        {
            Debug.Log("CreateItem: invalid index");
        }
        return null;
    }

    /// <summary>
    /// The same pattern as CreateNormalItem, but it uses chocolatePrefabs.
    /// </summary>
    private GameObject CreateChocolateItem(int type, Vector3 position)
    {
        Debug.Log("CreateChocolateItem");
        GameObject obj;
        if (0 <= type && type < chocolatePrefabs.Length)
        {
            obj = Instantiate(chocolatePrefabs[type], position, Quaternion.identity) as GameObject;
            obj.transform.parent = play.transform;
            obj.transform.localScale = iVector;
            obj.transform.localPosition = position;
            return obj;
        }
        else
        {
            Debug.Log("CreateChocolateItem: invalid index");
        }
        return null;
    }

    /***** Create pool *****/
    private void InitPoolItem()
    {
        // Each item cloned here is passed to AddToPool, which destroys it if it exists.
        ItemEventHandler.poolItem.Clear();
        for (int i = 0; i < levelConf.typeCakeNumber; i++)
        {
            for (int j = 0; j < ItemEventHandler.numberItemEachType; j++)
            {
                GameObject obj = CloneItem(typePrefabs[i], eVector);
                AddToPool(obj);
            }
        }
    }

    // Add item to pool
    public void AddToPool(GameObject obj)
    {
        if (obj != null)
        {
            Destroy(obj);
        }
    }

    // Get item to fill in the hole
    public GameObject GetItemToFill()
    {
        // The counter goes up on every call. A mode that matches none of the four returns null,
        // and any exception is logged and also returns null.
        try
        {
            countItemToCreateSpecial += 1;
            if (GAME_MODE.Equals(ARCADE))
            {
                // A cookie star takes priority and does not count toward the special cadence, so
                // the increment is undone.
                if (arcadeHandler.CheckToCreateCookieStar())
                {
                    countItemToCreateSpecial -= 1;
                    return CloneItem(cookieStarPrefab, eVector);
                }
                // Arcade never resets the counter and relies on the modulo, so specials fall on
                // refills 50, 100, 150 and so on.
                if (!GamePlayController.isWin && countItemToCreateSpecial % numberToCreateSpecial == 0)
                {
                    return CreateSpecialItem();

                }
                return GetFromPool();
            }
            else if (GAME_MODE.Equals(PUZZLE))
            {
                if (!GamePlayController.isWin && countItemToCreateSpecial % numberToCreateSpecial == 0)
                {
                    // Puzzle and the Challenge/Action branch reset the counter to 0 on each
                    // special, which gives the same every-50th spacing.
                    countItemToCreateSpecial = 0;
                    return CreateSpecialItem();
                }
                return GetFromPool();
            }
            else if (GAME_MODE.Equals(CHALLENGE) || GAME_MODE.Equals(ACTION))
            {
                // Like the cookie star, one animal (Challenge) or one gift (Action) is kept on
                // the board.
                if (!HasItemOnBoard(GAME_MODE.Equals(CHALLENGE) ? Cookie.animal : Cookie.gift))
                {
                    countItemToCreateSpecial -= 1;
                    // The animal index uses typeCakeNumber, so animalPrefabs needs at least that
                    // many entries.
                    return GAME_MODE.Equals(CHALLENGE)
                        ? CloneItem(animalPrefabs[UnityEngine.Random.Range(0, levelConf.typeCakeNumber)], eVector)
                        : CloneItem(giftPrefab, eVector);
                }
                if (!GamePlayController.isWin && countItemToCreateSpecial % numberToCreateSpecial == 0)
                {
                    countItemToCreateSpecial = 0;
                    return CreateSpecialItem();
                }
                return GetFromPool();
            }
            return null;
        }
        catch (Exception e)
        {
            Debug.Log("Errors when GetFromPool");
            Debug.Log(e.Message);
            return null;
        }
    }

    /// <summary>
    /// Scans every entry of the item matrix and returns on the first match; every entry must be
    /// non-null.
    /// </summary>
    private bool HasItemOnBoard(string type)
    {
        foreach (Cookie item in ItemEventHandler.itemMatrix)
        {
            if (item.GetItemType().Equals(type))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Creates a new random normal item at eVector each time; the try block turns any exception
    /// into null.
    /// </summary>
    private GameObject GetFromPool()
    {
        try
        {
            int itemType = UnityEngine.Random.Range(0, levelConf.typeCakeNumber);
            return CreateNormalItem(itemType, eVector);

        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            return null;
        }
    }
    private GameObject CreateSpecialItem()
    {
        // Picks one of typeCakeNumber * specialNumber prefabs; for example 5 types and 3 specials
        // give an index from 0 to 14.
        int specialID = UnityEngine.Random.Range(0, levelConf.typeCakeNumber * specialNumber);
        return CloneItem(specialPrefabs[specialID], eVector);
    }

    // Set time animation for special item in hint
    private void SetTimeBonusItemAnimation(GameObject obj, bool val)
    {

        Animator effAnimator = obj.transform.GetChild(1).gameObject.GetComponent<Animator>();
        if (effAnimator != null)
        {
            effAnimator.SetBool("isPlay", val);
        }

        Animator itemAnimator = obj.transform.GetChild(2).gameObject.GetComponent<Animator>();
        if (itemAnimator != null)
        {
            itemAnimator.SetBool("isPlay", val);
        }
    }

    /*********** Mapfile ***********/
    // Set map file
    public static void SetMapFileName(string fileName)
    {
        Debug.Log("SetMapFileName");
        // Null or empty names are ignored, and the previous name stays.
        if (fileName != null && fileName != String.Empty)
        {
            mapFileName = fileName;
        }
    }

    // Load mapfile
    private void LoadMapFile()
    {
        Debug.Log("LoadMapFile...");
        // The parsed level is read through levelConf right after this call.
        TextAsset fileAsset = MapParser.GetFileAsset(mapFileName);
        MapParser.GetLevel(fileAsset);
        if (GAME_MODE.Equals(ARCADE))
        {
            arcadeHandler.InitArcadeConstraints();
        }
        else if (GAME_MODE.Equals(PUZZLE))
        {
            // The Puzzle move bonus depends on level: below 10 adds 3, 10–39 adds 5, 40–59 adds 8,
            // and 60 or more adds 10; for example, level 25 gets 5 extra moves.
            if (InitGamePlay.levelConf.level < 10)
            {
                InitGamePlay.levelConf.move += 3;
            }
            else if (InitGamePlay.levelConf.level < 40)
            {
                InitGamePlay.levelConf.move += 5;
            }
            else if (InitGamePlay.levelConf.level < 60)
            {
                InitGamePlay.levelConf.move += 8;
            }
            else if (InitGamePlay.levelConf.level >= 60)
            {
                InitGamePlay.levelConf.move += 10;
            }
            // Runs after the bonus is added, so the puzzle setup sees the raised move count.
            puzzleHandler.InitPuzzleGameMode();
        }
        else if (GAME_MODE.Equals(CHALLENGE))
        {
            challengeHandler.InitChallengeConstraints();
        }
        else if (GAME_MODE.Equals(ACTION))
        {
            actionHandler.InitActionConstraints();
        }
    }

    /// <summary>
    /// A null prefab returns null. Otherwise the clone goes under play with unit scale at the given
    /// local position.
    /// </summary>
    public GameObject CloneItem(GameObject obj, Vector3 position)
    {
        if (obj != null)
        {
            GameObject newObj = Instantiate(obj, position, Quaternion.identity) as GameObject;
            newObj.transform.parent = play.transform;
            newObj.transform.localScale = iVector;
            newObj.transform.localPosition = position;
            return newObj;
        }
        return null;
    }
}
