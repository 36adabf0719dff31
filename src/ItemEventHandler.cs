/*
 * Turns a press-and-drag across two board pieces into a swap and then plays out what that swap
 * does. Update polls input each frame through SwapItemListener, which takes the first and second
 * piece under the pointer and starts the Swap2ItemHandler coroutine. That coroutine swaps the two
 * cells of the shared static itemMatrix, sorts the pair into magic, boom, thunder, plain chain or
 * invalid, animates the move and hands removal to the eat, fire and puzzle helpers. It then sets
 * fillItemMatrix to activated, and Update starts a refill only once swapQueue and explodeBoomQueue
 * are zero and filling is false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using cookiestar;
using cookiestar.models;
using System;

/// <summary>
/// Class handle all event for Item: such as Check swap item, swap Item, 
/// exode Item,...
/// </summary>
public class ItemEventHandler : MonoBehaviour {
	private const float timeToWait = 0.02f;
	/// <summary>
	/// Indexed [row, col]; Swap2ItemHandler turns a piece's local position into an index as [row -
	/// 1 - y, x], so row 0 is the top of the board.
	/// </summary>
	public static Cookie[,] itemMatrix;						// Array item object

	private GameObject firstSelectItem;						// Item first selected
	private GameObject secondSelectItem;					// Item second selected
	/// <summary>
	/// Set on a press over a usable piece and cleared when the gesture ends; while it is false,
	/// holding the button does nothing.
	/// </summary>
	private bool isHold;									// Item isHold or free hold

	public EatHandler eatHandler;
	public FillingController fillingController;
	public FireController fireController;
	public PuzzleHandler puzzleHandler;

	public float waitMovingTime = 0.01f;
	float waitTime = timeToWait;

	public static IList poolItem = new ArrayList ();
	public static int poolItemSize = 100;
	public static int numberItemEachType = 10;

	/// <summary>
	/// Passed as the duration of every swap move, and also used to time the boom-and-thunder blast,
	/// which starts 2 × 0.5 / 3 ≈ 0.33 s after its effect begins.
	/// </summary>
	public static float swapTime = 0.5f;
	public static float fillingTime = 1.0f;

	/// <summary>
	/// Each duration is awaited after the matching effect, so removals finish before a refill is
	/// activated.
	/// </summary>
	public static readonly float collectItemDuration = 0.4f;
	public static readonly float explodeItemDuration = 0.42f;
	public static readonly float explodeBoomDuration = 0.6f;
	public static readonly float explodeThunderDuration = 0.5f;
	public static readonly float explodeMagicDuration = 0.55f;
	public static readonly float timeToBoost = 0.4f;

	/// <summary>
	/// When true after a chain is eaten, the swap coroutine waits an extra 2 × 0.55 = 1.1 s and
	/// then clears it.
	/// </summary>
	public static bool fireMagic = false;
	/// <summary>
	/// While true, input is ignored and a swap coroutine that is just starting waits and then
	/// abandons its swap.
	/// </summary>
	public static bool reseting = false;

	/// <summary>
	/// Number of swap coroutines that are running. It is raised before the coroutine starts and
	/// lowered at its end, and Update will not refill while it is above zero.
	/// </summary>
	public static int swapQueue = 0;
	public static int explodeBoomQueue = 0;

	public static bool filling = false;

	/// <summary>
	/// Tolerance handed to Common.MoveLocalObject for every swap move.
	/// </summary>
	public static readonly float epsilon = 0.05f;
	/// <summary>
	/// A piece counts as moving when either local coordinate is further than this from a whole
	/// number.
	/// </summary>
	public static readonly float noMovementThreshold = 0.0001f;

	/// <summary>
	/// Holds one of the four FILL_IEM_MATRIX values below; Update reacts only to ACTIVATED.
	/// </summary>
	public static int fillItemMatrix = 0;
	public static int FILL_IEM_MATRIX_DISABLE = 0;
	public static int FILL_IEM_MATRIX_ACTIVATED = 1;
	public static int FILL_IEM_MATRIX_FILLING = 2;
	public static int FILL_IEM_MATRIX_COMPLETE = 3;
	/// <summary>
	/// Chooses which of the two refill coroutines Update starts.
	/// </summary>
	public static bool hasZiczac = false;
	
	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () 
	{
		// Static fields keep their values after this instance is gone, so each start clears them
		// back to an idle board.
		swapQueue = 0;
		filling = false;
		hasZiczac = false;
		fireMagic = false;
		explodeBoomQueue = 0;
		reseting = false;
		fillItemMatrix = FILL_IEM_MATRIX_DISABLE;
	}

	/// <summary>
	/// Handler event swap
	/// </summary>
	void Update()
	{
			// Input is handled first each frame, and then the refill check runs.
			SwapItemListener();
		// Refill starts only when no swap or boom is running, no fill is in progress, and a
		// finished swap has set the state to ACTIVATED.
		if (swapQueue == 0 && explodeBoomQueue == 0 && !filling && fillItemMatrix == FILL_IEM_MATRIX_ACTIVATED)
		{
			if(hasZiczac == true)
			{
				StartCoroutine(fillingController.ZiczacFillItemMatrix());
			}
			else
			{
				StartCoroutine(fillingController.FillItemMatrix());
			}
		}
	}

	/// <summary>
	/// Count down wait time to wait for item stop moving
	/// </summary>
	void CountDownWaitTime()
	{
		// Counts down by frame time and stops once the value reaches zero or below; the last step
		// can leave it slightly negative.
		if (waitTime > 0)
			waitTime -= Time.deltaTime;
			
	}

	/// <summary>
	/// Sets the wait time to wait.
	/// </summary>
	void ResetWaitTime()
	{
	}

	void SwapItemListener()
	{	
		// Selection is accepted only during active play, with no win, loss, board reset, combo
		// instruction or combo in use.
		if (GamePlayController.isPlay == true
		    && GamePlayController.isWin == false
		    && GamePlayController.isFail == false
		    && reseting == false 
		    && ComboController.instructing == false 
		    && ComboController.usingCombo == false)
		{
			// Get mouse position
			
			Vector3 touchPosition = Input.mousePosition;
			GameObject obj = null;
			
			// "0" is the Input Manager button name that is checked here; the frame it goes down
			// starts a selection.
			if (Input.GetButtonDown("0"))
			{
				obj = GetObjectOnTouch(touchPosition);
				// A usable piece sits on whole-number coordinates, is the piece recorded in its
				// matrix cell, and is not locked by a swap that is running.
				if (obj != null && ! CheckMoving (obj) && CheckMatchPosition(obj) && GetClickedStatus(obj) == false)
				{
					// Only an empty selection takes the piece, and isHold lets the drag branch run
					// on later frames.
					if (firstSelectItem == null)
					{
						firstSelectItem = obj;
						secondSelectItem = null;						
						isHold = true;
					}
					
				}
				else
				{
					// Pressing on empty space or on an unusable piece cancels any selection.
					isHold = false;
					firstSelectItem = null;
					secondSelectItem = null;
				}
				
			}
			else if (isHold && Input.GetButton("0"))
			{
				// While the button is held, each frame casts again at the pointer; the second
				// piece is the first usable piece under it that Common.CompareTwoObject does not
				// match to the first.
				obj = GetObjectOnTouch(touchPosition);				
				if (obj != null && ! CheckMoving (obj) && CheckMatchPosition(obj) && GetClickedStatus(obj) == false)
				{
					if (firstSelectItem != null)
					{
						if (secondSelectItem == null 
						    && ! Common.CompareTwoObject(firstSelectItem ,obj))
						
						{
							secondSelectItem = obj;
							
							// Check ajac and position
							if(ItemHandler.CheckSwap2GameObject(firstSelectItem ,obj) == true)
							{
								ResetWaitTime();
								// The counter goes up before the coroutine starts, so Update
								// cannot start a refill between this frame and the start of the
								// swap.
								swapQueue ++;
								StartCoroutine(Swap2ItemHandler(firstSelectItem ,obj ,swapTime));
								// Locking both pieces makes GetClickedStatus reject them until the
								// coroutine unlocks them at its end.
								SetClickedStatus(firstSelectItem, true);
								SetClickedStatus(obj, true);
							}
							else
							{
								firstSelectItem = null;
								secondSelectItem = null;
							}
							
							// One attempt ends the gesture, whether it was accepted or not; a new
							// press is needed for the next swap.
							isHold = false;
						}
					}
					else
					{
						isHold = false;
						firstSelectItem = null;
						secondSelectItem = null;
					}
				}
				else
				{
					// Dragging onto empty space or onto an unusable piece ends the gesture and
					// clears the selection.
					isHold = false;
					firstSelectItem = null;
					secondSelectItem = null;
					 Debug.Log ("Input.GetButton: Vien chon khong hop le");
				}
			}
			else if (Input.GetButtonUp("0"))
			{
				// Releasing the button always clears the selection, even if no swap happened.
				firstSelectItem = null;
				secondSelectItem = null;
				isHold = false;
			}
			
		}
	}
	
	/// <summary>
	/// Turns the screen point into a world point and casts a zero-length 2D ray, which hits the
	/// collider at that point. Returns its object, or null when there is no hit.
	/// </summary>
	GameObject GetObjectOnTouch(Vector3 touchPosition)
	{
		Vector3 rayPos = Camera.main.ScreenToWorldPoint(touchPosition);
		Vector2 touchPos2D = new Vector2(rayPos.x,rayPos.y);
		
		// Raycast hit user touch input
		RaycastHit2D hit = Physics2D.Raycast(touchPos2D, Vector2.zero);
		if(hit)
		{
			return hit.transform.gameObject;
		}
		else
			return null;
	}
	
	/// <summary>
	/// Returns true when a piece is off the grid. For example, x = 2.3 is 0.3 from 2, which is more
	/// than 0.0001, so the piece is moving. A null or inactive object counts as not moving.
	/// </summary>
	public static bool CheckMoving(GameObject obj)
	{
		if (obj == null || ! obj.activeSelf)
			return false;
		
		float x = Mathf.Abs(obj.transform.localPosition.x - Mathf.RoundToInt(obj.transform.localPosition.x));
		float y = Mathf.Abs(obj.transform.localPosition.y - Mathf.RoundToInt(obj.transform.localPosition.y));
		
		if ((x > noMovementThreshold) || (y > noMovementThreshold))
		{
			Debug.Log("Object is moving !!!!!!!!");
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// True when the Cookie that FindItemWithGameObject returns holds this same object. Any
	/// exception, such as no item being found, is logged and gives false.
	/// </summary>
	public static bool CheckMatchPosition(GameObject obj)
	{
		if (obj == null || ! obj.activeSelf)
		{
			Debug.Log("CheckMatchPosition: GameObject is null");
			return false;
		}
		
		try
		{
			Cookie item = ItemHandler.FindItemWithGameObject(itemMatrix, obj);
			if (Common.CompareTwoObject(obj, item.GetGameObject()))
			{
				return true;
			}
			else
			{
					return false;
			}
		}
		catch
		{
			Debug.Log ("CheckMatchPosition: Not found item in CheckMatchPosition");
			return false;
		}
	}
	
	/// <summary>
	/// Writes the lock flag through Cookie.DisableSelect. A failed lookup is logged and ignored, so
	/// the piece stays as it was.
	/// </summary>
	void SetClickedStatus(GameObject obj, bool val)
	{
		try
		{
			if (obj != null)
			{ 
				Cookie item = ItemHandler.FindItemWithGameObject(itemMatrix ,obj);
				item.DisableSelect(val);
			}
		}
		catch (Exception e)
		{
			Debug.Log (e.Message);
		}
	}
	
	/// <summary>
	/// Reads the lock flag. A failed lookup is logged and treated as unlocked.
	/// </summary>
	bool GetClickedStatus(GameObject obj)
	{
		try
		{
			Cookie item = ItemHandler.FindItemWithGameObject(itemMatrix, obj);
			if (item.GetDisableSelect())
			{
				Debug.Log ("Vien da duoc click !!!!!!!!!!!!!!");
				return true;
			}
			else
			{
				return false;
			}
		}
		catch (Exception e)
		{
			Debug.Log ("GetClickedStatus: co loi");
			Debug.Log (e.Message);
			return false;
		}
	}
	
	/// <summary>
	/// Runs one swap from start to finish as a coroutine. It waits out any board reset, swaps the
	/// two matrix cells, and picks exactly one branch by the special types of the pair. Each
	/// resolving branch lowers puzzle moves, animates, removes pieces, waits for the effects and
	/// activates a refill; the last branch undoes the swap. Both pieces are unlocked and swapQueue
	/// is lowered at the end of every path.
	/// </summary>
	IEnumerator Swap2ItemHandler(GameObject a, GameObject b, float t)
	{
        // Positions and tags are read before anything moves, because every later index and effect
        // refers to the two original cells.
        Vector3 localPosa = a.transform.localPosition;
        Vector3 localPosb = b.transform.localPosition;
        string aTagName = a.tag;
        string bTagName = b.tag;

		// Cleared if a reset was running when the coroutine began; the swap is then dropped
		// without touching the matrix.
		bool checkValid = true;
		while (reseting == true)
		{
			yield return new WaitForSeconds(0.1f);
			checkValid = false;
		}

		if (checkValid == true)
		{
			// Cells live at integer local positions with y growing upward, while matrix rows grow
			// downward, so the row index is row - 1 - y. For example, with row = 8, a piece at
			// local y = 0 sits in matrix row 7. The matrix is swapped here, before any piece
			// moves, so every check below sees the board as it would be after the swap.
			Cookie tmpItem = itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)];
			itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)] = itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)];
			itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)] = tmpItem;

			// Each a-prefixed flag is computed from object b and each b-prefixed flag from object
			// a; after the matrix swap, object b sits in a's old cell.
			bool aCheckMagic = ItemHandler.CheckMagicGameObject (itemMatrix, b);
			bool bCheckMagic = ItemHandler.CheckMagicGameObject (itemMatrix, a);

			bool aCheckBoom = ItemHandler.CheckBoomGameObject (itemMatrix, b);
			bool bCheckBoom = ItemHandler.CheckBoomGameObject (itemMatrix, a);

			bool aCheckThunder = ItemHandler.CheckThunderGameObject (itemMatrix, b);
			bool bCheckThunder = ItemHandler.CheckThunderGameObject (itemMatrix, a);

			bool aCheckCanEat = ItemHandler.CheckCanEatGameObject (itemMatrix, b);
			bool bCheckCanEat = ItemHandler.CheckCanEatGameObject (itemMatrix, a);

            // Two magic pieces: the whole board is removed after the fire effect.
            if (aCheckMagic && bCheckMagic)
            {
                if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE))
                {
                    puzzleHandler.MinusMoves();
                }
                SupportController.support.ResetSuggestion();

                // Both moves use the same duration t, so waiting on the second one is enough to
                // know both have finished.
                StartCoroutine(Common.MoveLocalObject(a, localPosb, t, epsilon));
                yield return StartCoroutine(Common.MoveLocalObject(b, localPosa, t, epsilon));

                // The matrix is already swapped, so each cell's Cookie gets the position of the
                // cell it now occupies.
                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)].SetLocalPostion (localPosa);
                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)].SetLocalPostion (localPosb);

                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)].SetSelected (true);
                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)].SetSelected (true);

                Vector3 middle = Common.MidPoint(localPosa, localPosb);

                // Waits for the fire effect, then 0.55 + 0.4 = 0.95 s, before EatAllBoard, and
                // then 0.42 s more for its explosion.
                yield return StartCoroutine (fireController.FireMagicToAllMatrix (itemMatrix, a, b, middle));
                
                yield return new WaitForSeconds (explodeMagicDuration);
                yield return new WaitForSeconds (timeToBoost);
				
				itemMatrix = eatHandler.EatAllBoard (itemMatrix, explodeItemDuration);
				
				yield return new WaitForSeconds (explodeItemDuration);

                // Waits, checking every 0.05 s, until any running fill ends, so that the ACTIVATED
                // state is not set while a fill is still running.
                while (filling)
                {
                    yield return new WaitForSeconds(0.05f);
                }

                SetFillItemMatrix(FILL_IEM_MATRIX_ACTIVATED);
            }
            else if (aCheckMagic && !bCheckMagic && bCheckCanEat)
            {
                if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE))
                {
                    puzzleHandler.MinusMoves();
                }
                SupportController.support.ResetSuggestion();

                StartCoroutine(Common.MoveLocalObject(a, localPosb, t, epsilon));
                yield return StartCoroutine(Common.MoveLocalObject(b, localPosa, t, epsilon));

                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)].SetLocalPostion (localPosa);
                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)].SetLocalPostion (localPosb);

                
                
				yield return StartCoroutine (fireController.FireMagicToItems (itemMatrix, InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x), bTagName, !(bCheckBoom || bCheckThunder)));
				yield return new WaitForSeconds (2.0f * explodeMagicDuration);

				// Boom partner: matching pieces become booms, and after 0.4 s those booms explode
				// over 0.6 s. Thunder works the same way with a 0.42 s explosion; otherwise the
				// matching pieces are eaten straight away.
				if (bCheckBoom)
				{
					itemMatrix = fireController.BoostItemsToBooms (itemMatrix, bTagName);
					yield return new WaitForSeconds(timeToBoost);

					itemMatrix = eatHandler.EatBoostedBooms (itemMatrix, bTagName);
					yield return new WaitForSeconds (explodeBoomDuration);
				}
				else if (bCheckThunder)
				{
					itemMatrix = fireController.BoostItemsToThunders (itemMatrix, bTagName);
					yield return new WaitForSeconds(timeToBoost);

					itemMatrix = eatHandler.EatBoostedThunders (itemMatrix, bTagName);
					yield return new WaitForSeconds (explodeItemDuration);

				}
				else
				{
	                yield return new WaitForSeconds(timeToBoost);

					itemMatrix = eatHandler.EatMagicItemSwap (itemMatrix, InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x), bTagName);
	                yield return new WaitForSeconds(explodeItemDuration);
				}

                while (filling)
                {
                    yield return new WaitForSeconds(0.05f);
                }

                SetFillItemMatrix(FILL_IEM_MATRIX_ACTIVATED);
            }
            else if (!aCheckMagic && bCheckMagic && aCheckCanEat)
            {
                if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE))
                {
                    puzzleHandler.MinusMoves();
                }
                SupportController.support.ResetSuggestion();

                StartCoroutine(Common.MoveLocalObject(a, localPosb, t, epsilon));
                yield return StartCoroutine(Common.MoveLocalObject(b, localPosa, t, epsilon));

                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)].SetLocalPostion (localPosa);
                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)].SetLocalPostion (localPosb);

				yield return StartCoroutine (fireController.FireMagicToItems (itemMatrix, InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x), aTagName, !(aCheckBoom || aCheckThunder)));
				
				yield return new WaitForSeconds (2.0f * explodeMagicDuration);
				
				if (aCheckBoom)
				{
					itemMatrix = fireController.BoostItemsToBooms (itemMatrix, aTagName);
					yield return new WaitForSeconds(timeToBoost);
					
					itemMatrix = eatHandler.EatBoostedBooms (itemMatrix, aTagName);
					yield return new WaitForSeconds (explodeBoomDuration);
				}
				else if (aCheckThunder)
				{
					itemMatrix = fireController.BoostItemsToThunders (itemMatrix, aTagName);
					yield return new WaitForSeconds(timeToBoost);
					
					itemMatrix = eatHandler.EatBoostedThunders (itemMatrix, aTagName);
					yield return new WaitForSeconds (explodeItemDuration);
				}
				else
				{
					yield return new WaitForSeconds(timeToBoost);

					itemMatrix = eatHandler.EatMagicItemSwap (itemMatrix, InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x), aTagName);
					yield return new WaitForSeconds(explodeItemDuration);
				}

                while (filling)
                {
                    yield return new WaitForSeconds(0.05f);
                }

                SetFillItemMatrix(FILL_IEM_MATRIX_ACTIVATED);
            }
            else if (aCheckBoom && bCheckBoom)
            {
                if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE))
                {
                    puzzleHandler.MinusMoves();
                }
                SupportController.support.ResetSuggestion();

                StartCoroutine(Common.MoveLocalObject(a, localPosb, t, epsilon));
                yield return StartCoroutine(Common.MoveLocalObject(b, localPosa, t, epsilon));

                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)].SetLocalPostion (localPosa);
                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)].SetLocalPostion (localPosb);

				itemMatrix = eatHandler.EatBoomItemSwap ( itemMatrix, 
				                                         InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), 
				                                         Mathf.RoundToInt (localPosa.x) );

				yield return new WaitForSeconds (explodeBoomDuration);					

                while (filling)
                {
                    yield return new WaitForSeconds(0.05f);
                }

                SetFillItemMatrix(FILL_IEM_MATRIX_ACTIVATED);
            }
            else if (aCheckThunder && bCheckThunder)
            {
                if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE))
                {
                    puzzleHandler.MinusMoves();
                }
                SupportController.support.ResetSuggestion();

                StartCoroutine(Common.MoveLocalObject(a, localPosb, t, epsilon));
                yield return StartCoroutine(Common.MoveLocalObject(b, localPosa, t, epsilon));

                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)].SetLocalPostion (localPosa);
                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)].SetLocalPostion (localPosb);

				ItemHandler.CheckToChangeThunderType (itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)], 
				                                      itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)]);

				itemMatrix = eatHandler.EatThunderItemSwap ( itemMatrix, InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x) );
				itemMatrix = eatHandler.EatThunderItemSwap ( itemMatrix, InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x) );
				
				yield return new WaitForSeconds (explodeItemDuration);	
                while (filling)
                {
                    yield return new WaitForSeconds(0.05f);
                }

                SetFillItemMatrix(FILL_IEM_MATRIX_ACTIVATED);
            }
            else if ( (aCheckBoom && bCheckThunder) || 
                 (aCheckThunder && bCheckBoom) ) 
            {
                if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE))
                {
                    puzzleHandler.MinusMoves();
                }
                SupportController.support.ResetSuggestion();

                StartCoroutine(Common.MoveLocalObject(a, localPosb, t, epsilon));
                yield return StartCoroutine(Common.MoveLocalObject(b, localPosa, t, epsilon));

                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)].SetLocalPostion (localPosa);
                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)].SetLocalPostion (localPosb);

				itemMatrix[InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)].SetItemType (Cookie.normal);
				itemMatrix[InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)].SetItemType (Cookie.normal);

				int type = 0;
				int row_start = 0;
				int row_end = 0;

				int col_start = 0;
				int col_end = 0;

				// Vertical pair: the rows are the two cells' rows and the columns are x and x + 1.
				// On the last column x - 1 is used instead; for example, with col = 8 and x = 7,
				// the columns are 6 and 7.
				if (Mathf.RoundToInt (localPosa.x) == Mathf.RoundToInt (localPosb.x))
				{
					row_start = InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y);
					row_end = InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y);

					if (Mathf.RoundToInt (localPosa.x) < InitGamePlay.col - 1)
					{
						col_start = Mathf.RoundToInt (localPosa.x);
						col_end = Mathf.RoundToInt (localPosa.x) + 1;
					}
					else
					{
						col_start = Mathf.RoundToInt (localPosa.x) - 1;
						col_end = Mathf.RoundToInt (localPosa.x);
					}
				}
				else
				if (Mathf.RoundToInt (localPosa.y) == Mathf.RoundToInt (localPosb.y))
				{
					// Start and end follow drag direction, so start can be greater than end. For
					// example, with row = 8 and a.y = 3, row_start = 4 and row_end = 3. On the top
					// row, y-1 is used instead of y+1.
					col_start = Mathf.RoundToInt (localPosa.x);
					col_end = Mathf.RoundToInt (localPosb.x);
					if (Mathf.RoundToInt (localPosa.y) < InitGamePlay.row - 1)
					{
						row_start = InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y);
						row_end = InitGamePlay.row - 1 - (Mathf.RoundToInt (localPosb.y) + 1);
					}
					else
					{
						row_start = InitGamePlay.row - 1 - (Mathf.RoundToInt (localPosa.y) - 1);
						row_end = InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y);
					}
				}

				// The center of the 2×2 block, taken from the stored cell positions. For example,
				// block positions (3,4), (4,4), (3,5) and (4,5) give (3.5, 4.5).
				Vector3 mid_start = Common.MidPoint(itemMatrix[row_start, col_start].GetLocalPostion(), itemMatrix[row_start, col_end].GetLocalPostion());
				Vector3 mid_end = Common.MidPoint(itemMatrix[row_end, col_start].GetLocalPostion(), itemMatrix[row_end, col_end].GetLocalPostion());

				Vector3 middle = Common.MidPoint(mid_start, mid_end);

				// The effect is started without waiting for it, so the eats below are timed
				// against it. Rows are cleared after about 0.33 s, and columns 0.25 s after that.
				StartCoroutine(fireController.FireCombineBoomThunder (a, b, type, middle, explodeThunderDuration));

				yield return new WaitForSeconds(2.0f * swapTime / 3.0f);


				itemMatrix = eatHandler.h_EatCombineBoomAndThunder(itemMatrix, row_start, row_end);
				yield return new WaitForSeconds (explodeThunderDuration/2.0f);


				itemMatrix = eatHandler.v_EatCombineBoomAndThunder(itemMatrix, col_start, col_end);
				yield return new WaitForSeconds (explodeThunderDuration/2.0f);

                while (filling)
                {
                    yield return new WaitForSeconds(0.05f);
                }

                SetFillItemMatrix(FILL_IEM_MATRIX_ACTIVATED);
            }
            else if ( ItemHandler.CheckValidChainAtItem(itemMatrix, InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)) ||
                      ItemHandler.CheckValidChainAtItem(itemMatrix, InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)) )
            {
                if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE))
                {
                    puzzleHandler.MinusMoves();
                }
                SoundController.sound.MatchSwap();

                SupportController.support.HideInstruction();
                SupportController.support.ResetSuggestion();

                StartCoroutine(Common.MoveLocalObject(a, localPosb, t, epsilon));
                yield return StartCoroutine(Common.MoveLocalObject(b, localPosa, t, epsilon));

                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)].SetLocalPostion (localPosa);
                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)].SetLocalPostion (localPosb);

				// Chains at both cells are eaten; the second call works on the matrix returned by
				// the first.
				itemMatrix = eatHandler.EatValidChainAtItem (itemMatrix, InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x));
				itemMatrix = eatHandler.EatValidChainAtItem (itemMatrix, InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x));

				if(fireMagic == true)
				{
					yield return new WaitForSeconds(2.0f * explodeMagicDuration);
					fireMagic = false;
				}
				yield return new WaitForSeconds(explodeItemDuration);

                while (filling)
                {
                    yield return new WaitForSeconds(0.05f);
                }

                SetFillItemMatrix(FILL_IEM_MATRIX_ACTIVATED);
            }
            else
            {
                // No branch applied, so the matrix swap is undone: b's cell takes back the object
                // now in a's cell, and a's cell takes tmpItem. The pieces then animate to each
                // other's place and back, with each leg awaited.
                Debug.Log("Not valid move, restore position");
				SoundController.sound.WrongSwap();
                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosb.y), Mathf.RoundToInt (localPosb.x)] = itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)];
                itemMatrix [InitGamePlay.row - 1 - Mathf.RoundToInt (localPosa.y), Mathf.RoundToInt (localPosa.x)] = tmpItem;

                StartCoroutine(Common.MoveLocalObject(a, localPosb, t, epsilon));
                yield return StartCoroutine(Common.MoveLocalObject(b, localPosa, t, epsilon));

                StartCoroutine(Common.MoveLocalObject(a, localPosa, t, epsilon));
                yield return StartCoroutine(Common.MoveLocalObject(b, localPosb, t, epsilon));
            }
		}
		else
		{
			// A reset happened while the swap was waiting, so nothing moved and the matrix was
			// left as it was.
			Debug.Log("checkValid is false!!!!!!!");
			ResetWaitTime();
		}
		
		try
		{
			// Both pieces are unlocked on every path, so they can be selected again.
			SetClickedStatus(a, false);
			SetClickedStatus(b, false);
		}
		catch
		{
			Debug.Log ("Loi khi set clicked status");
		}
		
		// The guard keeps the count from going below zero.
		if (swapQueue > 0)
		{
			swapQueue --;
		}
		
		yield return null;
	}

    /// <summary>
    /// Each resolving swap branch calls this with ACTIVATED once no fill is running, which lets
    /// Update start the next refill.
    /// </summary>
    public static void SetFillItemMatrix(int val)
    {
        fillItemMatrix = val;
    }

}
