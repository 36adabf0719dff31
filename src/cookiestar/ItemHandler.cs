/*
 * Board logic for a match-three grid of Cookie pieces. It detects three-in-a-row chains that
 * already exist, decides whether any move remains, and reshuffles the movable pieces when needed.
 * It also maps GameObjects back to grid slots by their local position and runs coroutines that
 * move or scale a piece's GameObject. Grids are indexed [row, col], and row 0 holds the highest
 * local y. The chain and move checks work on a copy padded by CloneToWrapMatrix, and InitBoard
 * reshuffles with ResetMatrix until CheckHasMove passes and CheckHasValidChain fails.
 */
using UnityEngine;
using System.Collections;
using cookiestar.models;
using System.Collections.Generic;

namespace cookiestar
{
    /// <summary>
    /// Holds no state of its own; every member is static and works on the arrays and objects passed
    /// in.
    /// </summary>
    public class ItemHandler
    {
		/// <summary>
		/// Reshuffles until the board has at least one move and no ready-made chain, then returns
		/// the reshuffled board. It returns null when the input already met both conditions, so the
		/// caller can keep its own array. Each pass reshuffles the result of the previous pass.
		/// </summary>
		public static Cookie[,] InitBoard(Cell[,] cells,Cookie [,] items){

			// Records whether any shuffle happened, which decides between returning the new array
			// and returning null.
			bool reset = false;
            while (!CheckHasMove(items) || CheckHasValidChain(items))
            {
               
                items = ResetMatrix(cells,items);
                reset = true;
            }
			if (reset) {
				return items;
			
			} else
				return null;
		}
        /// <summary>
        /// Shuffles only the movable pieces. The first pass gathers every piece that is not on a
        /// vacancy cell, not of a fixed type (chocolate, chocolatex2, cookie, gift) and not
        /// selected. The second pass walks the same slots with the identical test and refills each
        /// one with a random draw from that pool. Because both passes use the same condition, the
        /// pool holds exactly as many pieces as there are slots to fill. Fixed pieces keep their
        /// slot, and the returned array is new but holds the same Cookie references.
        /// </summary>
        public static Cookie[,] ResetMatrix(Cell[,] cells,Cookie[,] items)
        {
            Debug.Log("ResetMatrix");
            int row = items.GetLength(0);
            int col = items.GetLength(1);

   
            ArrayList itemsArr = new ArrayList();
          
            Cookie[,] resultArr = new Cookie[row, col];
            int index = 0;

            for (int rowIdx = 0; rowIdx < row; rowIdx++)
            { 
                for (int colIdx = 0; colIdx < col; colIdx++)
                {
					if (cells[rowIdx,colIdx].GetCellType().Equals(Cell.vacancy) || items[rowIdx,colIdx].GetItemType().Equals(Cookie.chocolate) || items[rowIdx,colIdx].GetItemType().Equals(Cookie.chocolatex2) || items[rowIdx,colIdx].GetItemType().Equals(Cookie.cookie) || items[rowIdx,colIdx].GetItemType().Equals(Cookie.gift) || items[rowIdx,colIdx].GetSelected()) //ignore
                        continue;
                    itemsArr.Add(items[rowIdx, colIdx]);
                }
            }
            

            for (int rowIdx = 0; rowIdx < row; rowIdx++)
            {
                for (int colIdx = 0; colIdx < col; colIdx++)
                {
					if (cells[rowIdx,colIdx].GetCellType().Equals(Cell.vacancy) || items[rowIdx,colIdx].GetItemType().Equals(Cookie.chocolate) || items[rowIdx,colIdx].GetItemType().Equals(Cookie.chocolatex2) || items[rowIdx,colIdx].GetItemType().Equals(Cookie.cookie) || items[rowIdx,colIdx].GetItemType().Equals(Cookie.gift) || items[rowIdx,colIdx].GetSelected()) //ignore!!
                    {
						resultArr [rowIdx, colIdx] = items [rowIdx, colIdx];
                    }
                    else
                    {
                        // Random.Range with int arguments excludes the upper bound, so index is
                        // always a valid pool position. Removing the drawn piece keeps any piece
                        // from being placed twice.
                        index = Random.Range(0, itemsArr.Count);
                        resultArr[rowIdx, colIdx] = (Cookie)itemsArr[index];
                        itemsArr.RemoveAt(index);
                    }

                }
            }
            return resultArr;
        }

