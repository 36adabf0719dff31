using System.Linq;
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

	public static string Run(params string[] commands) => string.Join("\n", commands.Select(Program.Run));

	/// <summary>From Home: a mode's button, map tile, Play, then the mission dialog's time.</summary>
	public static void Level(string modeButton, int tile = 1) => Run("click " + modeButton, "tile " + tile, "click playBtn", "wait 6");

	public static string Text(string name) => GameObject.Find(name)?.GetComponent<Text>()?.text;

	public static bool Open(string name) => GameObject.Find(name) != null;
}
