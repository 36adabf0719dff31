// Stand-in for the Unity engine's built-in components and assets the game uses: Camera (an
// orthographic camera mapping screen pixels to world units), 2D box colliders and Physics2D point
// raycasts, renderers and sprites (nothing is drawn), Animator (its bools), Texture2D (LoadImage
// reads a PNG's size), AudioSource (logs what plays), WWW/WWWForm (real HTTP through HttpClient,
// which honours the standard http_proxy setting, or Engine.Proxy when set).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		/// <summary>The first active camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Objects)
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera cam && cam.enabled)
						return cam;
				return null;
			}
		}

		float UnitsPerPixel => 2f * orthographicSize / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// The camera's rotation is ignored and it is always treated as orthographic, unlike
			// Unity, whose conversion honours both.
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public abstract bool OverlapPoint(Vector2 point);
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset;

		public override bool OverlapPoint(Vector2 point)
		{
			Vector3 center = transform.TransformPoint(offset);
			Vector3 scale = transform.lossyScale;
			// The box's rotation is ignored here, unlike Unity, where a turned collider is tested
			// against its turned box.
			return Mathf.Abs(point.x - center.x) <= size.x * Mathf.Abs(scale.x) / 2f
				&& Mathf.Abs(point.y - center.y) <= size.y * Mathf.Abs(scale.y) / 2f;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		/// <summary>
		/// The game casts with a zero direction: the hit is the active collider under the point,
		/// the nearest to the camera (lowest z), the latest made among equals.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			Collider2D best = null;
			float bestZ = 0f;
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Collider2D c in go.GetComponents<Collider2D>())
				{
					float z = go.transform.position.z;
					if (c.enabled && c.OverlapPoint(origin) && (best == null || z <= bestZ))
					{
						best = c;
						bestZ = z;
					}
				}
			}
			return new RaycastHit2D { collider = best };
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder;
		public Material material;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

		internal override void OnCloned(Func<object, object> map) => bools = new Dictionary<string, bool>(bools);
	}

	public class Material : Object { }

	public class Font : Object { }

	public enum TextureFormat { ARGB32, RGB24, RGBA32 }

	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		/// <summary>Takes the image's size from a PNG header; false for anything else.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only a PNG header's size is read and no pixels are decoded, unlike Unity's
			// LoadImage, which also takes JPG data and loads the pixels.
			byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24)
				return false;
			for (int i = 0; i < png.Length; i++)
				if (data[i] != png[i])
					return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		/// <summary>
		/// The pivot is dropped here, unlike Unity, whose sprite keeps it.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = "Sprite" };
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute;
		public float volume = 1f;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			// Nothing is heard, and isPlaying stays true until Stop, unlike Unity, where it turns
			// false once a clip that does not loop ends.
			isPlaying = clip != null;
			Debug.Log("Audio: " + (clip != null ? clip.name : "nothing") + (loop ? " (loop)" : "") + " at volume " + volume);
		}

		public void Stop() => isPlaying = false;

		public void PlayOneShot(AudioClip oneShot) => Debug.Log("Audio: " + (oneShot != null ? oneShot.name : "nothing"));
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public class WWW : IDisposable
	{
		static HttpClient client;
		static string clientProxy;
		readonly Task request;
		byte[] data = new byte[0];
		string failure;

		public WWW(string url) : this(url, null) { }

		/// <summary>A GET, or a form POST; an empty URL fails at once.</summary>
		public WWW(string url, WWWForm form)
		{
			if (string.IsNullOrEmpty(url))
			{
				failure = "empty URL";
				request = Task.CompletedTask;
				return;
			}
			if (client == null || clientProxy != Engine.Proxy)
			{
				clientProxy = Engine.Proxy;
				HttpClientHandler handler = new HttpClientHandler();
				if (!string.IsNullOrEmpty(clientProxy))
					handler.Proxy = new WebProxy(clientProxy);
				client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
			}
			request = Fetch(url, form);
		}

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null
					? await client.GetAsync(url).ConfigureAwait(false)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
				data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode)
					failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
		}

		public bool isDone => request.IsCompleted;
		internal void Complete() => request.Wait();

		public string error { get { Complete(); return failure; } }
		public byte[] bytes { get { Complete(); return data; } }
		public string text { get { Complete(); return Encoding.UTF8.GetString(data); } }

		/// <summary>
		/// Nothing happens here, unlike Unity, where disposing aborts a download that is still
		/// pending.
		/// </summary>
		public void Dispose() { }
	}
}
