/*
 * Clears matched runs of pieces on the board, sets off the special pieces they reach, and builds
 * the boom, thunder or magic piece that a large match merges into. Most public methods wrap the
 * board with ItemHandler.CloneToWrapMatrix, so that original cell (r, c) sits at (r+2, c+2) inside
 * a two-cell margin, work in those wrapped indices, and unwrap with RestoreWrapToOrginalMatrix
 * before returning. EatItem dispatches a single cell: it routes specials to EatBoomItem,
 * EatThunderItem or EatMagicItem, and those call EatItem back on every cell they hit, so chain
 * reactions recurse until each reached piece is marked selected. Animations run as coroutines
 * while the matrix is updated at once, and each eaten cell is also reported to the cell, locked,
 * puzzle and score handlers. Most methods catch and log exceptions instead of throwing, then
 * return the board they hold at that point.
 */
using System;
using UnityEngine;
using cookiestar;
using cookiestar.models;
using System.Collections;

/*
 * 
 * Responsible For Created Item Or Eat Item Or Eaten Item
 * 
 * 
 * 
 */
public class EatHandler : MonoBehaviour {
	/// <summary>
	/// Bonus points that MoveAndMerge awards through ScoreHandler.BonusScore for each normal piece
	/// that slides into a merge point.
	/// </summary>
	private const int mergeScore = 30;
	/// <summary>
	/// Collaborating handlers are assigned from outside (Unity serializes public fields) and are
	/// used without null checks, so a missing one throws inside the calling method and ends up in
	/// that method's catch.
	/// </summary>
	public ExplodedHandler explodedHandler;
	public FireController fireController;
	public LockedController lockedController;
	public CellEventHandler cellEventHandler;
	public PuzzleHandler puzzleHandler;
	public ChallengeHandler challengeHandler;
	/// <summary>
	/// Written by EatMagicTime: true when its last scan fired a thunder or boom, false when it
	/// found none.
	/// </summary>
	public bool isMagicTime= false;

