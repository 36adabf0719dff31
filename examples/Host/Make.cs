// The host's part (what Unity itself does from its scene files): small helpers the scene
// builders use to make objects the way a scene would hold them. Each object is named after the
// field it fills.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Make
{
	/// <summary>A new object under parent (local position kept), active or not.</summary>
	public static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public static GameObject Obj(string name, Transform parent, Vector3 localPosition)
	{
		GameObject go = Obj(name, parent);
		go.transform.localPosition = localPosition;
		return go;
	}

	public static Text Text(string name, Transform parent, string text = "")
	{
		Text t = Obj(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	public static Image Image(string name, Transform parent, float fillAmount = 1f)
	{
		Image image = Obj(name, parent).AddComponent<Image>();
		image.fillAmount = fillAmount;
		return image;
	}

	public static Button Button(string name, Transform parent, UnityAction onClick, bool active = true)
	{
		GameObject go = Obj(name, parent, active);
		Button button = go.AddComponent<Button>();
		button.onClick.AddListener(onClick);
		return button;
	}

	/// <summary>A drawn piece: a sprite renderer and an animator.</summary>
	public static GameObject Sprite(string name, Transform parent, string tag = "Untagged")
	{
		GameObject go = Obj(name, parent);
		go.tag = tag;
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<Animator>();
		return go;
	}

	/// <summary>An inactive holder for a scene's prefabs, as assets are kept out of the scene.</summary>
	public static Transform Prefabs() => Obj("Prefabs", null, false).transform;

	public static Camera MainCamera()
	{
		GameObject go = Obj("Main Camera", null, new Vector3(0f, 0f, -10f));
		go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}

	/// <summary>A dialog: inactive until the game drops it in, with an animator for that.</summary>
	public static GameObject Dialog(string name, Transform parent)
	{
		GameObject go = Obj(name, parent, false);
		go.AddComponent<Animator>();
		return go;
	}
}
