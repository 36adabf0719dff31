// The host's part (what Unity itself does): registers the scene builders, loads "Home", runs the
// frame loop and feeds typed input through the engine stand-in. One command a line on standard
// input, each echoed with its result on standard output; the game's Debug.Log goes to standard
// error. The first argument names the PlayerPrefs file (default cookiestar.prefs).
using System;
using System.Globalization;
using System.Text;
using cookiestar.models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each command below drives the game by simulated input and then steps frames, so the game's
/// Update handlers see every press or release before the next command is read.
/// </summary>
public static class Program
{
	/// <summary>
	/// One simulated frame of 1/60 s. Each input command steps at least one frame after the input.
	/// </summary>
	const float frame = 1f / 60f;

	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : "cookiestar.prefs");
		string line;
		// Reading stops at the end of input, when ReadLine returns null. Blank lines and lines
		// starting with '#' are skipped without being echoed.
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			Console.WriteLine(Run(line));
		}
	}

	public static void Start(string prefsFile)
	{
		// The prefs file is set before the first scene loads, so PlayerPrefs reads made while Home
		// starts use this file.
		Engine.PlayerPrefsPath = prefsFile;
		Engine.RegisterScene("Home", HomeScene.Build);
		Engine.RegisterScene("MapScene", MapScene.Build);
		Engine.RegisterScene("GamePlay", GamePlayScene.Build);
		// Scene builders must be registered before this load, since "Home", "MapScene" and
		// "GamePlay" are looked up by name.
		Application.LoadLevel("Home");
		Engine.Step(frame);
	}

	/// <summary>Runs one typed command and returns what it printed.</summary>
	public static string Run(string line)
	{
		// Empty entries are dropped, so several spaces count as one. A missing argument makes w[1]
		// throw IndexOutOfRangeException, which is reported below as a bad command.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (w[0])
			{
				case "click": return Click(w[1]);
				case "tile": return Tile(int.Parse(w[1]), false);
				case "drag": return Tile(int.Parse(w[1]), true);
				case "swap": return Swap(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]), int.Parse(w[4]));
				case "key":
					// An unknown key name makes Enum.Parse throw ArgumentException, which is also
					// caught below.
					Engine.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
					Engine.Step(frame);
					return "key " + w[1] + " pressed";
				case "wait":
					// The invariant culture makes "0.5" mean half a second on any machine locale.
					float seconds = float.Parse(w[1], CultureInfo.InvariantCulture);
					Engine.Run(seconds, frame);
					return "waited " + w[1] + " s";
				case "seed":
					// Seeding makes later random draws repeat the same way from run to run.
					UnityEngine.Random.InitState(int.Parse(w[1]));
					return "seed " + w[1];
				case "show": return Show();
				default: return "unknown command: " + w[0];
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			return "bad command: " + line;
		}
	}

	static string Click(string name)
	{
		GameObject go = GameObject.Find(name);
		Button button = go != null ? go.GetComponent<Button>() : null;
		// A button counts only when it is found, active, enabled and interactable. Otherwise
		// nothing is invoked and no frame is stepped.
		if (button == null || !button.isActiveAndEnabled || !button.interactable)
			return "no active button " + name;
		Engine.Guard(button.onClick.Invoke);
		Engine.Step(frame);
		return "clicked " + name;
	}

	/// <summary>A press and release on map tile n, still or moving between them.</summary>
	static string Tile(int n, bool drag)
	{
		GameObject tile = GameObject.Find("tile" + n);
		if (tile == null)
			return "no tile " + n;
		// The tile's world position is projected to screen space, because mouse input is given in
		// screen points.
		Vector3 at = Camera.main.WorldToScreenPoint(tile.transform.position);
		Engine.MouseDown(at);
		Engine.Step(frame);
		if (drag)
		{
			// The pointer moves 1.5 world units to the right, more than CameraMovement's 0.5-unit
			// dragDistance, so the release counts as movement and does not open the level.
			Engine.MouseMove(Camera.main.WorldToScreenPoint(tile.transform.position + new Vector3(1.5f, 0f, 0f)));
			Engine.Step(frame);
		}
		Engine.MouseUp();
		Engine.Step(frame);
		return (drag ? "dragged tile " : "tapped tile ") + n;
	}

	/// <summary>Press on board cell (r1, c1), move to (r2, c2), release.</summary>
	static string Swap(int r1, int c1, int r2, int c2)
	{
		// The scene is checked as well as the matrix, because the static matrix can keep an old
		// board after GamePlay is left.
		if (CellEventHandler.cellMatrix == null || Application.loadedLevelName != "GamePlay")
			return "no board";
		Engine.MouseDown(CellPoint(r1, c1));
		Engine.Step(frame);
		Engine.MouseMove(CellPoint(r2, c2));
		Engine.Step(frame);
		Engine.MouseUp();
		Engine.Step(frame);
		return string.Format("swapped {0} {1} with {2} {3}", r1, c1, r2, c2);
	}

	/// <summary>
	/// A row or column outside the board throws IndexOutOfRangeException, which Run reports as a
	/// bad command.
	/// </summary>
	static Vector3 CellPoint(int r, int c) => Camera.main.WorldToScreenPoint(CellEventHandler.cellMatrix[r, c].GetGameObject().transform.position);

	public static string Show()
	{
		// The output holds the scene name, then the board rows, texts, progress bars, stars and
		// open dialogs, each group listed in Engine.Objects order.
		StringBuilder s = new StringBuilder("scene: " + Application.loadedLevelName);
		if (Application.loadedLevelName == "GamePlay" && ItemEventHandler.itemMatrix != null)
			for (int r = 0; r < InitGamePlay.row; r++)
			{
				s.Append("\nrow " + r + ":");
				for (int c = 0; c < InitGamePlay.col; c++)
					s.Append(" " + CellText(CellEventHandler.cellMatrix[r, c], ItemEventHandler.itemMatrix[r, c]));
			}
		foreach (GameObject go in Engine.Objects)
			if (go.activeInHierarchy && go.GetComponent<Text>() is Text text && text.enabled)
				s.Append("\ntext " + go.name + ": " + text.text);
		// Bars are Image objects whose names end in "Progress". Their fill is printed with two
		// decimals, so 0.5 prints as "0.50".
		foreach (GameObject go in Engine.Objects)
			if (go.activeInHierarchy && go.name.EndsWith("Progress") && go.GetComponent<Image>() is Image bar)
				s.Append("\nbar " + go.name + ": " + bar.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
		foreach (GameObject go in Engine.Objects)
			if (go.activeInHierarchy && (go.name.StartsWith("activeStar") || go.name.StartsWith("completeStar") || go.name.StartsWith("completeNativeStar")))
				s.Append("\nstar: " + go.name);
		foreach (GameObject go in Engine.Objects)
			if (go.activeInHierarchy && (go.name.EndsWith("Dlg") || go.name.EndsWith("Dialog")))
				s.Append("\nopen: " + go.name);
		return s.ToString();
	}

	/// <summary>
	/// types and letters are parallel arrays: index i in types prints letters[i]. For example,
	/// Cookie.boom at index 1 prints 'b', and Cookie.autoBoom at index 5 prints 'B'.
	/// </summary>
	static readonly string[] types = { Cookie.normal, Cookie.boom, Cookie.h_thunder, Cookie.v_thunder, Cookie.magic, Cookie.autoBoom, Cookie.h_autoThunder, Cookie.v_autoThunder, Cookie.autoMagic, Cookie.fruit, Cookie.time, Cookie.scorex2, Cookie.cookie, Cookie.gift, Cookie.animal };
	const string letters = "nbhvmBHVMftxsga";

	/// <summary>
	/// Each cell prints as two characters. For example, tag "3" on a boom piece gives "3b", and a
	/// tag that is not one digit gives "-b".
	/// </summary>
	static string CellText(Cell cell, Cookie item)
	{
		// Vacancy is checked first, so a vacant cell never shows its item. Chocolate comes before
		// the selected check.
		if (cell.GetCellType().Equals(Cell.vacancy))
			return "..";
		if (item.GetItemType().Equals(Cookie.chocolate))
			return "C1";
		if (item.GetItemType().Equals(Cookie.chocolatex2))
			return "C2";
		if (item.GetSelected() || item.GetGameObject() == null)
			return "__";
		string tag = item.GetGameObjectTagName();
		int type = Array.IndexOf(types, item.GetItemType());
		// A type missing from types makes IndexOf return -1, which prints '?'.
		return (tag.Length == 1 && char.IsDigit(tag[0]) ? tag : "-") + (type >= 0 ? letters[type] : '?');
	}
}