	void Start(){
		isMagicTime = false;
	}
	/*
	 * 
	 * Eat And Create Merge Items Or Eat Chain Item Or Create Merge Items
	 * 
	 */
	public Cookie[,] EatValidChainAtItem(Cookie[,] items, int rowIndex, int colIndex){

		// Takes original, unwrapped indices and measures the two runs of same-tagged, unselected
		// pieces that pass through the cell. A cross of two runs of 3 or more becomes a boom, one
		// run of 4 becomes a thunder, 5 or more becomes magic, and exactly 3 is simply eaten.
		// Anything shorter leaves the board as it was.
		try {
			if (items == null) {
				return null;
			}
			// The wrapped copy lets each scan step one cell past the board edge into the margin
			// without leaving the array.
			Cookie[,] tmpItems = ItemHandler.CloneToWrapMatrix (items);
			//Horizontal Item ( Top - Bottom )
			int top = -1;
			int bottom = 1;
			int h_length = 0;
			while (!tmpItems [rowIndex + 2, colIndex + 2].GetSelected () && !tmpItems [rowIndex + 2 + top, colIndex + 2].GetSelected () && tmpItems [rowIndex + 2, colIndex + 2].GetGameObjectTagName ().Equals (tmpItems [rowIndex + 2 + top, colIndex + 2].GetGameObjectTagName ())) {
				top--;
			}
			while (!tmpItems [rowIndex + 2, colIndex + 2].GetSelected () && !tmpItems [rowIndex + 2 + bottom, colIndex + 2].GetSelected () && tmpItems [rowIndex + 2, colIndex + 2].GetGameObjectTagName ().Equals (tmpItems [rowIndex + 2 + bottom, colIndex + 2].GetGameObjectTagName ())) {
				bottom++;
			}
			// top and bottom stop at the first offset that fails, so the run covers rows top+1 to
			// bottom-1 in the centre's column. Example: matches one row above and one below only,
			// so top ends at -2, bottom at 2, and 2 - (-2) - 1 = 3. A selected centre stops every
			// loop at once, giving a length of 1.
			h_length = bottom - top - 1;

			//Vertical item ( Left - Right ) 
			int left = -1;
			int right = 1;
			int v_lenght = 0;

			while (!tmpItems [rowIndex + 2, colIndex + 2].GetSelected () && !tmpItems [rowIndex + 2, colIndex + 2 + left].GetSelected () && tmpItems [rowIndex + 2, colIndex + 2].GetGameObjectTagName ().Equals (tmpItems [rowIndex + 2, colIndex + 2 + left].GetGameObjectTagName ())) {
				left--;
			}
			while (!tmpItems [rowIndex + 2, colIndex + 2].GetSelected () && !tmpItems [rowIndex + 2, colIndex + 2 + right].GetSelected () && tmpItems [rowIndex + 2, colIndex + 2].GetGameObjectTagName ().Equals (tmpItems [rowIndex + 2, colIndex + 2 + right].GetGameObjectTagName ())) {
				right++;
			}
			// The same count across the centre's row. Both lengths include the centre once.
			v_lenght = right - left - 1;
		
			// Both runs reach 3, so they form a cross that merges into a boom at the centre.
			if (h_length >= 3 && v_lenght >= 3) {
		
				//MoveAndMerge At Horizontal
				for (int r = rowIndex+2+top+1; r < rowIndex+2+bottom; r++){
					// The centre is skipped in both loops and handled once afterwards, because its
					// position is still the slide target for the other pieces.
					if (!tmpItems[r,colIndex+2].GetSelected () && r != rowIndex+2) {

						// Puzzle collect pieces are counted toward the goal and marked, but they
						// are neither slid nor passed to the cell handler.
						if(CheckIsCollectType(tmpItems[r,colIndex+2])){
							puzzleHandler.CollectType(tmpItems[r,colIndex+2]);
							tmpItems = ExplodeLockedPartner(tmpItems,r, colIndex+2,ItemEventHandler.fireMagic);
							tmpItems[r,colIndex+2].SetSelected(true);
							tmpItems[r,colIndex+2].DisableSelect(true);
						}

						else if(tmpItems[r,colIndex+2].GetItemType().Equals(Cookie.normal)){
							// The slide time is the distance in cells divided by the board size,
							// so farther pieces take longer. With a board of 8 rows, a piece 3
							// cells away moves for 3 / 8, about 0.38.
							StartCoroutine (MoveAndMerge (tmpItems [r, colIndex+2], r, colIndex + 2,tmpItems [rowIndex+2, colIndex+2].GetLocalPostion(),(Mathf.Abs(r - (rowIndex+2)) / (float)InitGamePlay.row)));
							// The slid piece's cell is settled at once: locked neighbours break,
							// the cell handler gets original coordinates (r - 2 and colIndex,
							// which is already original), and marking the piece keeps later scans
							// and EatItem calls from touching it again.
							tmpItems = ExplodeLockedPartner(tmpItems,r,colIndex+2,ItemEventHandler.fireMagic);
							cellEventHandler.RemoveCell(r - 2, colIndex, ItemEventHandler.fireMagic);
							tmpItems[r,colIndex+2].SetSelected(true);
							tmpItems[r,colIndex+2].DisableSelect(true);
						} 
						else {
							// A special inside the run is set off through EatItem instead of
							// merging, and that can chain into further cells.
							tmpItems = EatItem (tmpItems, r, colIndex + 2,ItemEventHandler.fireMagic);
						}
					}
				}

				//MoveAndMerge At Vertical
				for (int c = colIndex+2+left+1; c < colIndex+2+right; c++){
					if (!tmpItems[rowIndex+2,c].GetSelected () && c != colIndex+2) {

						if(CheckIsCollectType(tmpItems[rowIndex+2,c])){
							puzzleHandler.CollectType(tmpItems[rowIndex+2,c]);
							tmpItems = ExplodeLockedPartner(tmpItems,rowIndex+2, c,ItemEventHandler.fireMagic);
							tmpItems[rowIndex+2,c].SetSelected(true);
							tmpItems[rowIndex+2,c].DisableSelect(true);
						}
						else if(tmpItems[rowIndex+2,c].GetItemType().Equals(Cookie.normal)){
							// Here the slide time is the column distance divided by
							// InitGamePlay.col.
							StartCoroutine (MoveAndMerge (tmpItems [rowIndex+2, c], rowIndex + 2, c,tmpItems [rowIndex+2, colIndex+2].GetLocalPostion(), (Mathf.Abs(c - (colIndex+2)) / (float)InitGamePlay.col)));
							tmpItems = ExplodeLockedPartner(tmpItems,rowIndex+2,c,ItemEventHandler.fireMagic);
							cellEventHandler.RemoveCell(rowIndex, c - 2, ItemEventHandler.fireMagic);
							tmpItems[rowIndex+2,c].SetSelected(true);
							tmpItems[rowIndex+2,c].DisableSelect(true);
						
						}
						else {
							//EatItem at Here.
							tmpItems = EatItem (tmpItems, rowIndex + 2, c,ItemEventHandler.fireMagic);
						}
					}
				}

				// A normal centre only returns its object to the pool, while a special centre is
				// fired first through EatItem. In both cases the cell is then overwritten by the
				// merged piece.
				if(tmpItems[rowIndex+2,colIndex+2].GetItemType().Equals(Cookie.normal)){
					InitGamePlay.initGamePlay.AddToPool(tmpItems [rowIndex + 2, colIndex + 2].GetGameObject ());
				}else{
					tmpItems = EatItem (tmpItems, rowIndex + 2, colIndex + 2,ItemEventHandler.fireMagic);
				}

				// SetCreated records which special to build; CreateMergedItem reads it back and
				// returns a new Cookie, which replaces the centre cell.
				tmpItems [rowIndex + 2, colIndex + 2].SetCreated (Cookie.boom);
				tmpItems [rowIndex + 2, colIndex + 2] = CreateMergedItem (tmpItems [rowIndex + 2, colIndex + 2], rowIndex + 2, colIndex + 2);

			} else if (h_length >= 3 && v_lenght < 3) {
				//Horizontal Chain Only
				if (h_length == 3) {
					//EatChain3At Horizontal
					for (int r = rowIndex+2+top+1; r < rowIndex+2+bottom; r++){
						// A lone run of exactly 3 has no merge point, so every piece in it, the
						// centre included, is eaten.
						if (!tmpItems[r,colIndex+2].GetSelected ()) {

							if(CheckIsCollectType(tmpItems[r,colIndex+2])){
								puzzleHandler.CollectType(tmpItems[r,colIndex+2]);
								tmpItems = ExplodeLockedPartner(tmpItems,r,colIndex+2,ItemEventHandler.fireMagic);
								tmpItems[r,colIndex+2].SetSelected(true);
								tmpItems[r,colIndex+2].DisableSelect(true);
							}
							else {
								tmpItems = EatItem (tmpItems, r, colIndex + 2,ItemEventHandler.fireMagic);
							}
						}
					}
				} else if (h_length >= 4) {
					//MoveAndMerge4to5 At Horizontal
					for (int r = rowIndex+2+top+1; r < rowIndex+2+bottom; r++){
						// 4 or more in the column: the other pieces slide into the centre, as in
						// the cross case.
						if (!tmpItems[r,colIndex+2].GetSelected () && r != rowIndex+2) {

							if(CheckIsCollectType(tmpItems[r,colIndex+2])){
								puzzleHandler.CollectType(tmpItems[r,colIndex+2]);
								tmpItems = ExplodeLockedPartner(tmpItems,r, colIndex+2,ItemEventHandler.fireMagic);
								tmpItems[r,colIndex+2].SetSelected(true);
								tmpItems[r,colIndex+2].DisableSelect(true);
							}

							else if(tmpItems[r,colIndex+2].GetItemType().Equals(Cookie.normal)){
								StartCoroutine (MoveAndMerge (tmpItems [r, colIndex+2], r, colIndex + 2,tmpItems [rowIndex+2, colIndex+2].GetLocalPostion(),(Mathf.Abs(r - (rowIndex+2)) / (float)InitGamePlay.row)));
								tmpItems = ExplodeLockedPartner(tmpItems, r, colIndex+2,ItemEventHandler.fireMagic);
								cellEventHandler.RemoveCell(r - 2, colIndex, ItemEventHandler.fireMagic);
								tmpItems[r,colIndex+2].SetSelected(true);
								tmpItems[r,colIndex+2].DisableSelect(true);
							}
							else {
								tmpItems = EatItem (tmpItems, r, colIndex + 2,ItemEventHandler.fireMagic);
							}
						}
					}

					if(tmpItems[rowIndex+2,colIndex+2].GetItemType().Equals(Cookie.normal)){
						InitGamePlay.initGamePlay.AddToPool(tmpItems [rowIndex + 2, colIndex + 2].GetGameObject ());
					}else{
						tmpItems = EatItem (tmpItems, rowIndex + 2, colIndex + 2,ItemEventHandler.fireMagic);
					}


					// In the row-index direction, length 4 builds h_thunder and 5 or more builds
					// magic.
					if (h_length == 4) {
						//Horizontal Thunder At MergePoint

						tmpItems [rowIndex + 2, colIndex + 2].SetCreated (Cookie.h_thunder);

					} else if (h_length >= 5) {
						//Magic At MergePoint
						tmpItems [rowIndex+ 2, colIndex + 2].SetCreated (Cookie.magic);
					}
					tmpItems [rowIndex + 2, colIndex + 2] = CreateMergedItem (tmpItems [rowIndex + 2, colIndex + 2], rowIndex + 2, colIndex + 2);
				}
			} else if (h_length < 3 && v_lenght >= 3) {
				//Vertical Chain only
				if (v_lenght == 3) {
					//EatChain3Vertical
					for (int c = colIndex+2+left+1; c < colIndex+2+right; c++){
						if (!tmpItems[rowIndex+2,c].GetSelected ()) {

							if(CheckIsCollectType(tmpItems[rowIndex+2,c])){
								puzzleHandler.CollectType(tmpItems[rowIndex+2,c]);
								tmpItems = ExplodeLockedPartner(tmpItems,rowIndex+2, c,ItemEventHandler.fireMagic);
								tmpItems[rowIndex+2,c].SetSelected(true);
								tmpItems[rowIndex+2,c].DisableSelect(true);
							}
							else {
								tmpItems = EatItem (tmpItems, rowIndex + 2, c,ItemEventHandler.fireMagic);
							}
						}
					}
				} else if (v_lenght >= 4) {
					//MoveAndMerge_4_5 at Vertical
					for (int c = colIndex+2+left+1; c < colIndex+2+right; c++){
						if (!tmpItems[rowIndex+2,c].GetSelected () && c != colIndex+2) {

							if(CheckIsCollectType(tmpItems[rowIndex+2,c])){
								puzzleHandler.CollectType(tmpItems[rowIndex+2,c]);
								tmpItems = ExplodeLockedPartner(tmpItems,rowIndex+2, c,ItemEventHandler.fireMagic);
								tmpItems[rowIndex+2,c].SetSelected(true);
								tmpItems[rowIndex+2,c].DisableSelect(true);
							}
							else if(tmpItems[rowIndex+2,c].GetItemType().Equals(Cookie.normal)){
								StartCoroutine (MoveAndMerge (tmpItems [rowIndex+2, c], rowIndex + 2, c,tmpItems [rowIndex+2, colIndex+2].GetLocalPostion(), (Mathf.Abs(c - (colIndex+2)) / (float)InitGamePlay.col)));
								tmpItems = ExplodeLockedPartner(tmpItems,rowIndex+2,c,ItemEventHandler.fireMagic);
								cellEventHandler.RemoveCell(rowIndex, c - 2, ItemEventHandler.fireMagic);
								tmpItems[rowIndex+2,c].SetSelected(true);
								tmpItems[rowIndex+2,c].DisableSelect(true);
							}
							else {
								tmpItems = EatItem (tmpItems, rowIndex + 2, c,ItemEventHandler.fireMagic);
							}
						}
					}
				

					if(tmpItems[rowIndex+2,colIndex+2].GetItemType().Equals(Cookie.normal)){
						InitGamePlay.initGamePlay.AddToPool(tmpItems [rowIndex + 2, colIndex + 2].GetGameObject ());
					}else{
						tmpItems = EatItem (tmpItems, rowIndex + 2, colIndex + 2,ItemEventHandler.fireMagic);
					}

					// In the column direction, length 4 builds v_thunder and 5 or more builds
					// magic.
					if (v_lenght == 4) {
						//Vertical Thunder At MergePoint
						tmpItems [rowIndex + 2, colIndex + 2].SetCreated (Cookie.v_thunder);
					} else if (v_lenght >= 5) {
						//Magic At MergePoint
						tmpItems [rowIndex + 2, colIndex + 2].SetCreated (Cookie.magic);
					}

					tmpItems [rowIndex + 2, colIndex + 2] = CreateMergedItem (tmpItems [rowIndex + 2, colIndex + 2], rowIndex + 2, colIndex + 2);
				}

			}



			// Converts back to original indices. A match shorter than 3 in both directions reaches
			// this point with nothing changed.
			return ItemHandler.RestoreWrapToOrginalMatrix (tmpItems);
		} catch(Exception ex) {
			Debug.Log ("Errors in CheckAndEatValidChainAtItem");
			Debug.Log (ex.Message);
			// On an exception the board that was passed in is returned instead of the wrapped
			// copy. Coroutines that have already started keep running.
			return items;
		}
	}

