/// <summary>
/// PlayerPrefs key, non-zero once the store page has been opened to rate the app; the rate dialog
/// is then no longer offered.
/// </summary>
public static class CoinManager {
	public const string KEY_RATE = "KEY_RATE";
}
