// Stand-in for the Google Analytics (V3) plugin: sends nothing, logs what it is given.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void StartSession()
	{
		Debug.Log("GA: session started");
	}

	public void LogScreen(string title)
	{
		Debug.Log("GA: screen " + title);
	}

	/// <summary>An event that failed Validate (null) is dropped.</summary>
	public void LogEvent(EventHitBuilder builder)
	{
		if (builder != null)
			Debug.Log("GA: event " + builder);
	}
}

/// <summary>
/// An analytics event; category and action are required.
/// </summary>
public class EventHitBuilder
{
	string category, action, label;
	long value;

	public EventHitBuilder SetEventCategory(string category) { this.category = category; return this; }

	public EventHitBuilder SetEventAction(string action) { this.action = action; return this; }

	public EventHitBuilder SetEventLabel(string label) { this.label = label; return this; }

	public EventHitBuilder SetEventValue(long value) { this.value = value; return this; }

	/// <summary>This builder, or null when category or action is missing.</summary>
	public EventHitBuilder Validate()
	{
		return string.IsNullOrEmpty(category) || string.IsNullOrEmpty(action) ? null : this;
	}

	public override string ToString()
	{
		return category + " / " + action + " / " + label + " / " + value;
	}
}
