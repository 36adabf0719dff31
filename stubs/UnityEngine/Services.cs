// Stand-in for the Unity engine's static services the game calls: Time, Random, Debug, Input,
// Screen, Application, PlayerPrefs (kept in a file the host names), Resources (the files of the
// game's Resources folder, read as TextAsset).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		public static void InitState(int seed) => random = new System.Random(seed);
		public static float value => (float)random.NextDouble();
		/// <summary>The maximum is exclusive, as in Unity; an empty range gives min.</summary>
		public static int Range(int min, int max) => min >= max ? min : random.Next(min, max);
		/// <summary>
		/// Unity includes max in the float range; NextDouble stays below 1, so here max is never
		/// returned.
		/// </summary>
		public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
	}

	public class Logger
	{
		public bool logEnabled = true;
	}

	public static class Debug
	{
		public static readonly Logger unityLogger = new Logger();

		public static void Log(object message)
		{
			if (unityLogger.logEnabled)
				Console.Error.WriteLine(message);
		}

		public static void LogWarning(object message) => Log("Warning: " + message);
		/// <summary>
		/// Printed even when unityLogger.logEnabled is false; in Unity that switch silences errors
		/// too.
		/// </summary>
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
	}

	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, Menu }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public static class Input
	{
		internal static Vector3 mouse;
		internal static bool pendingDown, pendingUp, down, up, held;
		internal static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static Vector3 mousePosition => mouse;
		/// <summary>
		/// Always Portrait here, unlike Unity, which reports the device's orientation.
		/// </summary>
		public static DeviceOrientation deviceOrientation => DeviceOrientation.Portrait;

		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		/// <summary>Button "0" is the left mouse button (the touch).</summary>
		public static bool GetButtonDown(string name) => name == "0" && down;
		public static bool GetButton(string name) => name == "0" && held;
		public static bool GetButtonUp(string name) => name == "0" && up;
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
		/// <summary>
		/// Keys last one frame here because BeginFrame swaps in a fresh set, so GetKey is true only
		/// on the frame a key was fed, not while it is held as in Unity.
		/// </summary>
		public static bool GetKey(KeyCode key) => keys.Contains(key);

		/// <summary>A press and a release fed together fall on two frames.</summary>
		internal static void BeginFrame()
		{
			down = up = false;
			if (pendingDown)
			{
				pendingDown = false;
				down = held = true;
			}
			else if (pendingUp)
			{
				pendingUp = false;
				up = true;
				held = false;
			}
			keys = pendingKeys;
			pendingKeys = new HashSet<KeyCode>();
		}

		internal static void Clear()
		{
			pendingDown = pendingUp = down = up = held = false;
			pendingKeys.Clear();
			keys.Clear();
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static int targetFrameRate;
		public static string loadedLevelName { get; internal set; }

		public static NetworkReachability internetReachability => Engine.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

		/// <summary>Loads the scene at the start of the next frame.</summary>
		public static void LoadLevel(string name) => Engine.LoadLevel(name);

		public static void OpenURL(string url)
		{
			Engine.OpenedUrls.Add(url);
			Debug.Log("OpenURL: " + url);
		}
	}

	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store = new Store();

		internal static void Load(string path)
		{
			store = path != null && File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
		}

		public static void Save()
		{
			if (Engine.PlayerPrefsPath != null)
				File.WriteAllText(Engine.PlayerPrefsPath, JsonSerializer.Serialize(store));
		}

		public static int GetInt(string key, int defaultValue = 0) => store.ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => store.floats.TryGetValue(key, out float v) ? v : defaultValue;
		/// <summary>A null default comes back as "", as through Unity's native call.</summary>
		public static string GetString(string key, string defaultValue = "") => store.strings.TryGetValue(key, out string v) ? v : defaultValue ?? "";
		public static bool HasKey(string key) => store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);

		/// <summary>
		/// Writes the file on every set, where Unity writes only on Save or on quit.
		/// </summary>
		public static void SetInt(string key, int value) { DeleteKey(key); store.ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { DeleteKey(key); store.floats[key] = value; Save(); }
		public static void SetString(string key, string value) { DeleteKey(key); store.strings[key] = value ?? ""; Save(); }

		public static void DeleteKey(string key)
		{
			if (store.ints.Remove(key) | store.floats.Remove(key) | store.strings.Remove(key))
				Save();
		}

		public static void DeleteAll()
		{
			store = new Store();
			Save();
		}
	}

	public class TextAsset : Object
	{
		public string text { get; }

		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		/// <summary>The file under the Resources folder whose path without extension is given; null if none.</summary>
		public static Object Load(string path)
		{
			string root = Engine.ResourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");
			string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir))
				return null;
			// Any file, image or not, comes back as a TextAsset of its text, whereas Unity picks
			// the asset type from the file.
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
				if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path))
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			return null;
		}
	}
}
