using System;
using System.IO;
using System.Linq;
using UnityEngine;
using cookiestar;
using cookiestar.models;
using Xunit;

// The engine stand-in is global state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MapParserTests
{
	public MapParserTests()
	{
		Engine.Reset();
		// GetLevel fills this object in place. A blank Time tag, for instance, leaves the previous
		// time as it was.
		InitGamePlay.levelConf = new Level();
	}

	static void Load(string body)
	{
		MapParser.GetLevel(new TextAsset("<Levels><Game>" + body + "</Game></Levels>"));
	}

	[Theory]
	[InlineData("ARCADE", "STAR_COOKIE", "TIME")]
	[InlineData("PUZZLE", "COLLECT_TYPE", "MOVE")]
	[InlineData("CHALLENGE", "BEST_CATCH", "TIME")]
	[InlineData("ACTION", "HIGH_SCORE", "TIME")]
	public void ModeSetsTargetAndLimit(string mode, string target, string limit)
	{
		// The mode alone sets both the target and the time or move limit.
		Load("<Mode>" + mode + "</Mode>");
		Assert.Equal(target, InitGamePlay.levelConf.target);
		Assert.Equal(limit, InitGamePlay.levelConf.gameType);
	}

	[Fact]
	public void RowsFillTheMap()
	{
		string rows = "";
		for (int i = 0; i < Level.row; i++)
			rows += "<Row" + i + ">" + string.Join(",", Enumerable.Range(0, Level.col).Select(j => i + "" + j)) + "</Row" + i + ">";
		Load(rows);
		for (int i = 0; i < Level.row; i++)
			for (int j = 0; j < Level.col; j++)
				Assert.Equal(i + "" + j, InitGamePlay.levelConf.map[i, j]);
	}

	[Fact]
	public void CollectListsParsed()
	{
		// The space in " 5" still parses to 5.
		Load("<CollectType>Type1,Type4</CollectType><CollectTarget>3, 5</CollectTarget>");
		Assert.Equal(new[] { "Type1", "Type4" }, InitGamePlay.levelConf.collectType);
		Assert.Equal(new[] { 3, 5 }, InitGamePlay.levelConf.collectTarget);
	}

	[Fact]
	public void BlankTimeKeepsEarlierValue()
	{
		Load("<Time>45</Time>");
		// The second load reuses the same levelConf, so the blank Time keeps 45 while Move is set
		// to 9.
		Load("<Time> </Time><Move>9</Move>");
		Assert.Equal(45, InitGamePlay.levelConf.time);
		Assert.Equal(9, InitGamePlay.levelConf.move);
	}

	/// <summary>The shipped level files: each loads as its mode with a full board of known cell codes.</summary>
	[Theory]
	[InlineData(1, "ARCADE")]
	[InlineData(2, "PUZZLE")]
	[InlineData(3, "CHALLENGE")]
	[InlineData(4, "ACTION")]
	public void ShippedLevelsLoad(int n, string mode)
	{
		// The cell codes any shipped level may use.
		string[] codes = { Cell.normal, Cell.vacancy, "0010", "0020", "0014", "0017" };
		// Each mode has two files, n_Level1.xml and n_Level2.xml, and each one's level number must
		// equal k.
		for (int k = 1; k <= 2; k++)
		{
			InitGamePlay.levelConf = new Level();
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", n + "_Level" + k + ".xml");
			MapParser.GetLevel(new TextAsset(File.ReadAllText(path)));
			Assert.Equal(mode, InitGamePlay.levelConf.gameMode);
			Assert.Equal(k, InitGamePlay.levelConf.level);
			Assert.All(InitGamePlay.levelConf.map.Cast<string>(), c => Assert.Contains(c, codes));
		}
	}
}