	/*
	 * 
	 * Check And Eat Valid Chain At All Item
	 * 
	 */
	public Cookie[,] CheckAndEatValidChain(Cookie[,] items){
		// Scans every cell in original indices and resolves the chain through each cell that
		// ItemHandler.CheckValidChainAtItem accepts.
		Debug.Log ("CheckAndEatValidChain");
		try {
			int row_count = items.GetLength (0);
			int col_count = items.GetLength (1);

			// Each result replaces items before the scan moves on. Later cells are therefore
			// checked against the updated board, and pieces already eaten are selected, so they
			// stop every run count.
			for (int i = 0; i < row_count; i++) {
				for (int j = 0; j < col_count; j++) {
					if (ItemHandler.CheckValidChainAtItem (items, i, j)) {
						items = EatValidChainAtItem (items, i, j);
					}
				}
			}
		} catch(Exception ex) {
			Debug.Log ("Errors in CheckAndEatValidChain");
			Debug.Log (ex.Message);
		}
		// If an exception ends the scan early, the board as updated up to that cell is returned.
		return items;
	}



	public Cookie[,] EatAllValidChain(Cookie[,] items){
		// Makes two sweeps over the wrapped board. The first grows runs toward larger column
		// indices and measures crossing runs along the row index. The second does the reverse.
		// Each run resolves into a boom, a thunder, magic or a plain clear of 3. Cells eaten in
		// the first sweep are selected, so the second sweep only resolves matches the first one
		// left.
		try{
			int row_count = items.GetLength (0);
			int col_count = items.GetLength (1);

			Cookie[,] tmpItems = ItemHandler.CloneToWrapMatrix (items);

			//Horizontal
			for (int r = 2; r < row_count + 2; r++) {
				for (int c = 2; c < col_count + 2; c++) {
					// A piece that GetCanEat rejects never starts a run.
					if (tmpItems [r, c].GetCanEat ()) {
						int h_length = 0;
						int bottom_h_count = 0;
						int mPoint_v = c;
						int v_length = 0;

						int right = 1;

						// Counts forward only, so a run is measured from its first unselected
						// cell, and right ends as the run length including that cell. Example:
						// matches at c+1 and c+2 but not at c+3 stop at right = 3, so v_length =
						// 3.
						while (!tmpItems [r, c].GetSelected () && !tmpItems [r, c + right].GetSelected () && tmpItems [r, c].GetGameObjectTagName ().Equals (tmpItems [r, c + right].GetGameObjectTagName ())) {
							right++;
						}
						v_length = right;
						int top_point = 1;
						int bottom_point = 0;
					
						if (v_length >= 3) {
	

							//Check Top and Bottom Point
							for (int hc = 0; hc < v_length; hc++) {
								
								//Check Top Point
								while (!tmpItems [r, c].GetSelected () && !tmpItems [r + top_point, c + hc].GetSelected () && tmpItems [r, c].GetGameObjectTagName ().Equals (tmpItems [r + top_point, c + hc].GetGameObjectTagName ())) {
									top_point++;
								}
								//Check Bottom Point
								while (!tmpItems [r, c].GetSelected () && !tmpItems [r - 1 + bottom_point, c + hc].GetSelected () && tmpItems [r, c].GetGameObjectTagName ().Equals (tmpItems [r - 1 + bottom_point, c + hc].GetGameObjectTagName ())) {
									bottom_point--;
								}

								// For run cell c+hc, the crossing run spans rows r+bottom_point to
								// r+top_point-1, and its length is top_point - bottom_point;
								// starting top_point at 1 counts the run's own cell once. Example:
								// matches only at r+1 and r-1 end at top_point = 2 and
								// bottom_point = -1, giving length 3. The longest crossing is
								// kept, and a tie keeps the earlier column.
								if (top_point - bottom_point > h_length) {
									h_length = top_point - bottom_point;
									bottom_h_count = bottom_point;
									mPoint_v = c + hc;
								}

								top_point = 1;
								bottom_point = 0;
								//Reset Check Bottom and Top Point
							}
						

							// A crossing of 3 or more makes a cross, and its boom is built where
							// the two runs meet, at (r, mPoint_v).
							if (h_length >= 3) {
								//MoveAndMerger at horizontal item
								for (int h = bottom_h_count; h < h_length + bottom_h_count; h++) {
									// Offsets run from bottom_h_count over h_length rows, for
									// example -1, 0, 1 in the trace above. h == 0 is the meeting
									// cell, which is left until after both loops.
									if (!tmpItems [r + h, mPoint_v].GetSelected () && h != 0) {

										if(CheckIsCollectType(tmpItems[r+h,mPoint_v])){
											puzzleHandler.CollectType(tmpItems[r+h,mPoint_v]);
											tmpItems = ExplodeLockedPartner(tmpItems,r+h,mPoint_v,ItemEventHandler.fireMagic);
											tmpItems[r+h,mPoint_v].SetSelected(true);
											tmpItems[r+h,mPoint_v].DisableSelect(true);
										}else if (tmpItems [r + h, mPoint_v].GetItemType ().Equals (Cookie.normal)) {
											StartCoroutine (MoveAndMerge (tmpItems [r + h, mPoint_v], r, mPoint_v,tmpItems [r, mPoint_v].GetLocalPostion(), (Mathf.Abs(r - (r+h)) / (float)InitGamePlay.row)));
											tmpItems = ExplodeLockedPartner(tmpItems,r+h,mPoint_v,ItemEventHandler.fireMagic);
											cellEventHandler.RemoveCell ((r + h) - 2, mPoint_v - 2, ItemEventHandler.fireMagic);
											tmpItems [r + h, mPoint_v].SetSelected (true);
											tmpItems [r + h, mPoint_v].DisableSelect (true);

										} else {
											// Specials in the crossing run go through EatItem with
											// fireMagic set to false.
											tmpItems = EatItem (tmpItems, r + h, mPoint_v,false);
										}
									}
								}
								//MoveAndMerger at vertical item 
								for (int v = 0; v < v_length; v++) {
									// The meeting column is skipped here too. Every other cell of
									// the row run slides toward (r, mPoint_v) over its column
									// distance divided by the column count.
									if (!tmpItems [r, c + v].GetSelected () && (c + v) != mPoint_v) {
										if(CheckIsCollectType(tmpItems[r,c+v])){
											puzzleHandler.CollectType(tmpItems[r,c+v]);
											tmpItems = ExplodeLockedPartner(tmpItems,r,c+v,ItemEventHandler.fireMagic);
											tmpItems[r,c+v].SetSelected(true);
											tmpItems[r,c+v].DisableSelect(true);
										}
										else if (tmpItems [r, c + v].GetItemType ().Equals (Cookie.normal)) {
											StartCoroutine (MoveAndMerge (tmpItems [r, c + v], r, mPoint_v,tmpItems [r, mPoint_v].GetLocalPostion(), (Mathf.Abs(mPoint_v - (c + v)) / (float)InitGamePlay.col)));
											tmpItems = ExplodeLockedPartner(tmpItems,r,c+v,ItemEventHandler.fireMagic);
											cellEventHandler.RemoveCell (r - 2, (c + v) - 2, ItemEventHandler.fireMagic);
											tmpItems [r, c + v].SetSelected (true);
											tmpItems [r, c + v].DisableSelect (true);


										} else {
											tmpItems = EatItem (tmpItems, r, c + v,false);
										}
									}
								}

								if(tmpItems[r,mPoint_v].GetItemType().Equals(Cookie.normal)){
									InitGamePlay.initGamePlay.AddToPool(tmpItems [r, mPoint_v].GetGameObject ());
								}else{
									tmpItems = EatItem (tmpItems, r, mPoint_v,ItemEventHandler.fireMagic);
								}
								tmpItems [r, mPoint_v].SetCreated (Cookie.boom);
								tmpItems [r, mPoint_v] = CreateMergedItem (tmpItems [r, mPoint_v], r, mPoint_v);
					
							} else if (v_length >= 4) {
						


								//MoveAndMerger at vertical item 
								for (int v = 0; v < v_length; v++) {

									// There is no crossing, so a forward run of 4 or more merges
									// into its first cell (r, c). That is why v == 0 is excluded.
									if (!tmpItems [r, c + v].GetSelected () && v != 0) {
										if ( CheckIsCollectType (tmpItems [r, c + v])) {

											puzzleHandler.CollectType (tmpItems [r, c + v]);
											tmpItems = ExplodeLockedPartner (tmpItems, r, c + v,ItemEventHandler.fireMagic);
											tmpItems [r, c + v].SetSelected (true);
											tmpItems [r, c + v].DisableSelect (true);
										
										} else if (tmpItems [r, c + v].GetItemType ().Equals (Cookie.normal)) {
											StartCoroutine (MoveAndMerge (tmpItems [r, c + v], r, c,tmpItems [r, c].GetLocalPostion(), (Mathf.Abs(c - (c + v)) / (float)InitGamePlay.col)));
											tmpItems = ExplodeLockedPartner(tmpItems,r,c+v,ItemEventHandler.fireMagic);
											cellEventHandler.RemoveCell (r - 2, (c + v) - 2, ItemEventHandler.fireMagic);
											tmpItems [r, c + v].SetSelected (true);
											tmpItems [r, c + v].DisableSelect (true);

										} else {
											tmpItems = EatItem (tmpItems, r, c + v,false);
										}
									}
								}

								if(tmpItems[r,c].GetItemType().Equals(Cookie.normal)){
									InitGamePlay.initGamePlay.AddToPool(tmpItems [r, c].GetGameObject ());
								}else{
									tmpItems = EatItem (tmpItems, r, c,ItemEventHandler.fireMagic);
								}


								// In this direction, 4 builds v_thunder and 5 or more builds
								// magic.
								if (v_length == 4) {
									//Vertical_Thunder At MergePoint
									tmpItems [r, c].SetCreated (Cookie.v_thunder);
								} else if (v_length >= 5) {
									//Magic At MergePoint
									tmpItems [r, c].SetCreated (Cookie.magic);
								}

								tmpItems [r, c] = CreateMergedItem (tmpItems [r, c], r, c);

							} else {
								//Chain Three Of Vertical Item
								for (int v = 0; v < v_length; v++) {
									// A run of exactly 3 with no crossing is eaten outright, first
									// cell included.
									if (!tmpItems [r, c + v].GetSelected ()) { 
										if (CheckIsCollectType (tmpItems [r, c + v])) {
											puzzleHandler.CollectType (tmpItems [r, c + v]);
											tmpItems = ExplodeLockedPartner (tmpItems, r, c + v,ItemEventHandler.fireMagic);
											tmpItems [r, c + v].SetSelected (true);
											tmpItems [r, c + v].DisableSelect (true);
										} else {
											tmpItems = EatItem (tmpItems, r, c + v,false);
										}
									}
								}
							

							}

						}
				

					}

				}
			}


			//Check Horizontal
			for (int c = 2; c < col_count + 2; c++) {
				// The second sweep goes down each column, grows runs toward larger row indices
				// from (r, c), and measures crossings along each run cell's row.
				for (int r = 2; r < row_count + 2; r++) {
					if (tmpItems [r, c].GetCanEat ()) {
					
						int mPoint_h = r;


						int right = 1;

						int v_length = 0;

						while (!tmpItems [r, c].GetSelected () && !tmpItems [r + right, c].GetSelected () && tmpItems [r, c].GetGameObjectTagName ().Equals (tmpItems [r + right, c].GetGameObjectTagName ())) {
							right++;
						}
						v_length = right;

						// h_top starts at 1 so the run's own cell is counted on the right-hand
						// side. h_bottom counts matching cells to the left as negative offsets.
						int h_top = 1;
						int h_bottom = 0;
						int cross_length = 0;
						int cross_start = 0;

						if (v_length >= 3) {


							//Check Top and Bottom Point
							for (int hc = 0; hc < v_length; hc++) {




								while (!tmpItems [r, c].GetSelected () && !tmpItems [r + hc, c + h_top].GetSelected () && tmpItems [r, c].GetGameObjectTagName ().Equals (tmpItems [r + hc, c + h_top].GetGameObjectTagName ())) {
									h_top++;
								}
								// This first keeps the longest one-sided reach with its row; the check
								// after it replaces it when the full two-sided length is longer.
								if (h_top > cross_length) {
									cross_length = h_top;
									cross_start = h_bottom;
									mPoint_h = r + hc;
								}

								//Check Bottom Point
								while (!tmpItems [r, c].GetSelected () && !tmpItems [r + hc, c - 1 + h_bottom].GetSelected () && tmpItems [r, c].GetGameObjectTagName ().Equals (tmpItems [r + hc, c - 1 + h_bottom].GetGameObjectTagName ())) {
									h_bottom--;
								}

								// h_top - h_bottom is the length of the crossing run.
								// cross_start keeps its first offset and mPoint_h keeps the
								// row where it crosses.
								if (h_top - h_bottom > cross_length) {
									cross_length = h_top - h_bottom;
									cross_start = h_bottom;
									mPoint_h = r + hc;

								}

								h_top = 1;
								h_bottom = 0;
								//Reset Check Bottom and Top Point
							}



							// A cross builds its boom at (mPoint_h, c). The crossing row run
							// covers column offsets cross_start to cross_start + cross_length - 1
							// from c.
							if (cross_length >= 3) {
								//MoveAndMerger at horizontal item
								for (int h = cross_start; h < cross_length + cross_start; h++) {
									// h == 0 is the meeting cell, which is handled after both
									// loops.
									if (!tmpItems [mPoint_h, c + h].GetSelected () && h != 0) {

										if(CheckIsCollectType(tmpItems[mPoint_h,c+h])){
											puzzleHandler.CollectType(tmpItems[mPoint_h,c+h]);
											tmpItems = ExplodeLockedPartner(tmpItems,mPoint_h,c+h,ItemEventHandler.fireMagic);
											tmpItems[mPoint_h,c+h].SetSelected(true);
											tmpItems[mPoint_h,c+h].DisableSelect(true);
										}
										else if (tmpItems [mPoint_h, c + h].GetItemType ().Equals (Cookie.normal)) {
											StartCoroutine (MoveAndMerge (tmpItems [mPoint_h, c + h], mPoint_h, c,tmpItems [mPoint_h, c].GetLocalPostion(), (Mathf.Abs(c - (c + h)) / (float)InitGamePlay.col)));
											tmpItems = ExplodeLockedPartner(tmpItems,mPoint_h,c+h,ItemEventHandler.fireMagic);
											cellEventHandler.RemoveCell (mPoint_h - 2, (c + h) - 2,ItemEventHandler.fireMagic);
											tmpItems [mPoint_h, c + h].SetSelected (true);
											tmpItems [mPoint_h, c + h].DisableSelect (true);
										} else {
											tmpItems = EatItem (tmpItems, mPoint_h, c + h,false);
										}
									}

								}
								//MoveAndMerger at vertical item 
								for (int v = 0; v < v_length; v++) {
									// The meeting row is skipped. The other run cells slide to
									// (mPoint_h, c) over their row distance divided by the row
									// count.
									if (!tmpItems [r + v, c].GetSelected () && (r + v) != mPoint_h) {
										if(CheckIsCollectType(tmpItems[r+v,c])){
											puzzleHandler.CollectType(tmpItems[r+v,c]);
											tmpItems = ExplodeLockedPartner(tmpItems,r+v,c,ItemEventHandler.fireMagic);
											tmpItems[r+v,c].SetSelected(true);
											tmpItems[r+v,c].DisableSelect(true);
										}
										else if (tmpItems [r + v, c].GetItemType ().Equals (Cookie.normal)) {
											StartCoroutine (MoveAndMerge (tmpItems [r + v, c], mPoint_h, c, tmpItems [mPoint_h, c].GetLocalPostion(),(Mathf.Abs( (r + v) - mPoint_h) / (float)InitGamePlay.row)));
											tmpItems = ExplodeLockedPartner(tmpItems,r+v,c,ItemEventHandler.fireMagic);
											cellEventHandler.RemoveCell ((r + v) - 2, c - 2,ItemEventHandler.fireMagic);
											tmpItems [r + v, c].SetSelected (true);
											tmpItems [r + v, c].DisableSelect (true);

										} else {
											tmpItems = EatItem (tmpItems, r + v, c,false);
										}
									}
								}

								if(tmpItems[mPoint_h,c].GetItemType().Equals(Cookie.normal)){
									InitGamePlay.initGamePlay.AddToPool(tmpItems [mPoint_h, c].GetGameObject ());
								}else{
									tmpItems = EatItem (tmpItems, mPoint_h, c,ItemEventHandler.fireMagic);
								}


								tmpItems [mPoint_h, c].SetCreated (Cookie.boom);
								tmpItems [mPoint_h, c] = CreateMergedItem (tmpItems [mPoint_h, c], mPoint_h, c);
					
							} else if (v_length >= 4) {
						


								//MoveAndMerger at vertical item 
								for (int v = 0; v < v_length; v++) {

									// Without a crossing, a run of 4 or more merges into its first
									// cell (r, c), so v == 0 is skipped.
									if (!tmpItems [r + v, c].GetSelected () && v != 0) {
						
										if (CheckIsCollectType (tmpItems [r + v, c])) {
											puzzleHandler.CollectType (tmpItems [r + v, c]);
											tmpItems = ExplodeLockedPartner(tmpItems,r+v,c,ItemEventHandler.fireMagic);
											tmpItems [r + v, c].SetSelected (true);
											tmpItems [r + v, c].DisableSelect (true);
										} else if ( tmpItems [r + v, c].GetItemType ().Equals (Cookie.normal)) {
											StartCoroutine (MoveAndMerge (tmpItems [r + v, c], r, c,tmpItems [r, c].GetLocalPostion(), (Mathf.Abs(r - (r + v)) / (float)InitGamePlay.row)));
											tmpItems = ExplodeLockedPartner(tmpItems,r+v,c,ItemEventHandler.fireMagic);
											cellEventHandler.RemoveCell ((r + v) - 2, c - 2, ItemEventHandler.fireMagic);
											tmpItems [r + v, c].SetSelected (true);
											tmpItems [r + v, c].DisableSelect (true);

										} else {
											tmpItems = EatItem (tmpItems, r + v, c,false);
										}
									}
								}

								if(tmpItems[r,c].GetItemType().Equals(Cookie.normal)){
									InitGamePlay.initGamePlay.AddToPool(tmpItems [r, c].GetGameObject ());
								}else{
									tmpItems = EatItem (tmpItems, r, c,ItemEventHandler.fireMagic);
								}

								// Only 4 or more reaches this branch, so the else case is exactly
								// 4 and builds h_thunder.
								if (v_length >= 5) {
									//Magic At MergePoint
									tmpItems [r, c].SetCreated (Cookie.magic);
								} else {
									//Horizontal_Thunder At MergePoint
									tmpItems [r, c].SetCreated (Cookie.h_thunder);
								}

								tmpItems [r, c] = CreateMergedItem (tmpItems [r, c], r, c);

							} else {
								//Chain Three Of Vertical Item
								for (int v = 0; v < v_length; v++) {
									// A run of exactly 3 with no crossing: each cell is eaten, the
									// first one included.
									if (!tmpItems [r + v, c].GetSelected ()) {

										if (CheckIsCollectType (tmpItems [r + v, c])) {
											puzzleHandler.CollectType (tmpItems [r + v, c]);
											tmpItems = ExplodeLockedPartner (tmpItems, r + v, c,ItemEventHandler.fireMagic);
											tmpItems [r + v, c].SetSelected (true);
											tmpItems [r + v, c].DisableSelect (true);
										} else {
											tmpItems = EatItem (tmpItems, r + v, c,false);
										}
									}
								}
							

							}

						}

	
					}
				}
			}


			// Returns the unwrapped board. After an exception the input board is returned instead.
			return ItemHandler.RestoreWrapToOrginalMatrix (tmpItems);
		}catch(Exception ex){
			Debug.Log (ex.Message);
		}

		return items;
	}




