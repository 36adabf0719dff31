/*
 * Each test starts a fresh seeded game through Play, enters a mode from Home, drives it with typed
 * commands, then checks static game state, open dialogs or Engine.Exceptions. Calling Play.Start
 * again resets the engine before the next mode.
 */
using cookiestar;
using cookiestar.models;
using UnityEngine;
using Xunit;

/// <summary>
/// One test per mended slip or unjoined part, each failing without its mend.
/// </summary>
public class SlipTests
{
	/// <summary>A swap that makes a chain at its first cell, so the second cell's piece ends in it.</summary>
	static string ChainSwap()
	{
		// The predicate checks only the first cell, so the chain forms where the second cell's
		// piece moved.
		int[] s = Play.FindSwap((b, r1, c1, r2, c2) => ItemHandler.CheckValidChainAtItem(b, r1, c1));
		return string.Join(" ", s);
	}

	[Fact]
	public void TimedRoundsEndWhenTheirBarEmpties()
	{
		Play.Start(3);
		Play.Level("arcadeBtn");
		// The wait outlasts the arcade bar, so the round must end failed with its dialog open.
		Play.Run("wait 70");
		Assert.True(GamePlayController.isFail);
		Assert.True(Play.Open("gameFailureDlg"));

		Play.Start(3);
		Play.Level("challengeBtn");
		// The same seed in challenge mode must end as a win instead.
		Play.Run("wait 66");
		Assert.True(GamePlayController.isWin);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BonusCoinShowsOnTheShopButton()
	{
		Play.Start(3);
		Play.Level("arcadeBtn");
		CartHandler cart = GameObject.Find("cart").GetComponent<CartHandler>();
		cart.BonusCoin(ItemEventHandler.itemMatrix[0, 0].GetGameObject());
		Play.Run("wait 7");
		Assert.Equal("1", Play.Text("Text"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ClearedPieceCarryingACoinEarnsIt()
	{
		Play.Start(3);
		Play.Level("arcadeBtn");
		string swap = ChainSwap();
		// The swap reads "r1 c1 r2 c2", so indices 2 and 3 locate the piece that ends in the
		// chain.
		string[] at = swap.Split(' ');
		GameObject piece = ItemEventHandler.itemMatrix[int.Parse(at[2]), int.Parse(at[3])].GetGameObject();
		// A child named "coin" makes the piece carry a coin, which clearing it must add to the
		// cart.
		new GameObject("coin").transform.SetParent(piece.transform, false);
		Play.Run("swap " + swap, "wait 2");
		Assert.Equal(1, CartHandler.cart.coin);
	}

	[Fact]
	public void ChallengeKeepsAnAnimalAndActionAGift()
	{
		Play.Start(3);
		Play.Level("challengeBtn");
		Play.Swap(Play.ValidSwap());
		Play.Run("wait 3");
		Assert.NotEmpty(Play.Cells(Cookie.animal));

		Play.Start(3);
		Play.Level("actionBtn");
		Play.Swap(Play.ValidSwap());
		Play.Run("wait 3");
		Assert.NotEmpty(Play.Cells(Cookie.gift));
		Assert.Empty(Engine.Exceptions);
	}
}
