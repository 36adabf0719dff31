// Stand-in for the AdColony video ad SDK: no video is ever cached here unless a test sets videoCached.
using UnityEngine;

public static class AdColony
{
	/// <summary>Test switch: a rewarded (V4VC) video is cached in every zone.</summary>
	public static bool videoCached;

	public static bool IsV4VCAvailable(string zoneId)
	{
		return videoCached;
	}
}

/// <summary>
/// Holds the AdColony zone the game asks about.
/// </summary>
public class AdColonyController : MonoBehaviour
{
	public static AdColonyController control;
	public string zoneID;

	void Awake()
	{
		if (control == null)
			control = this;
	}
}