	private bool CheckIsCollectType (Cookie item)
	{
		// True only in puzzle mode, and only for a normal piece whose tag
		// puzzleHandler.CheckInCollectType accepts. Specials, other game modes and any exception
		// all give false.
		try{
			if(InitGamePlay.GAME_MODE.Equals(InitGamePlay.PUZZLE) && item.GetItemType().Equals(Cookie.normal)){
				if( puzzleHandler.CheckInCollectType(item.GetGameObjectTagName())){

					return true;
				}
			}
		}catch(Exception ex){
			Debug.Log("Errors in CheckIsCollectType");
			Debug.Log(ex.Message);
		}

		return false;
	}
	/*
	 * 
	 * Make Moving Transition from source to dest
	 * 
	 */
	public IEnumerator MoveAndMerge(Cookie item,int i , int j, Vector3 dest, float t){
		// Awards the merge bonus before the piece moves, slides its object to dest over t, and
		// returns the object to the pool only once the slide ends. A Cookie without an object is
		// skipped.
		GameObject tmpObj = item.GetGameObject();
		if (tmpObj != null) {

			ScoreHandler.scoreHandler.BonusScore (item,mergeScore);
			// Yielding on the inner coroutine waits for the slide, so the object stays visible
			// until it reaches the merge point.
			yield return StartCoroutine (Common.MoveLocalObject (tmpObj, dest, t, ItemEventHandler.epsilon));
			InitGamePlay.initGamePlay.AddToPool (tmpObj);

		}

		yield return null;

	}

