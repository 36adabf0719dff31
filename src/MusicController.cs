using UnityEngine;

/// <summary>
/// Plays the background music. Created in the Home scene and kept across scene loads.
/// </summary>
public class MusicController : MonoBehaviour
{
	public static MusicController music;

	public AudioSource audioSource;
	public AudioClip gamePlayClip;

	void Awake()
	{
		// The first instance is kept; a later copy (the Home scene loaded again) destroys itself.
		if (music == null)
		{
			DontDestroyOnLoad(gameObject);
			music = this;
		}
		else if (music != this)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Plays the game-play clip looped.
	/// </summary>
	public void PlayOnGamePlay()
	{
		audioSource.clip = gamePlayClip;
		audioSource.loop = true;
		audioSource.Play();
	}

	public void SetVolumn(float volume)
	{
		audioSource.volume = volume;
	}
}
