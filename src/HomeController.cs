using UnityEngine;

/// <summary>
/// Computes the board scale for the screen in the Home scene: 1 on a 9:16 screen or a wider one,
/// smaller on a narrower one so the board still fits across.
/// </summary>
public class HomeController : MonoBehaviour {
	public static float ratioScale = 1f;
	private const float designAspect = 9f / 16f;

	void Awake () {
		ratioScale = Mathf.Min (1f, (float)Screen.width / Screen.height / designAspect);
	}
}