	/*
	 * 
	 * Created New Merge Item 
	 * 
	 */ 
	private Cookie CreateMergedItem(Cookie item, int i, int j){
		try {
	
						// The old piece's object goes back to the pool first, and the Cookie
						// returned wraps a freshly cloned special at the same local position. Boom
						// and thunder prefabs are chosen by parsing the tag as a number: tag 3
						// picks index 2. A tag that does not parse, or whose index is past the
						// array, lands in the catch, which returns the item passed in.
						InitGamePlay.initGamePlay.AddToPool (item.GetGameObject ());

			if (item.GetCreated ().Equals (Cookie.boom)) {
						int index = int.Parse (item.GetGameObjectTagName ()) - 1;
						GameObject obj = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.boomPrefabs [index], item.GetLocalPostion ());
			

					// If CloneItem returns null, item stays the Cookie passed in.
					if (obj != null) {
							item = new Cookie (obj, Cookie.boom);
							item.SetLocalPostion (obj.transform.localPosition);
							item.SetSelected (false);
					}
			} else if (item.GetCreated ().Equals (Cookie.h_thunder)) {
						int index = int.Parse (item.GetGameObjectTagName ()) - 1;
						GameObject obj = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.h_thunderPrefabs [index], item.GetLocalPostion ());
			

					if (obj != null) {
							item = new Cookie (obj, Cookie.h_thunder);
							item.SetLocalPostion (obj.transform.localPosition);
							item.SetSelected (false);
					}
			} else if (item.GetCreated ().Equals (Cookie.v_thunder)) {
						int index = int.Parse (item.GetGameObjectTagName ()) - 1;
						GameObject obj = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.v_thunderPrefabs [index], item.GetLocalPostion ());
			

