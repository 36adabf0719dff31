using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using cookiestar;
using cookiestar.models;
using Xunit;

public class ItemHandlerTests
{
	public ItemHandlerTests()
	{
		Engine.Reset();
	}

	/// <summary>One row per string: a digit is a normal piece of that colour tag, '.' a vacancy item.</summary>
	static Cookie[,] Board(params string[] rows)
	{
		// The column count comes from the first row, so all rows must be the same length.
		var items = new Cookie[rows.Length, rows[0].Length];
		for (int r = 0; r < rows.Length; r++)
			for (int c = 0; c < rows[r].Length; c++)
				items[r, c] = rows[r][c] == '.' ? new Cookie() : Piece(rows[r][c].ToString(), Cookie.normal);
		return items;
	}

	static Cookie Piece(string tag, string type)
	{
		var go = new GameObject("p");
		// The tag is the colour that the match checks compare.
		go.tag = tag;
		return new Cookie(go, type);
	}

	[Fact]
	public void CheckHasMoveFindsTheOnlySwap()
	{
		// Swapping the 2 at row 0, column 2 with the 1 below it makes "1113", a row of three. The
		// second board has no such swap.
		Assert.True(ItemHandler.CheckHasMove(Board("1123", "3412", "1234", "3412")));
		Assert.False(ItemHandler.CheckHasMove(Board("1234", "3412", "1234", "3412")));
	}

	[Fact]
	public void ChainAtItemNeedsThreeUnselected()
	{
		// Three 1s run along row 0. Changing the third to 4 breaks the chain, and so does marking
		// it selected.
		Cookie[,] three = Board("1112", "2341");
		Assert.True(ItemHandler.CheckValidChainAtItem(three, 0, 0));
		Assert.False(ItemHandler.CheckValidChainAtItem(Board("1124", "2341"), 0, 0));
		three[0, 2].SetSelected(true);
		Assert.False(ItemHandler.CheckValidChainAtItem(three, 0, 0));
	}

	[Fact]
	public void ResetMatrixKeepsFixedSlots()
	{
		// A fixed seed makes the reshuffle repeatable.
		Random.InitState(7);
		// Three slots must stay put: the vacancy cell at (0,0), the chocolate piece at (1,1) and
		// the selected piece at (2,2).
		Cookie[,] items = Board(".123", "4123", "4123");
		items[1, 1] = Piece("5", Cookie.chocolate);
		items[2, 2].SetSelected(true);
		var cells = new Cell[3, 4];
		for (int r = 0; r < 3; r++)
			for (int c = 0; c < 4; c++)
				cells[r, c] = new Cell(r == 0 && c == 0 ? Cell.vacancy : Cell.normal);

		Cookie[,] result = ItemHandler.ResetMatrix(cells, items);

		// The same objects come back in those slots, and the reference-equality set check confirms
		// that no piece is lost or duplicated.
		foreach (var (r, c) in new[] { (0, 0), (1, 1), (2, 2) })
			Assert.Same(items[r, c], result[r, c]);
		// Every piece is placed exactly once.
		Assert.True(new HashSet<object>(items.Cast<Cookie>(), ReferenceEqualityComparer.Instance).SetEquals(result.Cast<Cookie>()));
	}
}
