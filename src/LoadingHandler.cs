using UnityEngine;
using System.Collections;

/// <summary>
/// Shows the loading screen, then loads a scene after a short delay.
/// </summary>
public class LoadingHandler : MonoBehaviour {
	public static LoadingHandler loading;
	public GameObject loadingObject;

	void Awake () {
		loading = this;
	}

	public IEnumerator HandleLoading (string scene, float delay) {
		loadingObject.SetActive (true);
		yield return new WaitForSeconds (delay);
		Application.LoadLevel (scene);
	}
}