					if (obj != null) {
							item = new Cookie (obj, Cookie.v_thunder);
							item.SetLocalPostion (obj.transform.localPosition);
							item.SetSelected (false);
					}
			} else if (item.GetCreated ().Equals (Cookie.magic)) {
						// Magic uses one prefab for every tag, and its creation sound plays only
						// when the clone succeeds.
						GameObject obj = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.magicPrefab, item.GetLocalPostion ());
						
				
				if (obj != null) {
					SoundController.sound.CreateMagicItem();
					item = new Cookie (obj, Cookie.magic);
					item.SetLocalPostion (obj.transform.localPosition);
					item.SetSelected (false);
				}
			}

		// While booster power is on, the new piece's Animator has isCollect set to true.
		if (ScoreHandler.isBoosterPower) {
			GameObject obj =  item.GetGameObject();

			if(obj != null){
				Animator animator = obj.GetComponent<Animator>();

				if(animator != null){
					animator.SetBool("isCollect",ScoreHandler.isBoosterPower);
				}
			}
		}
		} catch (Exception ex) {
			Debug.Log ("Errors in CreateMergedItem!");
			Debug.Log (ex.Message);
		}
		return item;
	}

	/*
	 * 
	 * Eat Boom Item
	 * 
	 */
	public Cookie[,] EatBoomItem(Cookie[,] items, int rowIndex, int colIndex, bool fireMagic= false){
		
		// Indices are wrapped ones: RemoveCell receives rowIndex - 2 and colIndex - 2.
		if (items == null) {
			return null;
		}
	
		try {
			int row_count = items.GetLength (0);
			int col_count = items.GetLength (1);

			// An index at or past the matrix size, or at or below 0, returns null instead of a
			// board, and callers assign that result over their matrix.
			if(rowIndex >= row_count || colIndex >= col_count || rowIndex <= 0 || colIndex <= 0 ){
				return null;
			}

			// The boom is marked selected before its neighbours are eaten. A neighbouring special
			// that blasts back through EatItem then finds it selected, so the chain cannot loop.
			if (!items [rowIndex, colIndex].GetSelected ()) {
				items [rowIndex, colIndex].SetSelected (true);
				items [rowIndex, colIndex].DisableSelect (true);


				StartCoroutine (explodedHandler.ExplodedBoom (items, items [rowIndex, colIndex], ItemEventHandler.explodeBoomDuration, fireMagic));
				items = ExplodeLockedPartner(items,rowIndex,colIndex,fireMagic);
				cellEventHandler.RemoveCell (rowIndex - 2, colIndex - 2, fireMagic);
			}
		
			// Eats the 3×3 block around the centre through EatItem, so specials in it fire and
			// selected cells are skipped. The neighbours are eaten even when the boom itself was
			// already selected.
			for (int i = rowIndex - 1; i <= rowIndex + 1; i++) {
				for (int j = colIndex - 1; j <= colIndex + 1; j++) {
					if (!(i == rowIndex && j == colIndex)) {
                            
                           items =  EatItem(items, i, j,false);
                        
					}
				}
			}
	
				return items;
		} catch (Exception ex) {
			Debug.Log ("Error in EatItemBoom");
			Debug.Log (ex.Message);
		}
		return items;
	}



	/*
	 * 
	 * Eat Thunder Item
	 * 
	 */
	public Cookie[,] EatThunderItem(Cookie[,] items, int rowIndex, int colIndex, bool fireMagic= false){
	
	
		if (items == null) {
			return null;
		}
	
		try {
			int row_count = items.GetLength (0);
			int col_count = items.GetLength (1);

			if(rowIndex >= row_count || colIndex >= col_count|| rowIndex <= 0 || colIndex <= 0 ){
				return null;
			}

			// A horizontal thunder clears the rest of its row and a vertical one the rest of its
			// column. A piece of neither kind changes nothing.
			if (items [rowIndex, colIndex].CheckHorizontalThunder () || items [rowIndex, colIndex].CheckHorizontalAutoThunder ()) {

				if (!items [rowIndex, colIndex].GetSelected ()) {

					items [rowIndex, colIndex].SetSelected (true);
					items [rowIndex, colIndex].DisableSelect (true);

					StartCoroutine (explodedHandler.ExplodedThunder (items[rowIndex,colIndex], ItemEventHandler.explodeThunderDuration,fireMagic));
					items = ExplodeLockedPartner(items, rowIndex, colIndex,fireMagic);
					cellEventHandler.RemoveCell (rowIndex - 2, colIndex - 2, fireMagic);

				}

				// Columns 2 to col_count-3 are the board; the two-cell margin on each side is left
				// alone.
				for (int j = 2; j < col_count - 2; j++) {
					if (j != colIndex) {
					
							items = EatItem (items, rowIndex, j,false);
					}
				}

			} else if (items [rowIndex, colIndex].CheckVerticalThunder () || items [rowIndex, colIndex].CheckVerticalAutoThunder ()) {

				if (!items [rowIndex, colIndex].GetSelected ()) {

					items [rowIndex, colIndex].SetSelected (true);
					items [rowIndex, colIndex].DisableSelect (true);

					StartCoroutine (explodedHandler.ExplodedThunder (items[rowIndex,colIndex], ItemEventHandler.explodeThunderDuration,fireMagic));
					items = ExplodeLockedPartner(items, rowIndex, colIndex,fireMagic);
					cellEventHandler.RemoveCell (rowIndex - 2, colIndex - 2, fireMagic);

				}

				for (int i = 2; i < row_count - 2; i++) {
					if (i != rowIndex) {
					
							items = EatItem (items, i, colIndex,false);
					}
				}
			}
	
			return items;
		} catch (Exception ex) {
			Debug.Log ("Errors in EatIemThunder");
			Debug.Log (ex.Message);
		}
		return items;
	}



	/*
	 * 
	 * Eat Magic Item
	 * 
	 */
	public Cookie[,] EatMagicItem (Cookie[,] items, int rowIndex, int colIndex,string type, bool fireMagic = true){
	

	
		try {
			int row_count = items.GetLength (0);
			int col_count = items.GetLength (1);

			if(rowIndex >= row_count || colIndex >= col_count|| rowIndex <= 0 || colIndex <= 0 ){
				return null;
			}
		
			// FireMagicToItems starts only if the centre is not yet selected, but the sweep below
			// runs in either case.
			if (!items [rowIndex, colIndex].GetSelected ()) {
				items [rowIndex, colIndex].SetSelected (true);
				items [rowIndex, colIndex].DisableSelect (true);

				StartCoroutine(fireController.FireMagicToItems(items, rowIndex,colIndex,type, true));
				items = ExplodeLockedPartner(items, rowIndex, colIndex,fireMagic);
				cellEventHandler.RemoveCell (rowIndex - 2, colIndex - 2, fireMagic);

			}
		
			// Eats every board cell whose tag equals type, except the magic piece itself, and
			// passes the same fireMagic flag to EatItem.
			for (int i = 2; i < row_count - 2; i++) {
				for (int j = 2; j < col_count - 2; j++) {
					// if at type item check type else will destroy by FireMagicToItem
					if (items [i, j].GetGameObjectTagName ().Equals (type)) {
						if (!(i == rowIndex && j == colIndex)) {
							items = EatItem (items, i, j,fireMagic);
						}
					}
				}
			}
	
			return items;
		} catch (Exception ex) {
			Debug.Log ("Errors in EatMagicItem");
			Debug.Log (ex.Message);
		}
			
		return items;
	}



	/*
	 * 
	 * Eat One Item
	 * 
	 */
	public Cookie[,] EatItem(Cookie[,] items, int rowIndex, int colIndex, bool fireMagic = false){
	

		// Handles one cell given in wrapped indices. A selected cell is left alone, so overlapping
		// blasts reaching it again do nothing. A cell that GetCanEat rejects is acted on only when
		// it is an animal.
		try {
			// if item in matrix is eatable is true

			if (!items [rowIndex, colIndex].GetSelected () && items [rowIndex, colIndex].GetCanEat ()) {




					
				// Collect pieces are marked selected and counted, but they are not exploded or
				// passed to the cell handler.
				if(CheckIsCollectType(items[rowIndex,colIndex])){
						items [rowIndex, colIndex].SetSelected (true);
						puzzleHandler.CollectType(items[rowIndex,colIndex]);

						items = ExplodeLockedPartner(items,rowIndex,colIndex,fireMagic);
						
				}else if (items [rowIndex, colIndex].CheckBoom () || items [rowIndex, colIndex].CheckAutoBoom ()) {


					// Specials are routed by kind, and each of those methods marks the piece
					// selected itself before it reaches the neighbours.
					items = EatBoomItem (items, rowIndex, colIndex,fireMagic);

				} else if (items [rowIndex, colIndex].CheckThunder () || items [rowIndex, colIndex].CheckAutoThunder () ) {
					items = EatThunderItem (items, rowIndex, colIndex,fireMagic);

				} else if (items [rowIndex, colIndex].CheckMagic ()  || items [rowIndex, colIndex].CheckAutoMagic () ) {
					// A magic piece fires at its own tag. This also sets the shared
					// ItemEventHandler.fireMagic flag to true, which the chain, board and
					// merge-point calls in this class read and pass on.
					StartCoroutine(fireController.FireMagicToItems(items, rowIndex,colIndex,items [rowIndex, colIndex].GetGameObjectTagName (), true));
					ItemEventHandler.fireMagic= true;
					items = EatMagicItem (items, rowIndex, colIndex,items [rowIndex, colIndex].GetGameObjectTagName () ,true);
				
				} 
				else {
					// A plain piece is marked before ExplodedItem starts. Its locked neighbours
					// and its cell are then handled in the same step.
					items [rowIndex, colIndex].SetSelected (true);
					items [rowIndex, colIndex].DisableSelect (true);
					
					

					StartCoroutine (explodedHandler.ExplodedItem (items [rowIndex, colIndex], ItemEventHandler.explodeItemDuration, fireMagic));
					items = ExplodeLockedPartner(items,rowIndex,colIndex,fireMagic);
					cellEventHandler.RemoveCell (rowIndex - 2, colIndex - 2, fireMagic);

				}
			} else if(!items [rowIndex, colIndex].GetSelected () && items[rowIndex,colIndex].GetItemType ().Equals(Cookie.animal)){
				
				// Animals are caught rather than eaten: the challenge handler takes the object and
				// ChallengeHandler.scoreEachAnimal points are awarded.
				items [rowIndex, colIndex].SetSelected (true);
				items [rowIndex, colIndex].DisableSelect (true);
				
				GameObject obj = items[rowIndex,colIndex].GetGameObject();
				if(obj != null){
					
				
					challengeHandler.CatchAnimal(obj);
					
					ScoreHandler.scoreHandler.BonusScore (items[rowIndex,colIndex],ChallengeHandler.scoreEachAnimal);
				}
				
			}  


		
			return items;
		} catch (Exception ex) {
			Debug.Log ("Errors in EatItem");
			Debug.Log (ex.Message);
		}
	
		return items;
	}


	/*
	 * 
	 * Exploded Locked Item if near matrix[rowIndex,colIndex] is locked item;
	 * 
	 */
	public Cookie[,] ExplodeLockedPartner(Cookie[,] items, int rowIndex,int colIndex,bool fireMagic=false){
		// Checks the four orthogonal neighbours in the order right, left, below, above, and has
		// lockedController break each locked one. The ±1 reads need a margin around the cell,
		// which the wrapped board provides. An exception ends the checks and returns the board as
		// updated so far.
		try {
			if (items [rowIndex, colIndex + 1].CheckLocked ()) {
				items = lockedController.ExplodedLockedItem (items, rowIndex, colIndex + 1, fireMagic);
			}
			if (items [rowIndex, colIndex - 1].CheckLocked ()) {
				items = lockedController.ExplodedLockedItem (items, rowIndex, colIndex - 1, fireMagic);
			}
			if (items [rowIndex + 1, colIndex].CheckLocked ()) {
				items = lockedController.ExplodedLockedItem (items, rowIndex + 1, colIndex, fireMagic);

			}
			if (items [rowIndex - 1, colIndex].CheckLocked ()) {
				items = lockedController.ExplodedLockedItem (items, rowIndex - 1, colIndex, fireMagic);
			}
		} catch (Exception ex) {
			Debug.Log (ex.Message);
		}
		return items;
	}


	/* 
	 * Eat Boom Item when operation is swapping
	 * 
	 */ 
	public Cookie[,] EatBoomItemSwap(Cookie[,] items, int rowIndex, int colIndex){
	

		try {
			// Adds 2 to turn original indices into wrapped ones, runs EatBoomItem on the wrapped
			// copy, and unwraps the result.
			Cookie[,] tmpItems = ItemHandler.CloneToWrapMatrix (items);
		
	
			tmpItems = EatBoomItem (tmpItems, rowIndex + 2, colIndex + 2,false);
				
				
			return ItemHandler.RestoreWrapToOrginalMatrix (tmpItems);
		} catch (Exception) {
			Debug.Log ("Errors in EatBoomItemSwap");
		}
		
		return items;
	}



	/*
	 * 
	 * Eat Thunder Item when operation is swap
	 * 
	 */
	public Cookie[,] EatThunderItemSwap(Cookie[,] items, int rowIndex, int colIndex){
	
	
		try {
			// Uses the same wrap, +2 offset and unwrap around EatThunderItem. A cell that is not a
			// thunder comes back with the board unchanged.
			Cookie[,] tmpItems = ItemHandler.CloneToWrapMatrix (items);
		
		
			
				tmpItems = EatThunderItem (tmpItems, rowIndex + 2, colIndex + 2,false);
				
				
			return ItemHandler.RestoreWrapToOrginalMatrix (tmpItems);
		} catch (Exception ex) {
			Debug.Log ("Errors in EatThunderItemSwap");
			Debug.Log (ex.Message);
		}
		return items;
	}


	/*
	 * 
	 * Eat Magic Item When Operation is Swapping
	 * 
	 */
	public Cookie[,] EatMagicItemSwap(Cookie[,] items, int rowIndex, int colIndex, string type){
		Debug.Log ("EatMagicItemSwap");
	

		try {
			// EatMagicItem runs with fireMagic false, so the pieces it eats receive false, while
			// FireMagicToItems is still started with true.
			Cookie[,] tmpItems = ItemHandler.CloneToWrapMatrix (items);
		
	
		
				tmpItems = EatMagicItem (tmpItems, rowIndex + 2, colIndex + 2,type,false);
				
				

				return ItemHandler.RestoreWrapToOrginalMatrix (tmpItems);
		} catch (Exception ex) {
			Debug.Log ("Errors in EatMagicItemSwap");
			Debug.Log (ex.Message);
		}
		
		return items;
	}


	/*
	 * 
	 * Find Item type=Created=Boom and EatBoom
	 * 
	 */
	public Cookie[,] EatBoostedBooms(Cookie[,] items,string tagName){
		Debug.Log ("EatBoostedBooms..........");
	
		try {
			int row_count = items.GetLength (0);
			int col_count = items.GetLength (1);
		
			// Each cell whose tag equals tagName, of any piece kind, gets a 3×3 blast through
			// EatBoomItemSwap. Every hit wraps and unwraps the whole board, and the scan continues
			// over the result.
			for (int i = 0; i < row_count; i++) {
				for (int j = 0; j < col_count; j++) {
					if (items [i, j].GetGameObjectTagName ().Equals (tagName)) {
						items = EatBoomItemSwap (items, i, j);
					}
				}
			}
		} catch (Exception ex) {
			Debug.Log ("Errors in EatBoostedBooms");
			Debug.Log (ex.Message);
		}
		return items;
	}


	/*
	 * 
	 * Find item Created Type Thunder  Eat It
	 * 
	 */
	public Cookie[,] EatBoostedThunders(Cookie[,] items, string tagName){
	

		try {
			int row_count = items.GetLength (0);
			int col_count = items.GetLength (1);
		
			// Only tagged cells that are horizontal or vertical thunders fire; EatThunderItem
			// returns any other cell unchanged.
			for (int i = 0; i < row_count; i++) {
				for (int j = 0; j < col_count; j++) {
					if (items [i, j].GetGameObjectTagName ().Equals (tagName)) {
						items = EatThunderItemSwap (items, i, j);
					}
				}
			}
	
		} catch (Exception ex) {
			Debug.Log ("Errors in EatBoostedThunders");
			Debug.Log (ex.Message);
		}
	

		return items;
	}



	/*
	 * 
	 * Eat A fired_Pointer
	 * 
	 */
	public Cookie[,] EatFiredPointer(Cookie[,] items){
	
		Debug.Log ("EatBoostedThunders..........");
	
		try {
		
			int row_count = items.GetLength (0);
			int col_count = items.GetLength (1);
		
			// Fires every thunder that has an object. A thunder already set off earlier in the
			// scan is selected, so reaching it again skips its animation, and EatItem skips the
			// selected cells of its line.
			for (int i = 0; i < row_count; i++) {
				for (int j = 0; j < col_count; j++) {
					// check type then swap if thunder
					if (items [i, j].GetGameObject() != null && items [i, j].CheckThunder () ) {
						items = EatThunderItemSwap (items, i, j);
					
					}
				}
			}

		} catch (Exception ex) {
			Debug.Log ("Errors in EatFiredPointer");
			Debug.Log (ex.Message);
		}
	
		return items;
	}



	public Cookie[,] EatAllBoard(Cookie[,] items, float t) {

		try {
			Cookie[,] tmpItems = ItemHandler.CloneToWrapMatrix (items);
		
			int row_count = tmpItems.GetLength (0);
			int col_count = tmpItems.GetLength (1);

		
			// Eats every unselected, eatable board cell in row order and passes the shared
			// fireMagic flag. Specials fire when reached, and cells their blasts eat are already
			// selected by the time the scan gets to them.
			for (int i = 2; i < row_count-2; i++) {
			
				for (int j = 2; j < col_count-2; j++) {
				
					if (tmpItems [i, j].GetCanEat ()) {

						if (!tmpItems [i, j].GetSelected ()) {
		
							tmpItems = EatItem (tmpItems , i , j,ItemEventHandler.fireMagic);

												
						}
					}
				}
				

			}
				
		return ItemHandler.RestoreWrapToOrginalMatrix (tmpItems);
		} catch (Exception ex) {
			Debug.Log ("Errors in EatAllBoard");
			Debug.Log (ex.Message);
		}

		return items;
	}

	/*
	 * 
	 * 
	 * Eat Multi Boom and Multi Thunder when operation is swap
	 * 
	 */
	public Cookie[,] h_EatCombineBoomAndThunder(Cookie[,] items, int row_start, int row_end){
		Debug.Log ("h_EatCombineBoomAndThunder");
	
		try {
			Cookie[,] tmpItems = ItemHandler.CloneToWrapMatrix (items);
			int col_count = tmpItems.GetLength (1);

			// Orders the two rows so either argument can be the larger one. Rows 5 and 3 give
			// firstRow 3 and lastRow 5, which are wrapped rows 5 to 7 inclusive.
			int firstRow = (row_end > row_start) ? row_start : row_end;
			int lastRow = (row_end >= row_start) ? row_end : row_start;
		
			for (int i = firstRow + 2; i <= lastRow + 2; i++) {
				//Eat All item in horizontal item
				for (int j = 2; j < col_count - 2; j++) {
					// Every cell in those rows goes through EatItem, which skips selected cells
					// and fires any special it meets.
					tmpItems = EatItem (tmpItems, i, j,false);					
				}
			}
				
				
			return ItemHandler.RestoreWrapToOrginalMatrix (tmpItems);
		} catch (Exception ex) {
			Debug.Log ("Errors in h_EatCombineBoomAndThunder");
			Debug.Log (ex.Message);
		}
	
		return items;
	}


	public Cookie[,] v_EatCombineBoomAndThunder(Cookie[,] items, int col_start, int col_end){
		Debug.Log ("v_EatCombineBoomAndThunder");

		try {
			Cookie[,] tmpItems = ItemHandler.CloneToWrapMatrix (items);

			int row_count = tmpItems.GetLength (0);

			// Orders the columns the same way, then eats each cell of those columns from wrapped
			// row 2 to row_count-3.
			int firstCol = (col_end > col_start) ? col_start : col_end;
			int lastCol = (col_end >= col_start) ? col_end : col_start;


			for (int i = firstCol + 2; i <= lastCol + 2; i++) {
				//Eat All item in vertical item
				for (int j = 2; j < row_count - 2; j++) {
					tmpItems = EatItem (tmpItems,j,i,false);
				}
			}


			return ItemHandler.RestoreWrapToOrginalMatrix (tmpItems);
		} catch (Exception ex) {
			Debug.Log ("Errors in v_EatCombineBoomAndThunder");
			Debug.Log (ex.Message);
		}

		return items;
	}



	
	/*
	 * 
	 * 
	 * Start Magic Times -> 
	 * (Check Booster type Thunder or booster type Boom) and Eat All board
	 * 
	 */
	public IEnumerator EatMagicTime(){

		// Scans ItemEventHandler.itemMatrix in original indices and fires only the first thunder
		// or boom found in row-then-column order, writing the result back to the shared matrix.
		for (int i = 0; i < InitGamePlay.row; i++){
			
			
			
			for (int j = 0; j < InitGamePlay.col; j++){
				if (ItemEventHandler.itemMatrix [i, j].GetGameObject () != null && ItemEventHandler.itemMatrix [i, j].CheckThunder ()) {
					
					isMagicTime = true;
					ItemEventHandler.itemMatrix = EatThunderItemSwap (ItemEventHandler.itemMatrix, i, j);
					break;
				}else if(ItemEventHandler.itemMatrix [i, j].GetGameObject () != null && ItemEventHandler.itemMatrix [i, j].CheckBoom ()){
					
					isMagicTime = true;
					ItemEventHandler.itemMatrix = EatBoomItemSwap (ItemEventHandler.itemMatrix, i, j);
					break;
				}else{
					// Reset on each ordinary cell. Both loops break straight after a hit, so the
					// flag ends true only when a special was fired.
					isMagicTime = false;
				}
			}
			
			if(isMagicTime){
				break;
			}
			
		}
		
		// After a hit, waits for the boom explosion time and then asks ItemEventHandler to refill
		// the board. When no special is left, the game-complete dialog is shown.
		if (isMagicTime) {
			
			yield return new WaitForSeconds (ItemEventHandler.explodeBoomDuration);
			ItemEventHandler.SetFillItemMatrix (ItemEventHandler.FILL_IEM_MATRIX_ACTIVATED);
			
		}else {
			GamePlayController.gamePlayController.LoadGameCompleteDlg();


		}
		yield return null;
	}
	
}
