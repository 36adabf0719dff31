/// <summary>
/// Combo tutorial and combo-use flags read by the swap input and the pause key.
/// </summary>
public static class ComboController {
	public static bool instructing;
	public static bool usingCombo;
}
