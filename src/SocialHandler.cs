using UnityEngine;

/// <summary>
/// Scene-side entry for the rate button.
/// </summary>
public class SocialHandler : MonoBehaviour
{
	public static SocialHandler instance;

	void Awake()
	{
		instance = this;
	}

	public void Button_Rate()
	{
		PelneVia.pelneVia.Rate();
	}
}
