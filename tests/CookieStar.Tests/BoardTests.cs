using System;
using System.Linq;
using cookiestar;
using cookiestar.models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// From Home, a mode's button, map tile 1 and Play, then swaps fed through the host;
/// asserts on the board and the texts. Boards come from seeded starts, swaps from scanning them.
/// </summary>
public class BoardTests
{
	static Cookie[,] M => ItemEventHandler.itemMatrix;

	static bool Valid(Cookie[,] b, int r1, int c1, int r2, int c2) => ItemHandler.CheckValidChainAtItem(b, r1, c1) || ItemHandler.CheckValidChainAtItem(b, r2, c2);

	/// <summary>At one of the swapped cells the runs of one colour (down, across) fit.</summary>
	static Func<Cookie[,], int, int, int, int, bool> Runs(Func<int, int, bool> fit) => (b, r1, c1, r2, c2) =>
		fit(Play.Line(b, r1, c1, 1, 0), Play.Line(b, r1, c1, 0, 1)) || fit(Play.Line(b, r2, c2, 1, 0), Play.Line(b, r2, c2, 0, 1));

	static (int r, int c) Where(Cookie[,] b, Cookie k)
	{
		for (int r = 0; r < InitGamePlay.row; r++)
			for (int c = 0; c < InitGamePlay.col; c++)
				if (b[r, c] == k)
					return (r, c);
		return (-1, -1);
	}

	/// <summary>Runs frames 0.05 s at a time, at most the given seconds, until done holds.</summary>
	static bool Until(Func<bool> done, float seconds = 3f)
	{
		for (float t = 0f; t < seconds && !done(); t += 0.05f)
			Play.Run("wait 0.05");
		return done();
	}

	/// <summary>Each swap (a valid one, preferring one that prefers) followed by 2 s, while in play.</summary>
	static void PlayOn(int swaps, Func<Cookie[,], int, int, int, int, bool> prefers)
	{
		for (int i = 0; i < swaps && GamePlayController.isPlay; i++)
		{
			int[] s = Play.FindSwap((b, r1, c1, r2, c2) => Valid(b, r1, c1, r2, c2) && prefers(b, r1, c1, r2, c2)) ?? Play.ValidSwap();
			if (s != null)
				Play.Swap(s);
			Play.Run("wait 2");
		}
	}

	static float Fill(string image) => GameObject.Find(image).GetComponent<Image>().fillAmount;

	/// <summary>Arcade level 1 on the first of 40 seeds with a swap whose runs fit and, after it, a
	/// swap that sets off the special left of those types: both swaps made; the special and the second swap.</summary>
	static (Cookie, int[]) SetOff(Func<int, int, bool> fit, params string[] types)
	{
		for (int seed = 1; seed <= 40; seed++)
		{
			Play.StartLocal(seed);
			Play.Level("arcadeBtn");
			int[] make = Play.FindSwap(Runs(fit));
			if (make == null)
				continue;
			Play.Swap(make);
			Play.Run("wait 3");
			Cookie k = M.Cast<Cookie>().FirstOrDefault(x => types.Contains(x.GetItemType()));
			Assert.NotNull(k);
			// A magic goes off swapped with a plain piece, the others in a chain.
			int[] off = Play.FindSwap((b, r1, c1, r2, c2) => k.CheckMagic()
				? (b[r1, c1] == k && b[r2, c2].GetItemType() == Cookie.normal) || (b[r2, c2] == k && b[r1, c1].GetItemType() == Cookie.normal)
				: ItemHandler.CheckValidChainAtItem(b, Where(b, k).r, Where(b, k).c));
			if (off == null)
				continue;
			Play.Swap(off);
			return (k, off);
		}
		throw new Exception("no board for it in 40 seeds");
	}

