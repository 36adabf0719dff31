/*
 * Refills the board after pieces are removed and decides what follows once the pieces settle.
 * FillItemMatrix scans each column from the bottom and moves the nearest unselected piece above
 * into each selected playable cell. It leaves the gap when the first such piece is chocolate, and
 * spawns a new piece above the board when nothing is left; FallingItem animates each move. After
 * waiting for the longest fall it does one of three things: runs ZiczacFillItemMatrix, which
 * slides pieces diagonally along paths from GetZiczacItemsList and then restarts FillItemMatrix;
 * eats a new chain and requests another fill; or runs the mode's end-of-turn checks and hints.
 * Every pass reads and replaces cells of the static ItemEventHandler.itemMatrix, where row i maps
 * to local y = row - 1 - i and column j maps to x = j.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using cookiestar;
using cookiestar.models;

public class FillingController : MonoBehaviour {
	//------------------SCITPTS------------------------------------------
	public EatHandler eatHandler;
	/// <summary>
	/// Scene references used once a fill settles: eatHandler removes new chains, and the mode
	/// handlers check goals and collect cookie stars and gifts.
	/// </summary>
	public ArcadeHandler arcadeHandler;
	public PuzzleHandler puzzleHandler;
	public ChallengeHandler challengeHandler;
	public ActionHandler actionHandler;
	//-------------------------------------------------------------------
	//-----------------CHARACTERS----------------------------------------
	public string autoBoomName;
	/// <summary>
	/// Name prefixes tested against a spawned object's name in CreateItem, in that method's order,
	/// with the first match deciding the type; an object that matches none becomes a plain Cookie.
	/// </summary>
	public string h_autoThunderName;
	public string v_autoThunderName;
	public string autoMagicName;
	public string fruitName;
	public string timeName;
	public string scorex2Name;
	public string cookieStarName;
	public string giftName;
	public string animalName;
	//-------------------------------------------------------------------
	//-----------------HANDLER-------------------------------------------
	public float timeScale;
	/// <summary>
	/// Speed handed to ItemHandler.MoveItemBySpeed for every straight fall and every diagonal leg.
	/// </summary>
	public float speed;

	//------------------BOUNCE PROPERTIES-------------------------------
	private float loadFrameTime = 0.005f;
	/// <summary>
	/// Each landing bounce runs in two halves of bounceTime / 2 = 0.1 s each, and FillItemMatrix
	/// also waits one full bounceTime before it looks for new chains.
	/// </summary>
	private float bounceTime = 0.2f;
	private Vector3 bounceScale = new Vector3(1.1f, 0.85f, 1f);
	private Vector3 bounceVector = new Vector3(0f, -0.1f, 0f);
	//-------------------------------------------------------------------
	//--------------FALLING COOKIE STAR PROPERTIES-----------------------
	private bool hasCookieStar = false;
	//-------------------------------------------------------------------

	//-------------GENERATE ITEM BY OBJECT-------------------------------

	/* Tao ra item */
	private Cookie CreateItem(GameObject obj) {
		// Returns null only when obj is null. Spawning a cookie star also sets hasCookieStar,
		// which is read when the board settles, and plays a sound; spawning an animal plays its
		// own sound.
		Cookie item = null;
		if(obj != null) {
			if(obj.name.StartsWith(autoBoomName)) {
				item = new Cookie(obj, Cookie.autoBoom);
			}
			else if(obj.name.StartsWith(h_autoThunderName)) {
				item = new Cookie(obj, Cookie.h_autoThunder);
			}
			else if(obj.name.StartsWith(v_autoThunderName)) {
				item = new Cookie(obj, Cookie.v_autoThunder);
			}
			else if(obj.name.StartsWith(autoMagicName)) {
				item = new Cookie(obj, Cookie.autoMagic);
			}
			else if(obj.name.StartsWith(fruitName)) {
				item = new Cookie(obj, Cookie.fruit);
			}
			else if(obj.name.StartsWith(timeName)) {
				item = new Cookie(obj, Cookie.time);
			}
			else if(obj.name.StartsWith(scorex2Name)) {
				item = new Cookie(obj, Cookie.scorex2);
			}
			else if(obj.name.StartsWith(cookieStarName)) {
				item = new Cookie(obj, Cookie.cookie);
				hasCookieStar = true;
				SoundController.sound.CreateCookie();
			}
			else if(obj.name.StartsWith(giftName)) {
				item = new Cookie(obj, Cookie.gift);
			}
			else if(obj.name.StartsWith(animalName)) {
				item = new Cookie(obj, Cookie.animal);
				SoundController.sound.CreateAnimal();
			}
			else {
				item = new Cookie(obj);
			}
			// While the booster power is on, every new piece except cookie stars, animals and
			// gifts has its Animator's isCollect flag set as soon as it is created.
			if(ScoreHandler.isBoosterPower && 	!item.GetItemType().Equals(Cookie.cookie) && 
												!item.GetItemType().Equals(Cookie.animal) && 
												!item.GetItemType().Equals(Cookie.gift)) 
			
			{
				Animator anim = obj.GetComponent<Animator>();
				if(anim != null) {
					anim.SetBool("isCollect", true);
				}
			}
		}
		return item;
	}

	/* Lap day ma tran item
	 * Duyet theo chieu dong roi sau do di nguoc len tren
	 * 1) Moi cot
	 * -> Neu o can lap day la null va item phia tren la khong chon
	 * -> Lap day o vi tri do
	 * 2) Moi cot
	 * -> di tu duoi cua ma tran len tren
	 * -> Neu khong tim thay phan tu khac null
	 * -> Tao 1 phan tu moi o tren
	 * 
	 * Duyet nguoc tu duoi len tren
	 * Neu o hien tai duoc chon va khong bi null thi tim o dau xuong vi tri can lap day
	 * Neu co phan tu khac null thi hoan doi vi tri
	 * Neu ko co thi tao mai o vi tri do voi loai random
	 */
	public IEnumerator FillItemMatrix() {
		// Marks a fill pass as running. HandleCookieStar and HandleGift poll this flag, and it is
		// cleared only after the chain check below finds nothing more to fill.
		ItemEventHandler.filling = true;
		// Longest vertical distance any piece travels in this pass, across all columns; it sets
		// how long the pass waits before checking the board again.
		float distanceMax = 0f;
		try {
			for(int j = 0; j < InitGamePlay.col; j++) {
				// Counts the pieces spawned in this column, so each new piece starts one unit
				// above the previous one.
				int spawnedCount = 0;
				float distance = 0f;
				// The scan runs bottom-up, so each gap takes the nearest piece above it and pieces
				// keep their relative order.
				for(int i = InitGamePlay.row - 1; i >= 0; i--) {
					if(ItemEventHandler.itemMatrix[i, j].GetSelected()) {
						if(ItemEventHandler.itemMatrix[i, j].GetSelected() 
							&& !InitGamePlay.levelConf.map[i, j].Equals(Cell.vacancy)) {
							bool checkHasGameObject = false;
							// Looks upward for the nearest unselected piece and skips selected
							// cells. If that piece is chocolate, the column is blocked: the gap
							// stays empty and nothing is spawned for it.
							for(int k = i - 1; k >= 0; k--) {
								if(ItemEventHandler.itemMatrix[k, j].GetSelected()) continue;
								if(ItemEventHandler.itemMatrix[k, j].GetItemType().Equals(Cookie.chocolate) ||
									ItemEventHandler.itemMatrix[k, j].GetItemType().Equals(Cookie.chocolatex2)) {
									checkHasGameObject = true;
									break;
								}
								else if(!ItemEventHandler.itemMatrix[k, j].GetSelected()) {
									Vector3 currentPos = ItemEventHandler.itemMatrix[i, j].GetLocalPostion();
									Vector3 sourcePos = ItemEventHandler.itemMatrix[k, j].GetLocalPostion();
									distance = Mathf.Abs(sourcePos.y - currentPos.y);
									if(distance > distanceMax) {
										distanceMax = distance;
									}
									checkHasGameObject = true;
									// The moved Cookie takes the gap's position and the fresh
									// empty Cookie at k takes the source position, so each cell's
									// recorded position stays tied to its cell.
									ItemEventHandler.itemMatrix[i, j] = ItemEventHandler.itemMatrix[k, j];
									ItemEventHandler.itemMatrix[i, j].SetLocalPostion(currentPos);
									ItemEventHandler.itemMatrix[k, j] = new Cookie();
									ItemEventHandler.itemMatrix[k, j].SetLocalPostion(sourcePos);
									// The fall runs on its own; this coroutine does not wait for
									// it and instead sleeps once for the longest fall after the
									// scan.
									StartCoroutine(FallingItem(ItemEventHandler.itemMatrix[i, j], currentPos, speed, ItemEventHandler.epsilon));
									break;
								}
							}
							// There is no unselected piece above and no chocolate, so a new piece
							// is spawned for this gap.
							if(!checkHasGameObject) {
								Vector3 currentPos = ItemEventHandler.itemMatrix[i, j].GetLocalPostion();
								// New pieces spawn above the board. The y value reduces to row +
								// spawnedCount, so with 8 rows the first new piece in a column
								// starts at y = 8 and the next at y = 9. Because the scan runs
								// bottom-up, the lowest gap gets the lowest spawn and pieces keep
								// their order while falling.
								Vector3 position = new Vector3(j, (InitGamePlay.row - 1 - i + (InitGamePlay.row - (InitGamePlay.row - 1 - i) + spawnedCount)), 0f);
								spawnedCount++;
								// Example: for the bottom cell of an 8-row board, the new piece
								// falls from y = 8 to y = 0, a distance of 8.
								distance = Mathf.Abs(position.y - currentPos.y);
								if(distance > distanceMax) {
									distanceMax = distance;
								}
								GameObject tmpObj = null;
								// Uses an object supplied by GetItemToFill when one is available
								// and moves it to the spawn point. Otherwise it creates a random
								// normal piece with an index from 0 up to but not including
								// typeCakeNumber.
								if((tmpObj = InitGamePlay.initGamePlay.GetItemToFill()) != null) {
									tmpObj.transform.localPosition = position;
								}
								else {
									int index = Random.Range(0, InitGamePlay.levelConf.typeCakeNumber);
									tmpObj = InitGamePlay.initGamePlay.CreateNormalItem(index, position);
								}
								Cookie item = CreateItem(tmpObj);
								ItemEventHandler.itemMatrix[i, j] = item;
								ItemEventHandler.itemMatrix[i, j].SetLocalPostion(currentPos);
								StartCoroutine(FallingItem(ItemEventHandler.itemMatrix[i, j], currentPos, speed, ItemEventHandler.epsilon));
							}
						}
					}
				}
			}
		}
		catch(System.Exception e) {
			// An error anywhere in the scan ends this pass after logging, so neither the chain
			// check nor the settle steps run.
			Debug.Log("Loi khi roi kim cuong xuong duoi");
			Debug.Log(e.Message);
			yield break;
		}
		// This check runs right after the moves are scheduled, before they finish. In arcade, a
		// cookie star already in the bottom row while GetNumberCookieStar returns 1 clears isPlay;
		// in puzzle, a completed collection clears it.
		if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE)) {
			if(arcadeHandler.CheckCookieStarInBottom()) {
				if(ArcadeHandler.GetNumberCookieStar() == 1) {
					GamePlayController.isPlay = false;
				}
			}
		}
		else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE)) {
			if(puzzleHandler.CheckCompleteCollect()) {
				GamePlayController.isPlay = false;
			}
		}
		// Waits for the longest fall. With distanceMax 3 and 8 rows this is 4/8 of fillingTime.
		yield return new WaitForSeconds((distanceMax + 1f) * ItemEventHandler.fillingTime / InitGamePlay.row);
		// If a standing piece has a selected, playable cell diagonally below it, the diagonal pass
		// takes over. That pass ends by starting FillItemMatrix again, so this pass stops here
		// with filling still set.
		if(ItemEventHandler.hasZiczac && CheckFallZiczacItem(ItemEventHandler.itemMatrix)) {
			StartCoroutine(ZiczacFillItemMatrix());
		}
		else {
			yield return new WaitForSeconds(bounceTime);
			// A new chain formed. It is eaten, the pass waits for explosions (longer if a magic
			// piece fired), and another fill is requested through SetFillItemMatrix instead of
			// calling this coroutine directly.
			if(ItemHandler.CheckHasValidChain(ItemEventHandler.itemMatrix)) {
				SupportController.support.ResetSuggestion();
				SoundController.sound.MatchSwap();
				ItemEventHandler.itemMatrix = eatHandler.EatAllValidChain(ItemEventHandler.itemMatrix);
				yield return new WaitForSeconds(ItemEventHandler.explodeBoomDuration);
				//---------------------------DELAY---------------------------
				if(ItemEventHandler.fireMagic) {
					yield return new WaitForSeconds(2f * ItemEventHandler.explodeMagicDuration);
					ItemEventHandler.fireMagic = false;
				}
				//-----------------------------------------------------------
				ItemEventHandler.SetFillItemMatrix(ItemEventHandler.FILL_IEM_MATRIX_ACTIVATED);
				ItemEventHandler.filling = false;
			}
			else {
				// No chain remains, so the cascade has settled and the end-of-turn steps for the
				// current mode run.
				ItemEventHandler.fireMagic = false;
				if(!GamePlayController.isFail && !GamePlayController.isWin) {
					if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE)) {
						// The arcade cookie star resting in the bottom row is collected. Its cell
						// comes from GetCookieStarPosition, with x used as the row index and y as
						// the column.
						if(arcadeHandler.CheckCookieStarInBottom()) {
							hasCookieStar = false;
							Vector2 position = arcadeHandler.GetCookieStarPosition();
							StartCoroutine(HandleCookieStar(ItemEventHandler.itemMatrix[Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)], position));
						}
					}
					else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE)) {
						puzzleHandler.CheckMoves();
					}
					else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.CHALLENGE)) {

					}
					else if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ACTION)) {
						// Each gift in the bottom row is collected by its own HandleGift
						// coroutine.
						bool collected = false;
						for(int j = 0; j < InitGamePlay.col; j++) {
							if(ItemEventHandler.itemMatrix[InitGamePlay.row - 1, j].GetGameObject() != null && 
								ItemEventHandler.itemMatrix[InitGamePlay.row - 1, j].GetItemType().Equals(Cookie.gift)) {
								collected = true;
								StartCoroutine(HandleGift(ItemEventHandler.itemMatrix[InitGamePlay.row - 1, j].GetGameObject(), InitGamePlay.row - 1, j, collected));
							}
						}
					}
				}
				else if(GamePlayController.isWin) {
					// On a win, arcade and puzzle modes also start eatHandler.EatMagicTime.
					if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE) || InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE)) {
						ItemEventHandler.SetFillItemMatrix(ItemEventHandler.FILL_IEM_MATRIX_COMPLETE);
						StartCoroutine(eatHandler.EatMagicTime());
					}
					else {
						ItemEventHandler.SetFillItemMatrix(ItemEventHandler.FILL_IEM_MATRIX_COMPLETE);
					}
				}
				// Runs only while the game continues. A non-null result from InitBoard starts a
				// board reset, and this coroutine blocks for 5 s with reseting set; a null result
				// leaves the pieces in place.
				if(!GamePlayController.isFail && !GamePlayController.isWin) {
					//=========================RESET PUZZLE=======================
					Cookie[,] itemsReseted;
					if((itemsReseted = ItemHandler.InitBoard(CellEventHandler.cellMatrix, ItemEventHandler.itemMatrix)) != null) {
						ItemEventHandler.reseting = true;
						StartCoroutine(InitGamePlay.initGamePlay.ResetBoard(itemsReseted));
						yield return new WaitForSeconds(5f);
						ItemEventHandler.reseting = false;
					}
					else {
						//------------------------------------------
						ResetPositonItems();
						if(hasCookieStar && !arcadeHandler.CheckCookieStarInBottom()) {
							hasCookieStar = false;
							SupportController.support.InstructMoveCookieStar();
						}
						else {
							SupportController.support.CheckToInstruct();
						}
					}
				}
				//------------------------------------------------------------
				ItemEventHandler.SetFillItemMatrix(ItemEventHandler.FILL_IEM_MATRIX_COMPLETE);
				ItemEventHandler.filling = false;
			}
		}
		yield return null;
	}
	//=================================================================================================================

	/* Lap day ma tran khi co zic zac */
	public IEnumerator ZiczacFillItemMatrix() {
		// Skips the bottom row, since nothing lies below it. It handles one row at a time with a
		// short wait between rows, then starts FillItemMatrix to close straight gaps and spawn new
		// pieces.
		ItemEventHandler.filling = true;
		for(int i = InitGamePlay.row - 2; i >= 0; i--) {
			int lastMovedCol = InitGamePlay.col + 2;
			bool disableZiczac = false;
			// Goes right to left within the row, which is the order lastMovedCol relies on.
			for(int j = InitGamePlay.col - 1; j >= 0; j--) {
				if(!ItemEventHandler.itemMatrix[i, j].GetSelected() && 
					ItemEventHandler.itemMatrix[i, j].GetCanDrop()) {
					disableZiczac = false;
					// Scanning right to left, lastMovedCol is the column of the last piece moved in
					// this row. A piece one or two columns to its left may only drop straight, since
					// its diagonal target could be the cell that piece slid into. The starting
					// value col + 2 never triggers this.
					if(lastMovedCol <= j + 2) {
						disableZiczac = true;
					}
					// List of path points; the last entry is the cell where the piece ends up.
					List<Vector3> ziczacLine = new List<Vector3>();
					ziczacLine = GetZiczacItemsList(ItemEventHandler.itemMatrix, InitGamePlay.row, InitGamePlay.col, i, j, ziczacLine, disableZiczac);
					if(ziczacLine.Count >= 1) {
						lastMovedCol = j;
						Vector3 currentPos = ItemEventHandler.itemMatrix[i, j].GetLocalPostion();
						Vector3 destPos = ziczacLine[ziczacLine.Count - 1];
						// Converts the end position back to a cell: column = x and row = row - 1 -
						// y. Example with 8 rows: destPos (3, 2) maps to itemMatrix[5, 3].
						ItemEventHandler.itemMatrix[InitGamePlay.row - 1 - 
							Mathf.RoundToInt(destPos.y), Mathf.RoundToInt(destPos.x)] = ItemEventHandler.itemMatrix[i, j];
						ItemEventHandler.itemMatrix[InitGamePlay.row - 1 - 
							Mathf.RoundToInt(destPos.y), Mathf.RoundToInt(destPos.x)].SetLocalPostion(destPos);
						// As in the straight fall, the vacated cell gets an empty Cookie that
						// keeps the cell's position.
						ItemEventHandler.itemMatrix[i, j] = new Cookie();
						ItemEventHandler.itemMatrix[i, j].SetLocalPostion(currentPos);
						StartCoroutine(MoveZiczacItem(
							ItemEventHandler.itemMatrix[InitGamePlay.row - 1 - Mathf.RoundToInt(destPos.y),
							Mathf.RoundToInt(destPos.x)], ziczacLine, speed, ItemEventHandler.epsilon));
					}
				}
			}
			// Waits 0.005 s between rows so the diagonal moves start row by row, from the bottom
			// up.
			yield return new WaitForSeconds(loadFrameTime);
		}
		StartCoroutine(FillItemMatrix());
		yield return null;
	}

	/// <summary>
	/// Returns true as soon as any unselected droppable piece above the bottom row has a selected,
	/// non-vacancy cell at its lower right or lower left. The right side is checked first.
	/// </summary>
	private bool CheckFallZiczacItem(Cookie[,] items) {
		for(int i = InitGamePlay.row - 2; i >= 0; i--) {
			for(int j = 0; j < InitGamePlay.col; j++) {
				if(!ItemEventHandler.itemMatrix[i, j].GetSelected() && ItemEventHandler.itemMatrix[i, j].GetCanDrop()) {
					if(i + 1 >= 0 && i + 1 < InitGamePlay.row && j + 1 >= 0 && j + 1 < InitGamePlay.col &&
						ItemEventHandler.itemMatrix[i + 1, j + 1].GetSelected() &&
						!InitGamePlay.levelConf.map[i + 1, j + 1].Equals(Cell.vacancy)) {
						return true;
					}
					else if(i + 1 >= 0 && i + 1 < InitGamePlay.row && j - 1 >= 0 && j - 1 < InitGamePlay.col &&
						ItemEventHandler.itemMatrix[i + 1, j - 1].GetSelected() &&
						!InitGamePlay.levelConf.map[i + 1, j - 1].Equals(Cell.vacancy)) {
						return true;
					}
				}
			}
		}
		return false;
	}
	//=================================================================================================================

	/* Reset vi tri cac item
	 * Diem mac dinh cho cac item la ke ca cac diem  vacancy
	 * Nen khi thuc hien Fall item , can reset vi tri cua cac item
	 * De co the fall chinh xac vi tri cac thanh mac dinh
	 */
	private void ResetPositonItems() {
		// Calls ReSetLocalPositionGameObject on every cell, including vacancy cells and empty
		// Cookies.
		for(int i = 0; i < InitGamePlay.row; i++) {
			for(int j = 0; j < InitGamePlay.col; j++) {
				ItemEventHandler.itemMatrix[i, j].ReSetLocalPositionGameObject();
			}
		}
	}

	/* Kiem tra ma tran co item nao select khong */
	private bool CheckToFill(Cookie[,] items, int rowLength, int colLength) {
		for(int i = 0; i < rowLength; i++) {
			for(int j = colLength - 1; j >= 0; j--) {
				if(items[i, j].GetSelected() &&
					!InitGamePlay.levelConf.map[i, j].Equals(Cell.vacancy)) {
					return true;
				}
			}
		}
		return false;
	}

	/* Kiem tra co the rot duoc trai hay phai
	*Chi check voi item nao khong select va khong phai la o do la vacancy*/
	private List<Vector3> GetZiczacItemsList(Cookie[,] items, int rowLength, int colLength, int rowIndex, int colIndex, List<Vector3> itemList, bool disableZiczac = false) {
		// Walks the piece down one row per step. A straight drop is tried first; diagonals are
		// tried only when it is blocked, right before left, and never when disableZiczac is set.
		// The walk stops at the first row where no move applies.
		for(; rowIndex < rowLength; rowIndex++) {
			if(CanDrop(items, rowIndex, colIndex)) {
				if(itemList.Count > 0) {
					Vector3 tmpPos = items[rowIndex + 1, colIndex].GetLocalPostion();
					// A straight step in the same column as the last entry replaces that entry, so
					// a vertical run is stored as its lowest point. Example: three straight drops
					// in column 2 give one entry, and a later diagonal to column 3 adds a second.
					if(Mathf.RoundToInt(itemList[itemList.Count - 1].x) == Mathf.RoundToInt(tmpPos.x)) {
						itemList[itemList.Count - 1] = tmpPos;
					}
					else {
						itemList.Add(items[rowIndex + 1, colIndex].GetLocalPostion());
					}
				}
				else {
					itemList.Add(items[rowIndex + 1, colIndex].GetLocalPostion());
				}
			}
			else if(RightZiczac(items, rowIndex, colIndex) && !disableZiczac) {
				itemList.Add(items[rowIndex + 1, colIndex + 1].GetLocalPostion());
				colIndex++;
			}
			else if(LeftZiczac(items, rowIndex, colIndex) && !disableZiczac) {
				itemList.Add(items[rowIndex + 1, colIndex - 1].GetLocalPostion());
				colIndex--;
			}
			else {
				break;
			}
		}
		return itemList;
	}

	/* Check item co the roi xuong duoc khong */
	private bool CanDrop(Cookie[,] items, int rowIndex, int colIndex) {
		if(rowIndex + 1 >= 0 && rowIndex + 1 < InitGamePlay.row && colIndex >= 0 && colIndex < InitGamePlay.col 
			&& items[rowIndex + 1, colIndex].GetSelected()) {
			if(!InitGamePlay.levelConf.map[rowIndex + 1, colIndex].Equals(Cell.vacancy)) {
				return true;
			}
			else if(InitGamePlay.levelConf.map[rowIndex + 1, colIndex].Equals(Cell.vacancy)) {
				rowIndex = rowIndex + 1;
				return CanDrop(items, rowIndex, colIndex);
			}
		}
		return false;
	}

	/* Kiem tra co the roi sang phai khi co item va khong la cell */
	private bool RightZiczac(Cookie[,] items, int rowIndex, int colIndex) {
		// A diagonal step needs the target cell to be selected, playable, and without a droppable
		// piece above it in its own column that could fill it straight. LeftZiczac mirrors this to
		// the left.
		if(rowIndex + 1 >= 0 && rowIndex + 1 < InitGamePlay.row && colIndex + 1 >= 0 && colIndex + 1 < InitGamePlay.col 
			&& items[rowIndex + 1, colIndex + 1].GetSelected() 
			&& !InitGamePlay.levelConf.map[rowIndex + 1, colIndex + 1].Equals(Cell.vacancy)
			&& !CheckHasDropableItemAbove(items, rowIndex + 1, colIndex + 1)) {
			return true;
		}
		return false;
	}

	/* Kiem tra co the roi sang trai khi co item va khong la cell */
	private bool LeftZiczac(Cookie[,] items, int rowIndex, int colIndex) {
		if(rowIndex + 1 >= 0 && rowIndex + 1 < InitGamePlay.row && colIndex - 1 >= 0 && colIndex - 1 < InitGamePlay.col 
			&& items[rowIndex + 1, colIndex - 1].GetSelected()
			&& !InitGamePlay.levelConf.map[rowIndex + 1, colIndex - 1].Equals(Cell.vacancy)
			&& !CheckHasDropableItemAbove(items, rowIndex + 1, colIndex - 1)) {
			return true;
		}
		return false;
	}

	/*Kiem tra phia bat dau item rot co item roi duoc hay khong */
	private bool CheckHasDropableItemAbove(Cookie[,] items, int rowIndex, int colIndex) {
		// Scans upward from the row above the target cell. A piece whose object exists but cannot
		// drop answers false; the first unselected droppable piece answers true. Reaching the top
		// with neither, or an exception after logging, also answers true, so a column open to the
		// top is left for spawning and the diagonal is refused.
		try {
			for(int i = rowIndex - 1; i >= 0; i--) {
				if(items[i, colIndex].GetGameObject() != null && !items[i, colIndex].GetCanDrop()) {
					return false;
				}
				else if(!items[i, colIndex].GetSelected() && items[i, colIndex].GetCanDrop()) {
					return true;
				}
			}
		}
		catch(System.Exception e) {
			Debug.Log("Errors in CheckHasItemAbove");
			Debug.Log(e.Message);
		}
		return true;
	}

	/* Kiem tra tat ca phia tren co cell select false khong */
	private bool CheckNoItemAbove(Cookie[,] items, int rowIndex, int colIndex) {
		Debug.Log("CheckNoItemAbove");
		try {
			for(int i = rowIndex - 1; i >= 0; i--) {
				if(!items[i, colIndex].GetSelected()) {
					return false;
				}
			}
		}
		catch(System.Exception e) {
			Debug.Log("Errors in CheckHasItemAbove");
			Debug.Log(e.Message);
		}
		return true;
	}

	/* Kiem tra tat ca phia duoi co cell select false khong */
	private bool CheckNoItemBehind(Cookie[,] items, int rowIndex, int colIndex) {
		Debug.Log("CheckNoItemBehind");
		try {
			if(rowIndex == InitGamePlay.row - 1) {
				Debug.Log("Da cham day !!!!!!!!");
				return true;
			}
			for(int i = rowIndex + 1; i < InitGamePlay.row; i++) {
				if(!items[i, colIndex].GetSelected()) {
					return false;
				}
			}
		}
		catch(System.Exception e) {
			Debug.Log("Errors in CheckNoItemBehind");
			Debug.Log(e.Message);
		}
		Debug.Log("Duoi day da trong !!!!!");
		return true;
	}

	/* Cho item roi xuong vi tri dich roi nay nhe
	 * Khi co zic zac, chi nay neu item khong the roi tiep sang trai hay phai
	 */
	private IEnumerator FallingItem(Cookie item, Vector3 position, float speed, float epsilon) {
		GameObject obj = item.GetGameObject();
		if(obj != null) {
			// The indices come from the destination already stored on the Cookie. With 8 rows, a
			// stored y of 0 maps to row index 7, the bottom row.
			int rowIndex = InitGamePlay.row - 1 - Mathf.RoundToInt(item.GetLocalPostion().y);
			int colIndex = Mathf.RoundToInt(item.GetLocalPostion().x);
			// Waits for the straight move to finish before any bounce starts.
			yield return StartCoroutine(ItemHandler.MoveItemBySpeed(item, position, speed, epsilon));
			// In diagonal mode the bounce is skipped when the piece could still slide diagonally
			// from its landing cell, since the diagonal pass will move it again.
			if(ItemEventHandler.hasZiczac) {
				if(!(RightZiczac(ItemEventHandler.itemMatrix, rowIndex, colIndex) ||
				LeftZiczac(ItemEventHandler.itemMatrix, rowIndex, colIndex))) {
					// The piece squashes to bounceScale while sinking 0.1 below the target, then
					// returns to scale iVector and to the target position; scaling runs alongside
					// each half-move.
					StartCoroutine(ItemHandler.ScaleItemByTime(item, bounceScale, bounceTime / 2f, epsilon));
					yield return StartCoroutine(ItemHandler.MoveItemByTime(item, position + bounceVector, bounceTime / 2f, epsilon));
					StartCoroutine(ItemHandler.ScaleItemByTime(item, InitGamePlay.iVector, bounceTime / 2f, epsilon));
					yield return StartCoroutine(ItemHandler.MoveItemByTime(item, position, bounceTime / 2f, epsilon));
				}
			}
			else {
				StartCoroutine(ItemHandler.ScaleItemByTime(item, bounceScale, bounceTime / 2f, epsilon));
				yield return StartCoroutine(ItemHandler.MoveItemByTime(item, position + bounceVector, bounceTime / 2f, epsilon));
				StartCoroutine(ItemHandler.ScaleItemByTime(item, InitGamePlay.iVector, bounceTime / 2f, epsilon));
				yield return StartCoroutine(ItemHandler.MoveItemByTime(item, position, bounceTime / 2f, epsilon));
			}
		}
		yield return null;
	}

	/* Di chuyen theo duong zig zac */
	private IEnumerator MoveZiczacItem(Cookie item, List<Vector3> ziczacLine, float speed, float epsilon, bool wait = false) {
		// Moves through each path point in turn, waiting for each leg to finish, and bounces only
		// after the last point.
		GameObject obj = item.GetGameObject();
		if(obj != null) {
			for(int i = 0; i < ziczacLine.Count; i++) {
				Vector3 destPos = ziczacLine[i];
				yield return StartCoroutine(ItemHandler.MoveItemBySpeed(item, destPos, speed, epsilon));
				if(i == ziczacLine.Count - 1) {
					StartCoroutine(ItemHandler.ScaleItemByTime(item, bounceScale, bounceTime / 2f, epsilon));
					yield return StartCoroutine(ItemHandler.MoveItemByTime(item, destPos + bounceVector, bounceTime / 2f, epsilon));
					StartCoroutine(ItemHandler.ScaleItemByTime(item, InitGamePlay.iVector, bounceTime / 2f, epsilon));
					yield return StartCoroutine(ItemHandler.MoveItemByTime(item, destPos, bounceTime / 2f, epsilon));
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Collects the arcade cookie star and marks its cell selected so a fill replaces it. It then
	/// polls every 0.05 s while a fill is running; if the cell is still selected once filling ends,
	/// another fill is requested. position is read as (row, column), while the validity check uses
	/// the item's own stored position.
	/// </summary>
	private IEnumerator HandleCookieStar(Cookie item, Vector2 position) {
		if(ItemHandler.CheckValidIndex(ItemEventHandler.itemMatrix, InitGamePlay.row - 1 - Mathf.RoundToInt(item.GetLocalPostion().y), 
			Mathf.RoundToInt(item.GetLocalPostion().x)) && !GamePlayController.isFail) {
			arcadeHandler.CollectCookieStar(item.GetGameObject());
			ItemEventHandler.itemMatrix[Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)].SetSelected(true);
			while(ItemEventHandler.filling) {
				if(ItemHandler.CheckValidIndex(ItemEventHandler.itemMatrix, Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)) &&
					ItemEventHandler.itemMatrix[Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)].GetSelected()) {
					yield return new WaitForSeconds(loadFrameTime * 10);
				}
				else {
					break;
				}
			}
			if(ItemHandler.CheckValidIndex(ItemEventHandler.itemMatrix, Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)) && 
				ItemEventHandler.itemMatrix[Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.y)].GetSelected()) {
				ItemEventHandler.SetFillItemMatrix(ItemEventHandler.FILL_IEM_MATRIX_ACTIVATED);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Follows the same pattern as HandleCookieStar for an action-mode gift and is skipped once the
	/// game is won. The cell is given directly as rowIndex and colIndex.
	/// </summary>
	private IEnumerator HandleGift(GameObject obj, int rowIndex, int colIndex, bool collected = false) {
		if(ItemHandler.CheckValidIndex(ItemEventHandler.itemMatrix, InitGamePlay.row - 1 -
			Mathf.RoundToInt(obj.transform.localPosition.y), Mathf.RoundToInt(obj.transform.localPosition.x)) && !GamePlayController.isWin) {
			actionHandler.CollectGift(obj);
			ItemEventHandler.itemMatrix[rowIndex, colIndex].SetSelected(true);
			while(ItemEventHandler.filling) {
				if(ItemHandler.CheckValidIndex(ItemEventHandler.itemMatrix, rowIndex, colIndex) &&
					ItemEventHandler.itemMatrix[rowIndex, colIndex].GetSelected()) {
					yield return new WaitForSeconds(loadFrameTime * 10);
				}
				else {
					break;
				}
			}
			if(ItemHandler.CheckValidIndex(ItemEventHandler.itemMatrix, rowIndex, colIndex) &&
				ItemEventHandler.itemMatrix[rowIndex, colIndex].GetSelected()) {
				ItemEventHandler.SetFillItemMatrix(ItemEventHandler.FILL_IEM_MATRIX_ACTIVATED);
			}
		}
		yield return null;
	}
}
