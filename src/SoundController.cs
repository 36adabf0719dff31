/*
 * Plays sound effects through one shared AudioSource. Each public method plays its own clip with
 * PlayOneShot, so effects overlap rather than cut one another off. Other code reaches the
 * component through the static sound field, which the first instance's Awake sets and a later
 * copy's Awake leaves unchanged.
 */
using UnityEngine;

/// <summary>
/// Plays the game's sound effects, one clip per sound, through one AudioSource. Created in the
/// Home scene and kept across scene loads.
/// </summary>
public class SoundController : MonoBehaviour
{
	/// <summary>
	/// Stays on the surviving instance; copies created by later scene loads never replace it.
	/// </summary>
	public static SoundController sound;

	/// <summary>
	/// Shared by every effect, so its volume and mute settings apply to all of them.
	/// </summary>
	public AudioSource audioSource;
	public AudioClip catchAnimalClip;
	public AudioClip clickClip;
	public AudioClip createAnimalClip;
	public AudioClip createCookieClip;
	public AudioClip createMagicItemClip;
	public AudioClip doubleScoreClip;
	public AudioClip exlodedThunderClip;
	public AudioClip explodeBoomClip;
	public AudioClip fireMagicClip;
	public AudioClip firePointerMoveClip;
	public AudioClip firePointerTimeClip;
	public AudioClip getCoinClip;
	public AudioClip getCookieClip;
	public AudioClip getGiftClip;
	public AudioClip levelCompleteClip;
	public AudioClip levelCompleteVoiceClip;
	public AudioClip levelFailClip;
	public AudioClip levelFailVoiceClip;
	public AudioClip matchSwapClip;
	public AudioClip notifyAwesomeClip;
	public AudioClip notifyCompleteTargetClip;
	public AudioClip notifyCompleteTargetVoiceClip;
	public AudioClip notifyGoodClip;
	public AudioClip notifyLetGoClip;
	public AudioClip notifyMagicTimeClip;
	public AudioClip notifyPerfectClip;
	public AudioClip notifyStarUpClip;
	public AudioClip resolveImpedimentClip;
	public AudioClip wrongSwapClip;

	void Awake()
	{
		// The first instance is kept; a later copy (the Home scene loaded again) destroys itself.
		if (sound == null)
		{
			// DontDestroyOnLoad keeps this object, and its clips, alive when scenes change.
			DontDestroyOnLoad(gameObject);
			sound = this;
		}
		else if (sound != this)
		{
			// Destroying the whole object also removes the copy's AudioSource, so only one source
			// ever plays effects.
			Destroy(gameObject);
		}
	}

	public void CatchAnimal()
	{
		audioSource.PlayOneShot(catchAnimalClip);
	}

	/// <summary>
	/// Buttons in the menu and map call this before their own action.
	/// </summary>
	public void Click()
	{
		audioSource.PlayOneShot(clickClip);
	}

	public void CreateAnimal()
	{
		audioSource.PlayOneShot(createAnimalClip);
	}

	public void CreateCookie()
	{
		audioSource.PlayOneShot(createCookieClip);
	}

	public void CreateMagicItem()
	{
		audioSource.PlayOneShot(createMagicItemClip);
	}

	public void DoubleScore()
	{
		audioSource.PlayOneShot(doubleScoreClip);
	}

	public void ExlodedThunder()
	{
		audioSource.PlayOneShot(exlodedThunderClip);
	}

	public void ExplodeBoom()
	{
		audioSource.PlayOneShot(explodeBoomClip);
	}

	public void FireMagic()
	{
		audioSource.PlayOneShot(fireMagicClip);
	}

	public void FirePointerMove()
	{
		audioSource.PlayOneShot(firePointerMoveClip);
	}

	public void FirePointerTime()
	{
		audioSource.PlayOneShot(firePointerTimeClip);
	}

	public void GetCoin()
	{
		audioSource.PlayOneShot(getCoinClip);
	}

	public void GetCookie()
	{
		audioSource.PlayOneShot(getCookieClip);
	}

	public void GetGift()
	{
		audioSource.PlayOneShot(getGiftClip);
	}

	/// <summary>
	/// The jingle and the voice are separate clips, so a caller that wants both calls both methods,
	/// and they then sound together.
	/// </summary>
	public void LevelComplete()
	{
		audioSource.PlayOneShot(levelCompleteClip);
	}

	public void LevelCompleteVoice()
	{
		audioSource.PlayOneShot(levelCompleteVoiceClip);
	}

	/// <summary>
	/// Same split as for completion: LevelFailVoice is a separate clip.
	/// </summary>
	public void LevelFail()
	{
		audioSource.PlayOneShot(levelFailClip);
	}

	public void LevelFailVoice()
	{
		audioSource.PlayOneShot(levelFailVoiceClip);
	}

	public void MatchSwap()
	{
		audioSource.PlayOneShot(matchSwapClip);
	}

	public void NotifyAwesome()
	{
		audioSource.PlayOneShot(notifyAwesomeClip);
	}

	public void NotifyCompleteTarget()
	{
		audioSource.PlayOneShot(notifyCompleteTargetClip);
	}

	public void NotifyCompleteTargetVoice()
	{
		audioSource.PlayOneShot(notifyCompleteTargetVoiceClip);
	}

	public void NotifyGood()
	{
		audioSource.PlayOneShot(notifyGoodClip);
	}

	public void NotifyLetGo()
	{
		audioSource.PlayOneShot(notifyLetGoClip);
	}

	public void NotifyMagicTime()
	{
		audioSource.PlayOneShot(notifyMagicTimeClip);
	}

	public void NotifyPerfect()
	{
		audioSource.PlayOneShot(notifyPerfectClip);
	}

	public void NotifyStarUp()
	{
		audioSource.PlayOneShot(notifyStarUpClip);
	}

	public void ResolveImpediment()
	{
		audioSource.PlayOneShot(resolveImpedimentClip);
	}

	/// <summary>
	/// Like the others, this neither changes audioSource.clip nor stops a sound already playing.
	/// </summary>
	public void WrongSwap()
	{
		audioSource.PlayOneShot(wrongSwapClip);
	}
}
