// Stand-in for Unity's UI (UnityEngine.UI: Text, Image, Button), its events (UnityEngine.Events)
// and Unity Ads (UnityEngine.Advertisements). Nothing is drawn: the components keep what the game
// sets, and a Button's onClick runs its listeners when the host clicks it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveListener(UnityAction call) => listeners.Remove(call);
		public void RemoveAllListeners() => listeners.Clear();

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
				call();
		}

		/// <summary>A copied button calls the copies of the components its listeners belong to.</summary>
		internal void CopyFrom(UnityEvent source, Func<object, object> map)
		{
			foreach (UnityAction call in source.listeners)
			{
				object target = map(call.Target);
				listeners.Add(ReferenceEquals(target, call.Target) ? call : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, call.Method));
			}
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public Material material;
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
	}

	public class Image : Graphic
	{
		float fill = 1f;

		public Sprite sprite;
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
	}

	public class Button : Behaviour
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public bool interactable = true;

		internal override void OnCloned(Func<object, object> map)
		{
			ButtonClickedEvent copy = new ButtonClickedEvent();
			copy.CopyFrom(onClick, map);
			onClick = copy;
		}
	}
}

namespace UnityEngine.Advertisements
{
	/// <summary>
	/// Unity Ads: the game never initializes it, so no video is ever ready here.
	/// </summary>
	public static class Advertisement
	{
		public static bool isInitialized;

		public static bool IsReady() => isInitialized && Engine.Online;
	}
}
