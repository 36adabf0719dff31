using cookiestar;
using cookiestar.models;
using UnityEngine;
using Xunit;

/// <summary>
/// One test per mended slip or unjoined part (G4 to G8), each failing without its mend.
/// </summary>
public class SlipTests
{
	/// <summary>A swap that makes a chain, as "R1 C1 R2 C2": the piece from (R2, C2) ends in it.</summary>
	static string ValidSwap()
	{
		Cookie[,] items = ItemEventHandler.itemMatrix;
		for (int r = 0; r < 8; r++)
			for (int c = 0; c < 8; c++)
				foreach (var (r2, c2) in new[] { (r, c + 1), (r + 1, c) })
				{
					if (r2 > 7 || c2 > 7 || items[r, c].GetGameObject() == null || items[r2, c2].GetGameObject() == null
						|| !items[r, c].GetCanSwap() || !items[r2, c2].GetCanSwap())
						continue;
					Cookie[,] copy = (Cookie[,])items.Clone();
					copy[r, c] = items[r2, c2];
					copy[r2, c2] = items[r, c];
					if (ItemHandler.CheckValidChainAtItem(copy, r, c))
						return r + " " + c + " " + r2 + " " + c2;
					if (ItemHandler.CheckValidChainAtItem(copy, r2, c2))
						return r2 + " " + c2 + " " + r + " " + c;
				}
		return null;
	}

	static bool OnBoard(string type)
	{
		foreach (Cookie item in ItemEventHandler.itemMatrix)
			if (item.GetItemType().Equals(type) && item.GetGameObject() != null)
				return true;
		return false;
	}

	[Fact]
	public void TimedRoundsEndWhenTheirBarEmpties()
	{
		Play.Start(3);
		Play.Level("arcadeBtn");
		Play.Run("wait 70");
		Assert.True(GamePlayController.isFail);
		Assert.True(Play.Open("gameFailureDlg"));

		Play.Start(3);
		Play.Level("challengeBtn");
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
		string swap = ValidSwap();
		string[] at = swap.Split(' ');
		GameObject piece = ItemEventHandler.itemMatrix[int.Parse(at[2]), int.Parse(at[3])].GetGameObject();
		new GameObject("coin").transform.SetParent(piece.transform, false);
		Play.Run("swap " + swap, "wait 2");
		Assert.Equal(1, CartHandler.cart.coin);
	}

	[Fact]
	public void ChallengeKeepsAnAnimalAndActionAGift()
	{
		Play.Start(3);
		Play.Level("challengeBtn");
		Play.Run("swap " + ValidSwap(), "wait 3");
		Assert.True(OnBoard(Cookie.animal));

		Play.Start(3);
		Play.Level("actionBtn");
		Play.Run("swap " + ValidSwap(), "wait 3");
		Assert.True(OnBoard(Cookie.gift));
		Assert.Empty(Engine.Exceptions);
	}
}