	[Fact]
	public void ValidSwapClearsItsChainAndRaisesTheScore()
	{
		Play.StartLocal(1);
		Play.Level("arcadeBtn");
		int[] s = Play.ValidSwap();
		Cookie a = M[s[0], s[1]], b = M[s[2], s[3]];
		Play.Swap(s);
		Assert.True(Until(() => a.GetSelected() || b.GetSelected()));
		Assert.True(M.Cast<Cookie>().Count(k => k.GetSelected()) >= 3);
		Play.Run("wait 3");
		Assert.True(ScoreHandler.GetScore() > 0);
		Assert.Equal(ScoreHandler.GetScore().ToString(), Play.Text("arcadeScoreText"));
		Assert.DoesNotContain(M.Cast<Cookie>(), k => k.GetSelected() || k.GetGameObject() == null);
		Assert.False(ItemHandler.CheckHasValidChain(M));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void InvalidSwapPutsBothPiecesBack()
	{
		Play.StartLocal(1);
		Play.Level("arcadeBtn");
		int[] s = Play.FindSwap((b, r1, c1, r2, c2) => !Valid(b, r1, c1, r2, c2));
		Cookie a = M[s[0], s[1]], b = M[s[2], s[3]];
		Vector3 pa = a.GetGameObject().transform.localPosition, pb = b.GetGameObject().transform.localPosition;
		Play.Swap(s);
		Play.Run("wait 0.3");
		Assert.NotEqual(pa, a.GetGameObject().transform.localPosition);
		Play.Run("wait 1");
		Assert.Same(a, M[s[0], s[1]]);
		Assert.Same(b, M[s[2], s[3]]);
		Assert.Equal(pa, a.GetGameObject().transform.localPosition);
		Assert.Equal(pb, b.GetGameObject().transform.localPosition);
		Assert.Equal("0", Play.Text("arcadeScoreText"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RunOfFourMakesAThunderThatClearsItsLine()
	{
		var (t, _) = SetOff((v, h) => (v == 4 && h < 3) || (h == 4 && v < 3), Cookie.h_thunder, Cookie.v_thunder);
		Assert.True(Until(() => t.GetSelected()));
		var (r, c) = Where(M, t);
		Assert.All(Enumerable.Range(0, 8), i => Assert.True((t.CheckHorizontalThunder() ? M[r, i] : M[i, c]).GetSelected()));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RunOfFiveMakesAMagicThatClearsThePartnersColour()
	{
		var (m, off) = SetOff((v, h) => (v >= 5 && h < 3) || (h >= 5 && v < 3), Cookie.magic);
		string tag = (M[off[0], off[1]] == m ? M[off[2], off[3]] : M[off[0], off[1]]).GetGameObjectTagName();
		Cookie[] colour = M.Cast<Cookie>().Where(k => k.GetGameObjectTagName() == tag).ToArray();
		Assert.True(Until(() => colour.All(k => k.GetSelected()) && m.GetSelected()));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void LOrTMakesABoomThatClearsAroundIt()
	{
		var (boom, _) = SetOff((v, h) => v >= 3 && h >= 3, Cookie.boom);
		Assert.True(Until(() => boom.GetSelected()));
		var (r, c) = Where(M, boom);
		for (int i = Math.Max(r - 1, 0); i <= Math.Min(r + 1, 7); i++)
			for (int j = Math.Max(c - 1, 0); j <= Math.Min(c + 1, 7); j++)
				Assert.True(M[i, j].GetSelected());
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void BoomSwappedWithThunderClearsTwoRowsAndTwoColumns()
	{
		static bool BoomThunder(Cookie x, Cookie y) => (x.CheckBoom() && y.CheckThunder()) || (x.CheckThunder() && y.CheckBoom());
		int[] pair = null;
		for (int seed = 1; seed <= 40 && pair == null; seed++)
		{
			Play.StartLocal(seed);
			Play.Level("arcadeBtn");
			int[] make = Play.FindSwap(Runs((v, h) => v >= 4 || h >= 4 || (v >= 3 && h >= 3)));
			if (make == null)
				continue;
			Play.Swap(make);
			Play.Run("wait 3");
			pair = Play.FindSwap((b, r1, c1, r2, c2) => BoomThunder(b[r1, c1], b[r2, c2]));
		}
		Cookie a = M[pair[0], pair[1]], b = M[pair[2], pair[3]];
		int score = ScoreHandler.GetScore();
		Play.Swap(pair);
		Assert.True(Until(() => a.GetSelected() && b.GetSelected()));
		// Two whole rows, then two whole columns: 28 cells.
		Assert.True(Until(() => M.Cast<Cookie>().Count(k => k.GetSelected()) >= 28, 1f));
		Play.Run("wait 3");
		Assert.True(ScoreHandler.GetScore() > score);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void MatchBesideTheChocolateCracksIt()
	{
		// Puzzle level 2 (opened by level 1's stars) has a double chocolate at (7, 0): a match beside
		// it steps it down to a single one, a second match frees the cell.
		int[] Beside() => Play.FindSwap((b, r1, c1, r2, c2) => ItemHandler.CheckValidChainAtItem(b, 6, 0) || ItemHandler.CheckValidChainAtItem(b, 7, 1));
		for (int seed = 1; seed <= 40; seed++)
		{
			Play.StartLocal(seed);
			PlayerPrefs.SetInt("KEY_STARS_Puzzle_1", 1);
			Play.Level("puzzleBtn", 2);
			int[] s = Beside();
			if (s == null)
				continue;
			Assert.Equal(Cookie.chocolatex2, M[7, 0].GetItemType());
			Assert.Equal(2, LockedController.lockItemNumber);
			Play.Swap(s);
			Play.Run("wait 3");
			Assert.Equal(Cookie.chocolate, M[7, 0].GetItemType());
			Assert.Equal(1, LockedController.lockItemNumber);
			if ((s = Beside()) == null)
				continue;
			Play.Swap(s);
			Play.Run("wait 3");
			Assert.Empty(Play.Cells(Cookie.chocolate));
			Assert.Equal(0, LockedController.lockItemNumber);
			Assert.NotNull(M[7, 0].GetGameObject());
			Assert.Empty(Engine.Exceptions);
			return;
		}
		Assert.Fail("no seed with two matches beside the chocolate");
	}

	[Fact]
	public void ChocolateCantBeSwapped()
	{
		// Dragging the chocolate, or a piece onto it, where the swap would make a chain.
		Play.StartLocal(1);
		Play.Run("seed 3");
		Play.Level("puzzleBtn");
		Cookie chocolate = M[7, 7];
		string moves = Play.Text("puzzleMoveRemainText");
		Play.Run("swap 7 7 6 7", "wait 2", "swap 6 7 7 7", "wait 2");
		Assert.Same(chocolate, M[7, 7]);
		Assert.Equal(Cookie.chocolate, chocolate.GetItemType());
		Assert.Equal(moves, Play.Text("puzzleMoveRemainText"));
	}

	[Fact]
	public void SwapOnPiecesBeingMergedStillRefills()
	{
		// The last swap takes two pieces of a run of four that the refill is merging.
		Play.StartLocal(1);
		Play.Run("seed 5", "click arcadeBtn", "tile 1", "click playBtn", "wait 6", "swap 3 2 3 3", "wait 3", "swap 1 3 1 4", "wait 3",
			"swap 1 4 1 5", "wait 3", "swap 3 2 3 3", "wait 3", "swap 1 4 1 5", "wait 10");
		Assert.Equal(0, ItemEventHandler.swapQueue);
		Assert.All(M.Cast<Cookie>(), k => Assert.NotNull(k.GetGameObject()));
	}

	[Fact]
	public void ARunCrossingAVerticalRunOnOneSideMergesInItsOwnRow()
	{
		// Column 2 holds a run of three colour-5 pieces whose middle is an animal, so the
		// first sweep can't start the run (3, 2) (3, 3) (3, 4); the second sweep must merge it there.
		Play.StartLocal(3);
		Play.Level("challengeBtn");
		for (int r = 0; r < InitGamePlay.row; r++)
			for (int c = 0; c < InitGamePlay.col; c++)
				M[r, c].GetGameObject().tag = ((r + 2 * c) % 4 + 1).ToString();
		foreach (var (r, c) in new[] { (2, 2), (3, 2), (4, 2), (3, 3), (3, 4) })
			M[r, c].GetGameObject().tag = "5";
		M[3, 2] = new Cookie(M[3, 2].GetGameObject(), Cookie.animal);
		Cookie[] above = { M[2, 3], M[2, 4] }, beside = { M[3, 3], M[3, 4] };
		Cookie[,] after = GameObject.Find("eatHandler").GetComponent<EatHandler>().EatAllValidChain(M);
		Assert.All(beside, k => Assert.True(k.GetSelected()));
		Assert.All(above, k => Assert.False(k.GetSelected()));
		Assert.Equal(Cookie.boom, after[3, 2].GetItemType());
	}

	[Fact]
	public void AnAnimalHitTwiceInOnePassIsCaughtOnceAndItsScoreShown()
	{
		// As by a boom and then a thunder; the catch's score reaches the score text.
		Play.StartLocal(3);
		Play.Level("challengeBtn");
		Play.Swap(Play.ValidSwap());
		Play.Run("wait 3");
		var (r, c) = Play.Cells(Cookie.animal)[0];
		Cookie[,] padded = ItemHandler.CloneToWrapMatrix(M);
		EatHandler eat = GameObject.Find("eatHandler").GetComponent<EatHandler>();
		eat.EatItem(padded, r + 2, c + 2);
		eat.EatItem(padded, r + 2, c + 2);
		Play.Run("wait 8");
		Assert.Equal(1, ChallengeHandler.GetAnimalCatched());
		Assert.Equal(ChallengeHandler.GetScore().ToString(), Play.Text("challengeScoreText"));
	}

	[Fact]
	public void MissionDialogThenScoreBarStars()
	{
		Play.StartLocal(1);
		Play.Run("click arcadeBtn", "tile 1", "click playBtn", "wait 1");
		Assert.True(Play.Open("missionDialog"));
		Assert.Equal("01", Play.Text("missionLevelText"));
		Assert.Equal("Plates x 3, Cookie stars x 1", Play.Text("missionTargetText"));
		Assert.Equal("60s", Play.Text("missionLimitText"));
		Play.Run("wait 5");
		Assert.False(Play.Open("missionDialog"));
		Assert.True(Play.Open("inActiveStar1"));
		Assert.False(Play.Open("activeStar1"));
		for (int i = 0; i < 12 && !Play.Open("activeStar1"); i++)
			PlayOn(1, (b, r1, c1, r2, c2) => true);
		Assert.True(ArcadeHandler.GetScore() >= InitGamePlay.levelConf.scoreOfStar[0]);
		Assert.True(Play.Open("activeStar1"));
		Assert.False(Play.Open("inActiveStar1"));
		Assert.True(Fill("scoreProgress") >= 0.33f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ArcadeClearsPlatesBringsTheStarDownFiresLeftoverTimeAndWins()
	{
		// Seed 2: playing the plates, then the column under the star, wins with time left.
		Play.StartLocal(2);
		Play.Level("arcadeBtn");
		Assert.Equal("3", Play.Text("arcadeTargetRemainTxt"));
		bool Near(int r, int c)
		{
			var star = Play.Cells(Cookie.cookie);
			if (star.Length > 0)
				return c == star[0].Item2 && r > star[0].Item1;
			return Enumerable.Range(0, 64).Any(k => CellEventHandler.cellMatrix[k / 8, k % 8].GetCellType() == Cell.plate && Math.Abs(k / 8 - r) + Math.Abs(k % 8 - c) <= 1);
		}
		PlayOn(40, (b, r1, c1, r2, c2) => Near(r1, c1) || Near(r2, c2));
		Assert.Equal(0, ArcadeHandler.GetNumberPlate());
		Assert.DoesNotContain(CellEventHandler.cellMatrix.Cast<Cell>(), c => c.GetCellType() == Cell.plate);
		Assert.True(Until(() => Play.Text("arcadeTargetRemainTxt") == "", 20f));
		Assert.Equal(0, ArcadeHandler.GetNumberCookieStar());
		float left = Fill("arcadeTimerProgress");
		Assert.True(left * InitGamePlay.levelConf.time >= 20f);
		Assert.True(Until(() => Play.Open("magicTimeDialog"), 10f));
		Assert.True(Until(() => Play.Open("gameCompleteDlg"), 90f));
		Play.Run("wait 0.5");
		Assert.True(Fill("arcadeTimerProgress") < left);
		Assert.True(GamePlayController.isWin);
		Assert.Equal(ArcadeHandler.GetScore().ToString(), Play.Text("completeScoreText"));
		Assert.True(Play.Open("completeStar3"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PuzzleTargetsCountDownToTheWinDialog()
	{
		Play.StartLocal(1);
		Play.Level("puzzleBtn");
		PuzzleHandler puzzle = GameObject.Find("puzzle").GetComponent<PuzzleHandler>();
		Assert.Equal("13", Play.Text("puzzleMoveRemainText"));
		Assert.Equal(new[] { "3", "3" }, Engine.Objects.Where(o => o.name == "remain" && o.activeInHierarchy).Select(o => o.GetComponent<Text>().text));
		PlayOn(13, (b, r1, c1, r2, c2) => true);
		Assert.True(puzzle.CheckCompleteCollect());
		Assert.DoesNotContain(Engine.Objects, o => o.name == "remain" && o.activeInHierarchy);
		Assert.True(Until(() => Play.Open("gameCompleteDlg"), 60f));
		Play.Run("wait 0.5");
		Assert.Equal(PuzzleHandler.GetScore().ToString(), Play.Text("completeScoreText"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void PuzzleOutOfMovesLoses()
	{
		// Chains of the two target colours are avoided; seed 72 is the first board where the
		// pieces falling in then leave a target short when the moves run out.
		static bool Target(Cookie[,] b, int r, int c) => ItemHandler.CheckValidChainAtItem(b, r, c) && "12".Contains(b[r, c].GetGameObjectTagName());
		Play.StartLocal(72);
		Play.Level("puzzleBtn");
		PuzzleHandler puzzle = GameObject.Find("puzzle").GetComponent<PuzzleHandler>();
		PlayOn(20, (b, r1, c1, r2, c2) => !Target(b, r1, c1) && !Target(b, r2, c2));
		Assert.Equal("0", Play.Text("puzzleMoveRemainText"));
		Assert.False(puzzle.CheckCompleteCollect());
		Assert.True(Until(() => Play.Open("gameFailureDlg"), 15f));
		Assert.True(GamePlayController.isFail);
		Assert.False(Play.Open("gameCompleteDlg"));
		Assert.Empty(Engine.Exceptions);
	}
}
