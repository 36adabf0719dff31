// Stand-in for the Unity engine's player loop. Engine is not Unity API: it is the hook the host
// program (which does what Unity itself does: builds scenes, runs frames, feeds input) and the
// other stand-ins use. A frame runs: scene load, Later actions, mouse messages, Start, Update,
// Invoke, coroutines, OnGUI, then the destroys that fall due.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopAllCoroutines() => Engine.StopCoroutines(this);
		public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
		public static void print(object message) => Debug.Log(message);
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitOn;
		internal float resumeAt;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
	}

	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object target, float at)> destroys = new List<(Object, float)>();
		static List<Action> later = new List<Action>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static string pendingScene;
		static bool loading;
		static GameObject mouseTarget;
		static string prefsPath;

		/// <summary>Exceptions thrown by game code in messages and coroutines; Unity logs them and goes on.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Every URL handed to Application.OpenURL.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();
		/// <summary>Drives Application.internetReachability.</summary>
		public static bool Online = true;
		/// <summary>The HTTP proxy WWW goes through, "http://host:port" (null: the environment's http_proxy); applies from the next request.</summary>
		public static string Proxy;
		/// <summary>The game's Resources folder; by default Resources beside the program.</summary>
		public static string ResourcesPath;

		/// <summary>The file PlayerPrefs are kept in (null: kept in memory only).</summary>
		public static string PlayerPrefsPath
		{
			get => prefsPath;
			set { prefsPath = value; PlayerPrefs.Load(value); }
		}

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		/// <summary>Runs an action at the start of the next frame.</summary>
		public static void Later(Action action) => later.Add(action);

		public static IReadOnlyList<GameObject> Objects => objects;

		public static void Run(float seconds, float dt = 1f / 60f)
		{
			for (float t = 0f; t < seconds - 1e-4f; t += dt)
				Step(dt);
		}

		public static void Step(float dt)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			Time.frameCount++;
			if (pendingScene != null)
				LoadScene();
			List<Action> due = later;
			later = new List<Action>();
			foreach (Action a in due)
				Guard(a);
			Input.BeginFrame();
			DispatchMouse();
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && !b.started && b.awoken && b.isActiveAndEnabled)
				{
					b.started = true;
					Send(b, "Start");
				}
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.started && b.isActiveAndEnabled)
					Send(b, "Update");
			foreach (var inv in invokes.ToArray())
				if (inv.at <= Time.time + 1e-5f)
				{
					invokes.Remove(inv);
					if (!inv.owner.destroyed)
						Send(inv.owner, inv.method);
				}
			foreach (Coroutine c in routines.ToArray())
				if (!c.done && Ready(c))
					Advance(c);
			routines.RemoveAll(c => c.done);
			// OnGUI gets one call per frame here, unlike Unity, which calls it once per GUI event,
			// so at least twice a frame for layout and repaint.
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.started && b.isActiveAndEnabled)
					Send(b, "OnGUI");
			DestroyDue();
		}

		static void DestroyDue()
		{
			foreach (var d in destroys.ToArray())
				if (d.at <= Time.time + 1e-5f)
				{
					destroys.Remove(d);
					DestroyNow(d.target);
				}
		}

		/// <summary>Clears every object, coroutine and queue, for a fresh start (tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				MarkDestroyed(go);
			objects.Clear();
			behaviours.Clear();
			routines.Clear();
			invokes.Clear();
			destroys.Clear();
			later.Clear();
			pendingScene = null;
			mouseTarget = null;
			Time.time = 0f;
			Time.frameCount = 0;
			Input.Clear();
			Exceptions.Clear();
			OpenedUrls.Clear();
			Online = true;
			Proxy = null;
			PlayerPrefsPath = null;
			Application.loadedLevelName = null;
		}

		// ---------------------------------------------------------------- host input
		public static void MouseDown(Vector3 screen) { Input.mouse = screen; Input.pendingDown = true; }
		public static void MouseMove(Vector3 screen) => Input.mouse = screen;
		public static void MouseUp() => Input.pendingUp = true;
		public static void KeyDown(KeyCode key) => Input.pendingKeys.Add(key);

		/// <summary>Sends OnApplicationFocus to every active behaviour, as a focus change does.</summary>
		public static void Focus(bool focus)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.destroyed && b.isActiveAndEnabled)
					Send(b, "OnApplicationFocus", focus);
		}

		static void DispatchMouse()
		{
			// Only OnMouseDown and OnMouseUp are sent here, unlike Unity, which also sends
			// OnMouseDrag, OnMouseEnter, OnMouseExit, OnMouseOver and OnMouseUpAsButton.
			Camera cam = Camera.main;
			if (Input.GetMouseButtonDown(0) && cam != null)
			{
				RaycastHit2D hit = Physics2D.Raycast(cam.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
				mouseTarget = hit ? hit.collider.gameObject : null;
				if (mouseTarget != null)
					SendToObject(mouseTarget, "OnMouseDown");
			}
			if (Input.GetMouseButtonUp(0) && mouseTarget != null)
			{
				GameObject target = mouseTarget;
				mouseTarget = null;
				SendToObject(target, "OnMouseUp");
			}
		}

		static void SendToObject(GameObject go, string message)
		{
			foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
				if (b.isActiveAndEnabled)
					Send(b, message);
		}

		// ---------------------------------------------------------------- messages
		static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m))
				return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (candidate.Name == name && candidate.GetParameters().Length <= 1)
						m = candidate;
			methods[(type, name)] = m;
			return m;
		}

		static void Send(MonoBehaviour b, string message, object arg = null)
		{
			MethodInfo m = Method(b.GetType(), message);
			if (m == null)
				return;
			object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
			Guard(() =>
			{
				try
				{
					object result = m.Invoke(b, args);
					if (result is IEnumerator routine)
						StartCoroutine(b, routine);
				}
				catch (TargetInvocationException e)
				{
					throw e.InnerException;
				}
			});
		}

		/// <summary>Runs game code as Unity does: an exception is logged and the game goes on.</summary>
		public static void Guard(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Exceptions.Add(e);
				Console.Error.WriteLine("Exception: " + e);
			}
		}

		// ---------------------------------------------------------------- objects
		internal static void Register(GameObject go) => objects.Add(go);

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour b)
			{
				behaviours.Add(b);
				if (!loading && b.gameObject.activeInHierarchy)
					Awake(b);
			}
		}

		/// <summary>
		/// Only Awake is sent here, unlike Unity, which also sends OnEnable after Awake and on each
		/// activation, and OnDisable on deactivation and before destruction; this stub never sends
		/// either.
		/// </summary>
		static void Awake(MonoBehaviour b)
		{
			if (b.awoken || b.destroyed)
				return;
			b.awoken = true;
			Send(b, "Awake");
		}

		static void AwakeTree(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
				Awake(b);
			foreach (Transform child in go.transform.children.ToArray())
				AwakeTree(child.gameObject);
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now && !wasActive && !loading)
				AwakeTree(go);
			else if (!now && wasActive)
				foreach (Coroutine c in routines)
					if (!c.owner.gameObject.activeInHierarchy)
						c.done = true;
		}

		internal static GameObject Find(string name)
		{
			// Only an exact name matches here, unlike Unity's GameObject.Find, which also takes a
			// path with slashes through the hierarchy.
			foreach (GameObject go in objects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		internal static void KeepOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.keepOnLoad = true;
		}

		internal static void Destroy(Object obj, float t)
		{
			if (!(obj is null))
				destroys.Add((obj, Time.time + t));
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
					if (b.awoken)
						Send(b, "OnDestroy");
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				go.transform.parentTransform?.children.Remove(go.transform);
				MarkDestroyed(go);
			}
			else if (obj is Component c && !(obj is Transform))
			{
				if (c is MonoBehaviour b && b.awoken)
					Send(b, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				Forget(c);
			}
			else
				obj.destroyed = true;
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			objects.Remove(go);
			if (ReferenceEquals(go, mouseTarget))
				mouseTarget = null;
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				Forget(c);
			}
		}

		static void Forget(Component c)
		{
			if (c is MonoBehaviour b)
			{
				behaviours.Remove(b);
				foreach (Coroutine r in routines)
					if (ReferenceEquals(r.owner, b))
						r.done = true;
				invokes.RemoveAll(i => ReferenceEquals(i.owner, b));
			}
		}

		static void LoadScene()
		{
			string name = pendingScene;
			pendingScene = null;
			// The current scene is destroyed before the name is checked, so an unregistered name
			// leaves only the objects kept on load, unlike Unity, which logs the error and leaves
			// the current scene in place.
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parentTransform is null && !go.keepOnLoad)
					DestroyNow(go);
			if (!scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered");
				return;
			}
			Application.loadedLevelName = name;
			loading = true;
			try
			{
				build();
			}
			finally
			{
				loading = false;
			}
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.gameObject.activeInHierarchy)
					Awake(b);
			// What Awake destroyed is gone before the first Start, as when Unity loads a scene.
			DestroyDue();
		}

		internal static void LoadLevel(string name) => pendingScene = name;

		// ---------------------------------------------------------------- Instantiate
		internal static Object Instantiate(Object original, Vector3? position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = Clone(source, map);
			clone.name = source.name + "(Clone)";
			if (position.HasValue)
			{
				clone.transform.localPosition = position.Value;
				clone.transform.localRotation = rotation;
			}
			Func<object, object> lookup = o => o != null && map.TryGetValue(o, out object m) ? m : o;
			foreach (object copied in new List<object>(map.Values))
				if (copied is Component c && !(c is Transform))
				{
					Remap(c, lookup);
					c.OnCloned(lookup);
				}
			if (!loading)
				AwakeTree(clone);
			return (Object)lookup(original);
		}

		static GameObject Clone(GameObject source, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.active = source.active;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component original in source.components)
			{
				if (original is Transform || original.destroyed)
					continue;
				Component c = (Component)original.ShallowCopy();
				if (c is MonoBehaviour b)
				{
					b.awoken = false;
					b.started = false;
					behaviours.Add(b);
				}
				go.Attach(c);
				map[original] = c;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject copy = Clone(child.gameObject, map);
				copy.transform.parentTransform = go.transform;
				go.transform.children.Add(copy.transform);
			}
			return go;
		}

		/// <summary>
		/// As Unity does, a copied component's references to objects inside the copied hierarchy
		/// point at their copies.
		/// </summary>
		static void Remap(Component c, Func<object, object> lookup)
		{
			// Lists of objects keep pointing at the originals here, unlike Unity, which remaps
			// serialized lists as it does arrays.
			for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(c);
					if (value is Object)
						f.SetValue(c, lookup(value));
					else if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
					{
						Array copy = (Array)array.Clone();
						for (int i = 0; i < copy.Length; i++)
							copy.SetValue(lookup(copy.GetValue(i)), i);
						f.SetValue(c, copy);
					}
				}
		}

		// ---------------------------------------------------------------- coroutines and Invoke
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			routines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in routines)
				if (ReferenceEquals(c.owner, owner))
					c.done = true;
		}

		/// <summary>
		/// A method name that is not found is skipped silently when it falls due, unlike Unity,
		/// which logs an error.
		/// </summary>
		internal static void Invoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, Time.time + time));

		static bool Ready(Coroutine c)
		{
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
			{
				c.done = true;
				return false;
			}
			switch (c.waitOn)
			{
				case WaitForSeconds _:
					return Time.time + 1e-5f >= c.resumeAt;
				case Coroutine inner:
					return inner.done;
				case WWW www:
					// This blocks the whole frame until the download ends, unlike Unity, which
					// keeps running frames while the coroutine waits.
					www.Complete();
					return true;
				default:
					return true;
			}
		}

		static void Advance(Coroutine c)
		{
			while (true)
			{
				IEnumerator top = c.stack.Peek();
				bool more = false;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Exceptions.Add(e);
					Console.Error.WriteLine("Exception in coroutine: " + e);
					c.done = true;
					return;
				}
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						c.done = true;
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.waitOn = current;
				if (current is WaitForSeconds w)
					c.resumeAt = Time.time + w.seconds;
				return;
			}
		}
	}
}