        /// <summary>
        /// Marks numberItem distinct random pieces as selected and returns the same array it was
        /// given. If numberItem exceeds the candidate count, the draw after the list empties reads
        /// list[0] of an empty list. That throws, the exception is logged, and the pieces marked
        /// before it stay selected.
        /// </summary>
        public static Cookie[,] GetItemsToFirePointer(Cell[,] cells, Cookie[,] items, int numberItem)
        {
			
			List<Cookie> list = new List<Cookie>();
            try
            {
                int row = items.GetLength(0);
                int col = items.GetLength(1);

				for (int rowIdx=0;rowIdx<row;rowIdx++){
					for(int colIdx=0;colIdx<col;colIdx++){
						// Only normal pieces not yet selected are candidates, so a piece that is
						// already selected is never drawn again.
						if(items[rowIdx,colIdx].GetItemType().Equals(Cookie.normal) && !items[rowIdx,colIdx].GetSelected()){
							list.Add (items[rowIdx,colIdx]);
						}
						else{
							continue;
						}
					}
				}
				
				int index = 0;
                for (int i = 0; i < numberItem; i++)
                {
                    // Drawing without replacement gives numberItem different pieces whenever there
                    // are enough candidates.
                    index = Random.Range(0, list.Count);
                    Cookie item = list[index];
                    list.RemoveAt(index);
					// Maps a piece's local position back to an array index, with y counting up
					// from the bottom row. With InitGamePlay.row = 8, a piece at (3, 7) maps to
					// [0, 3].
					items [InitGamePlay.row - 1 - (int)Mathf.Round(item.GetLocalPostion().y), (int)Mathf.Round(item.GetLocalPostion().x)].SetSelected (true);
                }

            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
			
			return items;
			
		}
		

		/// <summary>
		/// Returns a grid holding the local position of each movable piece, using the same skip
		/// test as ResetMatrix. Skipped slots keep the default Vector3.zero. If an exception
		/// occurs, it is logged and the positions filled so far are returned.
		/// </summary>
		public static Vector3[,] GetPositionItemInMatrix(Cell[,] cells,Cookie [,] items){

			int row = items.GetLength(0);
			int col = items.GetLength (1);

			Vector3[,] result = new Vector3[row,col];

			try{
				for (int rowIdx=0;rowIdx<row;rowIdx++){
					for(int colIdx=0;colIdx<col;colIdx++){
						if(cells[rowIdx,colIdx].GetCellType().Equals(Cell.vacancy) || items[rowIdx,colIdx].GetItemType().Equals(Cookie.chocolate) || items[rowIdx,colIdx].GetItemType().Equals(Cookie.chocolatex2) || items[rowIdx,colIdx].GetItemType().Equals(Cookie.cookie) || items[rowIdx,colIdx].GetItemType().Equals(Cookie.gift) || items[rowIdx,colIdx].GetSelected()){ //ignore
							continue;
						}
						else{
							result[rowIdx,colIdx] = items[rowIdx,colIdx].GetLocalPostion ();
						}
					}
				}
			}
			catch(System.Exception e){
				Debug.Log (e.Message);
			}
			return result;
		}

		/// <summary>
		/// Checks run in this order and stop at the first success: a magic piece anywhere, then two
		/// touching boosters, then a single swap that would form a chain.
		/// </summary>
		public static bool CheckHasMove (Cookie[,] items){
		  
			int row = items.GetLength(0);
			int col = items.GetLength(1);

			if (CheckItemMagic (items, row, col)) {
				Debug.Log ("Have item magic");
				return true;
			}
			if (CheckTwoBoosterValid (items, row, col)) {
				Debug.Log ("Have 2 booster valid");
				return true;
			}
			if (CheckHasMoveValidChain (items, row, col)) {
				return true;	
			} else {
				Debug.Log ("Can not move to create chain valid !!!");
				return false;
			}
		}
		/// <summary>
		/// Checks the item magic.
		/// Check has item Magic or not
		/// </summary>
		/// <returns><c>true</c>, if item magic was checked, <c>false</c> otherwise.</returns>
		/// <param name="items">Items.</param>
		/// <param name="row">Row.</param>
		/// <param name="col">Col.</param>
		private static bool CheckItemMagic(Cookie [,] items, int row, int col){
			// A single piece reporting CheckMagic is enough, and the scan stops at the first one.
			for (int rowIdx = 0; rowIdx < row; rowIdx++) {
				for (int colIdx = 0; colIdx < col; colIdx++) {
					if (items [rowIdx, colIdx].CheckMagic ()) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks the two booster valid.
		/// </summary>
		/// <returns><c>true</c>, if two booster valid was checked, <c>false</c> otherwise.</returns>
		/// <param name="items">Items.</param>
		/// <param name="row">Rows.</param>
		/// <param name="col">Cols.</param>
		private static bool CheckTwoBoosterValid(Cookie [,] items, int row, int col){
			// Each touching pair is found from its upper or left member by looking only one row
			// down and one column right, so up and left never need checking. Pieces in the last
			// row look only right, pieces in the last column look only down, and the bottom-right
			// corner has nothing left to test.
			for (int rowIdx = 0; rowIdx < row; rowIdx++) {
				for (int colIdx = 0; colIdx < col; colIdx++) {
					if (items [rowIdx, colIdx].CheckBooster ()) {
						if (rowIdx < row - 1 && colIdx < col - 1) {
							if (items [rowIdx + 1, colIdx].CheckBooster () || items [rowIdx, colIdx + 1].CheckBooster ()) {
								return true;
							}
						} else if (rowIdx == row - 1 && colIdx < col - 1) {
							if (items [rowIdx, colIdx + 1].CheckBooster ()) {
								return true;
							}
						} else if (rowIdx < row - 1 && colIdx == col - 1) {
							if (items [rowIdx + 1, colIdx].CheckBooster ()) {
								return true;
							}
						} else {
							// do in here when rowIdx == row - 1 && colIdx == col - 1 (last idx in matrix(board))
							continue;
						} 

					} else {
						continue;
					}
						
				}
			}
			return false;
		}



		/// <summary>
		/// Checks the has move valid chain.
		/// Check move valid to create chain item (>=3)
		/// </summary>
		/// <returns><c>true</c>, if has move valid chain was checked, <c>false</c> otherwise.</returns>
		/// <param name="items">Items.</param>
		/// <param name="row">Row.</param>
		/// <param name="col">Col.</param>
		private static bool CheckHasMoveValidChain (Cookie[,] items, int row, int col){
			// Scans a padded copy, so board cells sit at indices 2..row+1 and 2..col+1, which are
			// exactly the ranges the loops cover. Neighbour reads that step past the board edge
			// land on padding cells instead of needing separate bounds checks.
			Cookie[,] cloneMatrix = CloneToWrapMatrix (items);
			// check row
			for (int rowIdx = 2; rowIdx < row + 2; rowIdx++) {
				for (int colIdx = 2; colIdx < col+2; colIdx++) {
					// Only edible pieces that have a GameObject can anchor a pattern.
					if (!cloneMatrix [rowIdx, colIdx].GetCanEat () || cloneMatrix [rowIdx, colIdx].GetGameObject () == null) {
						continue;
					}
					// 1. hai o tiep dau
					// 1.a. swap vi tri dau
						if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx, colIdx+1].GetGameObjectTagName ())) {
							if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx + 1, colIdx + 2].GetGameObjectTagName ()) && cloneMatrix[rowIdx,colIdx+2].GetCanSwap()) {
								return true;
							} else if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx - 1, colIdx + 2].GetGameObjectTagName ()) && cloneMatrix[rowIdx,colIdx+2].GetCanSwap()) {
								return true;
							} else if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx, colIdx + 3].GetGameObjectTagName ()) && cloneMatrix[rowIdx,colIdx+2].GetCanSwap()) {
								return true;
							}
								// 1.b. swap vi tri cuoi
							else if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx + 1, colIdx - 1].GetGameObjectTagName ()) && cloneMatrix[rowIdx,colIdx-1].GetCanSwap()) {
								return true;
							} else if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx - 1, colIdx - 1].GetGameObjectTagName ()) && cloneMatrix[rowIdx,colIdx-1].GetCanSwap()) {
								return true;
							} else if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx, colIdx - 2].GetGameObjectTagName ()) && cloneMatrix[rowIdx,colIdx-1].GetCanSwap()) {
								return true;
							}
						}

							// 2. hai o cach nhau 1 o trong
							// 2.a. swap vi tri dau
						else if(cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx, colIdx+2].GetGameObjectTagName ()) && cloneMatrix[rowIdx,colIdx+1].GetCanSwap()){
							if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx + 1, colIdx + 1].GetGameObjectTagName ())) {
								return true;
							}else if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx - 1, colIdx + 1].GetGameObjectTagName ())) {
								return true;
							}	
						}else{
							continue;
						}
				}
			}
			// check column
			for (int colIdx = 2; colIdx < col+2; colIdx++) {
				for (int rowIdx = 2; rowIdx < row+2; rowIdx++) {
					if (!cloneMatrix [rowIdx, colIdx].GetCanEat () || cloneMatrix [rowIdx, colIdx].GetGameObject () == null) {
						continue;
					}

					// 1. hai o tiep dau
					// 1.a. swap vi tri dau
						if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx+1, colIdx].GetGameObjectTagName ())) {
							if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx + 2, colIdx+1].GetGameObjectTagName ()) && cloneMatrix[rowIdx+2,colIdx].GetCanSwap()) {
								return true;
							} else if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx +2, colIdx-1].GetGameObjectTagName ()) && cloneMatrix[rowIdx+2,colIdx].GetCanSwap()) {
								return true;
							} else if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx+3, colIdx].GetGameObjectTagName ()) && cloneMatrix[rowIdx+2,colIdx].GetCanSwap()) {
								return true;
							}
								// 1.b. swap vi tri cuoi
							else if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx-1, colIdx+1].GetGameObjectTagName ()) && cloneMatrix[rowIdx-1,colIdx].GetCanSwap()) {
								return true;
							} else if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx-1, colIdx-1].GetGameObjectTagName ()) && cloneMatrix[rowIdx-1,colIdx].GetCanSwap()) {
								return true;
							} else if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx-2, colIdx].GetGameObjectTagName ()) && cloneMatrix[rowIdx-1,colIdx].GetCanSwap()) {
								return true;
							}
						}
							// 2. hai o cach nhau 1 o trong
							// 2.a. swap vi tri dau
						else if(cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx+2, colIdx].GetGameObjectTagName ()) && cloneMatrix[rowIdx+1,colIdx].GetCanSwap()){
							if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx + 1, colIdx+1].GetGameObjectTagName ())) {
								return true;
							}else if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx + 1, colIdx-1].GetGameObjectTagName ())) {
								return true;
							}
						}else{
							continue;
						}
				}
			}
			return false;
		}

		/// <summary>
		/// Reports whether three equal tags already sit in a line. It reads the padded copy
		/// rightwards and downwards from each board cell, so every run of three or more is found
		/// from its first cell. Only the starting piece must be edible, but all three must have a
		/// GameObject before their tags are compared.
		/// </summary>
		public static bool CheckHasValidChain(Cookie[,] items){
			int row = items.GetLength(0);
			int col = items.GetLength(1);

			Cookie[,] cloneMatrix = CloneToWrapMatrix (items);
			// check row
			for (int rowIdx = 2; rowIdx < row+2; rowIdx++) {
				for (int colIdx = 2; colIdx < col+2; colIdx++) {
					if (!cloneMatrix [rowIdx, colIdx].GetCanEat ()) {
						continue;
					}
					if (cloneMatrix [rowIdx, colIdx].GetGameObject () != null && cloneMatrix [rowIdx, colIdx+1].GetGameObject () != null && cloneMatrix [rowIdx, colIdx+2].GetGameObject () != null) {
						if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx, colIdx + 1].GetGameObjectTagName ())) {
							if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx, colIdx + 2].GetGameObjectTagName ())) {
								return true;
							}
						}
					}
				}
			}
			// check column
			for (int colIdx = 2; colIdx < col+2; colIdx++) {
				for (int rowIdx = 2; rowIdx < row+2; rowIdx++) {
					if (!cloneMatrix [rowIdx, colIdx].GetCanEat ()) {
						continue;
					}
					if (cloneMatrix [rowIdx, colIdx].GetGameObject () != null && cloneMatrix [rowIdx+1, colIdx].GetGameObject () != null && cloneMatrix [rowIdx+2, colIdx].GetGameObject () != null) {
						if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx+1, colIdx].GetGameObjectTagName ())) {
							if (cloneMatrix [rowIdx, colIdx].GetGameObjectTagName ().Equals (cloneMatrix [rowIdx + 2, colIdx].GetGameObjectTagName ())) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Builds a (row+4) by (col+4) grid. The two outer rows and columns on each side get fresh
		/// blank Cookie objects, and the interior holds the original Cookie references shifted by
		/// two. Changes made through the interior therefore reach the same pieces. Example: an 8x8
		/// board gives 12x12, with items[0,0] at [2,2] and items[7,7] at [9,9].
		/// </summary>
		public static Cookie[,] CloneToWrapMatrix(Cookie[,] items){
			int row = items.GetLength(0);
			int col = items.GetLength(1);
			int wrapRow = row + 4;
			int wrapCol = col + 4;

			Cookie[,] wrapMatrix = new Cookie[wrapRow, wrapCol];
			for (int rowIdx = 0; rowIdx < wrapRow; rowIdx++) {
				for (int colIdx = 0; colIdx < wrapCol; colIdx++) {
					// Matches border cells only; interior cells stay null here and are filled by
					// the copy loop below.
					if (0 <= rowIdx && rowIdx <= 1 || row + 2 <= rowIdx && rowIdx <= row + 3 || 0 <= colIdx && colIdx <= 1 || col + 2 <= colIdx && colIdx <= col + 3) {
						wrapMatrix [rowIdx, colIdx] = new Cookie ();
					}
				}
			}
			for (int rowIdx = 0; rowIdx < row; rowIdx++) {
				for (int colIdx = 0; colIdx < col; colIdx++) {
					wrapMatrix [rowIdx + 2, colIdx + 2] = items [rowIdx, colIdx];
				}
			}
			return wrapMatrix;
		}

		/// <summary>
		/// Reverses CloneToWrapMatrix by dropping two cells from each side, so a 12x12 input yields
		/// the 8x8 block at [2..9, 2..9].
		/// </summary>
		public static Cookie[,] RestoreWrapToOrginalMatrix(Cookie[,] wrapItems){
			int wrapRow = wrapItems.GetLength(0);
			int wrapCol = wrapItems.GetLength(1);
			// Below 5 in either dimension there is no interior cell to keep, so the input comes
			// back unchanged.
			if (wrapRow < 5 || wrapCol < 5) {
				return wrapItems;
			}
			int row = wrapRow - 4;
			int col = wrapCol - 4;

			Cookie[,] orginalMatrix = new Cookie[row, col];

			for (int rowIdx = 2; rowIdx < wrapRow - 2; rowIdx++) {
				for (int colIdx = 2; colIdx < wrapCol - 2; colIdx++) {
					orginalMatrix [rowIdx-2, colIdx-2] = wrapItems [rowIdx, colIdx];
				}
			}
			return orginalMatrix;
		}
		/// <summary>
		/// Finds the item with game object.
		/// </summary>
		/// <returns>The item with game object.</returns>
		/// <param name="items">Items.</param>
		/// <param name="obj">Object.</param>
		public static Cookie FindItemWithGameObject(Cookie[,] items, GameObject obj){
            try
            {
                if (obj == null || items == null)
                {
                    return null;
                }
                int row = items.GetLength(0);
                int col = items.GetLength(1);

                // Inverts the position layout using this grid's own row count. With 8 rows, a
                // GameObject at local (3, 7) gives rowPos round(8-1-7) = 0 and colPos 3. Rounding
                // snaps a piece slightly off its slot to the nearest slot, and positions outside
                // the grid return null.
                int rowPos = (int)Mathf.Round(row - 1 - obj.transform.localPosition.y);
                int colPos = (int)Mathf.Round(obj.transform.localPosition.x);

                if (obj != null && 0 <= rowPos && rowPos < row && 0 <= colPos && colPos < col)
                {
                    return items[rowPos, colPos];
                }
                else
                    return null;
            }
            catch (System.Exception e)
            {
                Debug.Log("Error in FindItemWithGameObject");
                Debug.Log(e.Message);
                return null;
            }
		}
       
		/// <summary>
		/// Checks the swap2 game object.
		/// </summary>
		/// <returns><c>true</c>, if swap2 game object was checked, <c>false</c> otherwise.</returns>
		/// <param name="a">First object.</param>
		/// <param name="b">Second object.</param>
		public static bool CheckSwap2GameObject(GameObject a,GameObject b){
            // A null or inactive object can never take part in a swap.
            if(a == null || b == null || !a.activeSelf || !b.activeSelf)
            {
                return false;
            }

			// Compares rounded local positions. The two are swappable only if they share a row and
			// differ by exactly one column, or share a column and differ by exactly one row.
			// Diagonal neighbours and two objects on the same slot return false.
			if (Mathf.RoundToInt (a.transform.localPosition.y) == Mathf.RoundToInt (b.transform.localPosition.y)) {
				if (Mathf.RoundToInt (a.transform.localPosition.x) == Mathf.RoundToInt (b.transform.localPosition.x) - 1
					|| Mathf.RoundToInt (a.transform.localPosition.x) == Mathf.RoundToInt (b.transform.localPosition.x) + 1) {
					return true;
				} else
					return false;
			} else if (Mathf.RoundToInt (a.transform.localPosition.x) == Mathf.RoundToInt (b.transform.localPosition.x)) {
				if (Mathf.RoundToInt (a.transform.localPosition.y) == Mathf.RoundToInt (b.transform.localPosition.y) - 1
					|| Mathf.RoundToInt (a.transform.localPosition.y) == Mathf.RoundToInt (b.transform.localPosition.y) + 1) {
					return true;
				} else
					return false;
			} else
				return false;
		}

		/// <summary>
		/// Finds the piece by position. When no piece is found, the call on null throws, is caught
		/// and logged, and the result is false. The Boom, Thunder and CanEat variants below follow
		/// the same pattern.
		/// </summary>
		public static bool CheckMagicGameObject(Cookie[,] items,GameObject obj){
            try
            {
                Cookie item = FindItemWithGameObject(items, obj);
                return item.CheckMagic();
            }
            catch (System.Exception e)
            {
                Debug.Log("Errors in CheckMagicGameObject");
                Debug.Log(e.Message);
            }
            return false;
		}

		public static bool CheckBoomGameObject(Cookie[,] items, GameObject obj){
            try
            {
                Cookie item = FindItemWithGameObject(items, obj);
                return item.CheckBoom();
            }
			catch(System.Exception e){
				Debug.Log ("Errors in CheckBoomGameObject");
				Debug.Log (e.Message);
			}
			return false;
		}

		public static bool CheckThunderGameObject(Cookie[,] items, GameObject obj){
            try
            {
                Cookie item = FindItemWithGameObject(items, obj);
                return item.CheckThunder();
            }
            catch (System.Exception e)
            {
                Debug.Log("Errors in CheckThunderGameObject");
                Debug.Log(e.Message);
            }
            return false;
		}
		public static bool CheckCanEatGameObject(Cookie[,] items, GameObject obj){
            try
            {
                Cookie item = FindItemWithGameObject(items, obj);
                return item.GetCanEat();
            }
            catch (System.Exception e)
            {
                Debug.Log("Errors in CheckCanEatGameObject");
                Debug.Log(e.Message);
            }
            return false;
		}
		public static bool CheckValidChainAtItem(Cookie[,] items,int rowIndex,int colIndex){
			if (items == null) {
				return false;	
			}
			// Counts the run of matching tags through board cell (rowIndex, colIndex), adding 2 to
			// reach it in the padded copy. Each offset starts one step out and grows while the
			// neighbour is unselected and has the same tag. No loop runs if the centre piece is
			// not edible or is selected, which leaves each run at 1.
			Cookie[,] wrapMatrix = CloneToWrapMatrix (items);
			int upOffset = -1, downOffset = 1, leftOffset = -1, rightOffset = 1;
			while(wrapMatrix[rowIndex+2,colIndex+2].GetCanEat() && !wrapMatrix[rowIndex+2,colIndex+2].GetSelected() && !wrapMatrix[rowIndex+2+upOffset,colIndex+2].GetSelected () && wrapMatrix[rowIndex+2,colIndex+2].GetGameObjectTagName().Equals(wrapMatrix[rowIndex+2+upOffset,colIndex+2].GetGameObjectTagName())){
				upOffset--;
			}
			while(wrapMatrix[rowIndex+2,colIndex+2].GetCanEat() && !wrapMatrix[rowIndex+2,colIndex+2].GetSelected() && !wrapMatrix[rowIndex+2+downOffset,colIndex+2].GetSelected () && wrapMatrix[rowIndex+2,colIndex+2].GetGameObjectTagName().Equals(wrapMatrix[rowIndex+2+downOffset,colIndex+2].GetGameObjectTagName())){
				downOffset++;
			}
				// The run includes the centre piece. With one match above and two below, upOffset
				// stops at -2 and downOffset at 3, giving 3-(-2)-1 = 4.
				int verticalRun = downOffset - upOffset - 1;

			while(wrapMatrix[rowIndex+2,colIndex+2].GetCanEat() && !wrapMatrix[rowIndex+2,colIndex+2].GetSelected() && !wrapMatrix[rowIndex+2,colIndex+2 + leftOffset].GetSelected () && wrapMatrix[rowIndex+2,colIndex+2].GetGameObjectTagName().Equals(wrapMatrix[rowIndex+2,colIndex+2 + leftOffset].GetGameObjectTagName())){
				leftOffset--;
			}
			while(wrapMatrix[rowIndex+2,colIndex+2].GetCanEat() && !wrapMatrix[rowIndex+2,colIndex+2].GetSelected() && !wrapMatrix[rowIndex+2,colIndex+2 + rightOffset].GetSelected () && wrapMatrix[rowIndex+2,colIndex+2].GetGameObjectTagName().Equals(wrapMatrix[rowIndex+2,colIndex+2 + rightOffset].GetGameObjectTagName())){
				rightOffset++;
			}
			int horizontalRun = rightOffset - leftOffset - 1;
			// Axes are not combined, so a corner with one match above and one to the right gives
			// runs of 2 and 2 and returns false.
			if (verticalRun >= 3 || horizontalRun >= 3) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Applies when two horizontal thunders share a rounded row or two vertical thunders share
		/// a rounded column. One of the two, chosen with even odds because Random.Range(0, 2)
		/// returns 0 or 1, has its thunder type reversed. &amp;&amp; binds tighter than ||, so each
		/// type test pairs with its own position test.
		/// </summary>
		public static void CheckToChangeThunderType(Cookie a,Cookie b){
			if (a.GetItemType ().Equals (Cookie.h_thunder) && b.GetItemType ().Equals (Cookie.h_thunder) && Mathf.RoundToInt (a.GetLocalPostion ().y) == Mathf.RoundToInt (b.GetLocalPostion ().y) || a.GetItemType ().Equals (Cookie.v_thunder) && b.GetItemType ().Equals (Cookie.v_thunder) && Mathf.RoundToInt (a.GetLocalPostion ().x) == Mathf.RoundToInt (b.GetLocalPostion ().x)) {
				int index = Random.Range (0, 2);
				if (index == 0) {
					a.ReverseThunderType ();
				} else {
					b.ReverseThunderType ();
				}

			}
		}
		/// <summary>
		/// Coroutine that slides a piece's GameObject toward targetLocalPosition at speed local
		/// units per second with Vector3.MoveTowards, one step per frame, then snaps it exactly
		/// onto the target. The moving flag makes moves on one piece run one after another, since a
		/// second call polls every 0.03 seconds until the flag clears. No yield falls between that
		/// wait and SetMoving(true), so no other coroutine can claim the piece in between.
		/// </summary>
		public static IEnumerator MoveItemBySpeed(Cookie item, Vector3 targetLocalPosition, float speed, float epsilon)
		{
			while (item.GetMoving ())
			{
				yield return new WaitForSeconds (0.03f);
			}
			GameObject obj = item.GetGameObject ();
			// The move runs only when the GameObject differs from the item's stored local position
			// by more than epsilon on x or y. Otherwise the coroutine just clears the flag.
			if (obj != null && (Mathf.Abs (item.GetLocalPostion ().x - obj.transform.localPosition.x) > epsilon || Mathf.Abs (item.GetLocalPostion ().y - obj.transform.localPosition.y) > epsilon)) {
				item.SetMoving (true);
				// The loop also ends once the object compares equal to null, which in Unity
				// includes a destroyed object.
				while (obj != null && (Mathf.Abs(obj.transform.localPosition.x - targetLocalPosition.x) > epsilon || Mathf.Abs(obj.transform.localPosition.y - targetLocalPosition.y) > epsilon))
				{
					
					try{
						// move
						obj.transform.localPosition = Vector3.MoveTowards(obj.transform.localPosition,targetLocalPosition, Time.deltaTime * speed);
					}
					catch(System.Exception e){
						Debug.Log (e.Message);
						yield break;
					}
					yield return null;
				}
				if (obj != null) {
					obj.transform.localPosition = targetLocalPosition;
				}
			}
			item.SetMoving (false);
			yield return null;
		}
		/// <summary>
		/// Uses the same flag wait and final snap as MoveItemBySpeed. Each frame it lerps from the
		/// current position by a fraction i that grows by deltaTime/t, so motion eases out and
		/// reaches the target once i hits 1. Example: t = 0.5 gives rate 2, and at 60 frames per
		/// second i rises about 0.033 per frame and reaches 1 after about 30 frames. A t of zero or
		/// less counts as one second. Unlike MoveItemBySpeed, it runs whenever a GameObject exists.
		/// </summary>
		public static IEnumerator MoveItemByTime(Cookie item, Vector3 targetLocalPosition, float t, float epsilon)
		{
			while (item.GetMoving ())
			{
				yield return new WaitForSeconds (0.03f);
			}
			GameObject obj = item.GetGameObject ();
			if (obj != null ) {
				item.SetMoving (true);
				float i = 0,rate = 1/(t > 0? t:1);
				while (obj != null && (Mathf.Abs(obj.transform.localPosition.x - targetLocalPosition.x) > epsilon || Mathf.Abs(obj.transform.localPosition.y - targetLocalPosition.y) > epsilon))
				{

					try{
						i += Time.deltaTime * rate;
						// move
						obj.transform.localPosition = Vector3.Lerp(obj.transform.localPosition,targetLocalPosition,i);
					}
					catch(System.Exception e){
						Debug.Log (e.Message);
						yield break;
					}
					yield return null;
				}
				if (obj != null) {
					obj.transform.localPosition = targetLocalPosition;
				}
			}
			item.SetMoving (false);
			yield return null;
		}

		/// <summary>
		/// Scales the GameObject toward targetScale at speed units per second, comparing only x and
		/// y against epsilon, then snaps to the target. The isBoucing flag keeps scale coroutines
		/// on the same piece from overlapping. Here the GameObject is read before waiting for the
		/// flag, while ScaleItemByTime reads it after.
		/// </summary>
		public static IEnumerator ScaleItem(Cookie item, Vector3 targetScale, float speed, float epsilon){
			GameObject obj = item.GetGameObject ();
			if (obj != null ) {
				while (item.isBoucing) {
					yield return new WaitForSeconds (0.03f);
				}
				item.isBoucing = true;
				while (obj != null && (Mathf.Abs(obj.transform.localScale.x - targetScale.x) > epsilon || Mathf.Abs(obj.transform.localScale.y - targetScale.y) > epsilon))
				{

					try{
						// scale
						obj.transform.localScale = Vector3.MoveTowards(obj.transform.localScale,targetScale, Time.deltaTime * speed);
					}
					catch(System.Exception e){
						Debug.Log (e.Message);
						yield break;
					}
					yield return null;
				}
				if (obj != null)
					obj.transform.localScale = targetScale;
			}
			item.isBoucing = false;
			yield return null;

		}

		/// <summary>
		/// Time-based form of ScaleItem that uses the same Lerp fraction as MoveItemByTime. Rate is
		/// 1/t, or 1 when t is not positive, so the scale reaches the target after about t seconds.
		/// </summary>
		public static IEnumerator ScaleItemByTime(Cookie item, Vector3 targetScale, float t, float epsilon){
			while (item.isBoucing) {
				yield return new WaitForSeconds (0.03f);
			}
			GameObject obj = item.GetGameObject ();
			if (obj != null ) {
				item.isBoucing = true;
				float i = 0,rate = 1/(t > 0? t:1);
				while (obj != null && (Mathf.Abs(obj.transform.localScale.x - targetScale.x) > epsilon || Mathf.Abs(obj.transform.localScale.y - targetScale.y) > epsilon))
				{

					try{
						i += Time.deltaTime * rate;
						// scale
						obj.transform.localScale = Vector3.Lerp(obj.transform.localScale,targetScale,i);
					}
					catch(System.Exception e){
						Debug.Log (e.Message);
						yield break;
					}
					yield return null;
				}
				if (obj != null) {
					obj.transform.localScale = targetScale;
				}
			}
			item.isBoucing = false;
			yield return null;
		}
		/// <summary>
		/// Bounds test for a board index. A null array throws inside the try and is logged, giving
		/// false.
		/// </summary>
		public static bool CheckValidIndex(Cookie[,] items, int rowIndex, int colIndex){
            try
            {
                int row = items.GetLength(0);
                int col = items.GetLength(1);
                if (0 <= rowIndex && rowIndex < row && 0 <= colIndex && colIndex < col)
                {
                    return true;
                }
                else
                    return false;
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
            }
            return false;
		}
    }
}
