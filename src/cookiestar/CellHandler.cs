using UnityEngine;
using cookiestar.models;

namespace cookiestar
{
	/// <summary>
	/// Switches on the border pieces that outline the playable cells.
	/// </summary>
	public class CellHandler
	{
		/// <summary>
		/// On every non-vacancy cell, shows a side border where that side is the board's edge or a
		/// vacancy, an outer corner where two such sides meet, and an inner corner where both sides
		/// are closed but the diagonal is open. Row 0 is the top; corners go 1 top-left, 2 top-right,
		/// 3 bottom-right, 4 bottom-left.
		/// </summary>
		public static void SetCellBorders(Cell[,] cells)
		{
			int row = cells.GetLength(0);
			int col = cells.GetLength(1);
			for (int r = 0; r < row; r++) {
				for (int c = 0; c < col; c++) {
					if (!IsClosed(cells, r, c) || cells[r, c].GetGameObject() == null) {
						continue;
					}
					GameObject obj = cells[r, c].GetGameObject();
					bool top = !IsClosed(cells, r - 1, c);
					bool bottom = !IsClosed(cells, r + 1, c);
					bool left = !IsClosed(cells, r, c - 1);
					bool right = !IsClosed(cells, r, c + 1);

					if (top) ShowChild(obj, InitGamePlay.BORDER_TOP);
					if (bottom) ShowChild(obj, InitGamePlay.BORDER_BOTTOM);
					if (left) ShowChild(obj, InitGamePlay.BORDER_LEFT);
					if (right) ShowChild(obj, InitGamePlay.BORDER_RIGHT);

					if (top && left) ShowChild(obj, InitGamePlay.BORDER_CORNER1);
					if (top && right) ShowChild(obj, InitGamePlay.BORDER_CORNER2);
					if (bottom && right) ShowChild(obj, InitGamePlay.BORDER_CORNER3);
					if (bottom && left) ShowChild(obj, InitGamePlay.BORDER_CORNER4);

					if (!top && !left && !IsClosed(cells, r - 1, c - 1)) ShowChild(obj, InitGamePlay.CORNER1);
					if (!top && !right && !IsClosed(cells, r - 1, c + 1)) ShowChild(obj, InitGamePlay.CORNER2);
					if (!bottom && !right && !IsClosed(cells, r + 1, c + 1)) ShowChild(obj, InitGamePlay.CORNER3);
					if (!bottom && !left && !IsClosed(cells, r + 1, c - 1)) ShowChild(obj, InitGamePlay.CORNER4);
				}
			}
		}

		/// <summary>
		/// True for an in-board, non-vacancy cell.
		/// </summary>
		private static bool IsClosed(Cell[,] cells, int r, int c)
		{
			return 0 <= r && r < cells.GetLength(0) && 0 <= c && c < cells.GetLength(1)
				&& cells[r, c] != null && !cells[r, c].GetCellType().Equals(Cell.vacancy);
		}

		/// <summary>
		/// Activates the child named name; a missing child is skipped.
		/// </summary>
		private static void ShowChild(GameObject obj, string name)
		{
			Transform child = obj.transform.Find(name);
			if (child != null) {
				child.gameObject.SetActive(true);
			}
		}
	}
}
