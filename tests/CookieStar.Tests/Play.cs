using System.Linq;
using cookiestar.models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game as the host does (a fresh engine, PlayerPrefs in memory, "Home" loaded) and
/// feeds it the host's typed commands.
/// </summary>
static class Play
{
	public static void Start(int seed = 1)
	{
		Engine.Reset();
		Debug.unityLogger.logEnabled = false;
		Random.InitState(seed);
		Program.Start(null);
	}

	/// <summary>Start, with the ad requests sent to a closed loopback port so that they fail at
	/// once instead of waiting on a name lookup.</summary>
	public static void StartLocal(int seed)
	{
		Engine.Reset();
		Engine.Proxy = "http://127.0.0.1:9";
		Debug.unityLogger.logEnabled = false;
		Random.InitState(seed);
		Program.Start(null);
	}

	public static string Run(params string[] commands) => string.Join("\n", commands.Select(Program.Run));

	/// <summary>From Home: a mode's button, map tile, Play, then the mission dialog's time.</summary>
	public static void Level(string modeButton, int tile = 1) => Run("click " + modeButton, "tile " + tile, "click playBtn", "wait 6");

	public static string Text(string name) => GameObject.Find(name)?.GetComponent<Text>()?.text;

	public static bool Open(string name) => GameObject.Find(name) != null;

	/// <summary>First swap {r1, c1, r2, c2} of two adjacent swappable pieces for which
	/// makes(board after the swap, r1, c1, r2, c2) holds; null when there is none.</summary>
	public static int[] FindSwap(System.Func<Cookie[,], int, int, int, int, bool> makes)
	{
		Cookie[,] items = ItemEventHandler.itemMatrix;
		for (int r = 0; r < InitGamePlay.row; r++)
			for (int c = 0; c < InitGamePlay.col; c++)
				foreach (var (r2, c2) in new[] { (r, c + 1), (r + 1, c) })
				{
					if (r2 >= InitGamePlay.row || c2 >= InitGamePlay.col || !items[r, c].GetCanSwap() || !items[r2, c2].GetCanSwap()
						|| items[r, c].GetGameObject() == null || items[r2, c2].GetGameObject() == null)
						continue;
					Cookie[,] copy = (Cookie[,])items.Clone();
					copy[r, c] = items[r2, c2];
					copy[r2, c2] = items[r, c];
					if (makes(copy, r, c, r2, c2))
						return new[] { r, c, r2, c2 };
				}
		return null;
	}

	/// <summary>Any swap that makes a chain at one of its two cells.</summary>
	public static int[] ValidSwap() => FindSwap((b, r1, c1, r2, c2) => cookiestar.ItemHandler.CheckValidChainAtItem(b, r1, c1) || cookiestar.ItemHandler.CheckValidChainAtItem(b, r2, c2));

	public static string Swap(int[] s) => Run($"swap {s[0]} {s[1]} {s[2]} {s[3]}");

	/// <summary>Length of the run of one colour through (r, c) along (dr, dc) and back.</summary>
	public static int Line(Cookie[,] b, int r, int c, int dr, int dc)
	{
		string tag = b[r, c].GetGameObjectTagName();
		if (tag.Length != 1 || !char.IsDigit(tag[0]) || !b[r, c].GetCanEat())
			return 0;
		int n = 1;
		foreach (int s in new[] { 1, -1 })
			for (int i = r + s * dr, j = c + s * dc; i >= 0 && j >= 0 && i < b.GetLength(0) && j < b.GetLength(1)
				&& b[i, j].GetCanEat() && b[i, j].GetGameObjectTagName() == tag; i += s * dr, j += s * dc)
				n++;
		return n;
	}

	/// <summary>Cells holding a piece of this type.</summary>
	public static (int, int)[] Cells(string type)
	{
		Cookie[,] b = ItemEventHandler.itemMatrix;
		return Enumerable.Range(0, b.Length).Select(k => (k / b.GetLength(1), k % b.GetLength(1)))
			.Where(p => b[p.Item1, p.Item2].GetItemType() == type && b[p.Item1, p.Item2].GetGameObject() != null).ToArray();
	}

	/// <summary>Runs the commands and returns what the game logged meanwhile.</summary>
	public static string Logged(params string[] commands)
	{
		System.IO.TextWriter err = System.Console.Error;
		var log = new System.IO.StringWriter();
		System.Console.SetError(log);
		Debug.unityLogger.logEnabled = true;
		try { Run(commands); }
		finally { System.Console.SetError(err); Debug.unityLogger.logEnabled = false; }
		return log.ToString();
	}
}
