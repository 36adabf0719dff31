using UnityEngine;

/// <summary>
/// Runs the clock of the timed modes (Arcade, Challenge, Action): its animation and the bonus
/// time pieces. Puzzle has no clock.
/// </summary>
public class TimeController : MonoBehaviour
{
	public static TimeController timeController;

	/// <summary>
	/// How long the clock shows its bonus animation.
	/// </summary>
	public static float clockScaleWhenBonusDuration = 0.5f;

	public ArcadeHandler arcadeHandler;
	public ChallengeHandler challengeHandler;
	public ActionHandler actionHandler;
	public GameObject clock;

	// The flying clock's scale and flight time, and the seconds each bonus piece adds.
	public Vector3 clockScale = new Vector3(0.5f, 0.5f, 1f);
	public float timeMoveClock = 0.5f;
	public int bonusTime = 10;

	void Awake()
	{
		timeController = this;
	}

	/// <summary>
	/// Starts or stops the clock animation and tells the active mode handler.
	/// </summary>
	public void SetClockAnimation(bool val)
	{
		if (clock != null && clock.GetComponent<Animator>() != null)
		{
			clock.GetComponent<Animator>().SetBool("isPlay", val);
		}
		if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE))
		{
			arcadeHandler.SetClockAnimation(val);
		}
		else if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.CHALLENGE))
		{
			challengeHandler.SetClockAnimation(val);
		}
		else if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.ACTION))
		{
			actionHandler.SetClockAnimation(val);
		}
	}

	/// <summary>
	/// Sends a cleared time piece's clock to the active mode's clock, adding bonusTime seconds.
	/// </summary>
	public void BonusTime(GameObject piece)
	{
		if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.ARCADE))
		{
			arcadeHandler.StartCoroutine(arcadeHandler.HandleBonusTime(piece, clockScale, timeMoveClock, bonusTime));
		}
		else if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.CHALLENGE))
		{
			challengeHandler.StartCoroutine(challengeHandler.HandleBonusTime(piece, clockScale, timeMoveClock, bonusTime));
		}
		else if (InitGamePlay.GAME_MODE.Equals(InitGamePlay.ACTION))
		{
			actionHandler.StartCoroutine(actionHandler.HandleBonusTime(piece, clockScale, timeMoveClock, bonusTime));
		}
	}
}
