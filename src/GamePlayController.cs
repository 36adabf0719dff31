/*
 * Runs the game-play screen's pause, win and failure flow, holding its state in static flags that
 * other classes read: isPlay, isWin, isFail and isGamePlay. Pausing happens from the pause button,
 * from Escape in Update, or on any focus change, while the continue button resumes. On a win,
 * LoadGameCompleteDlg plays the chef animation, then CheckPopupRateDlg either shows the rating
 * dialog or, after an interstitial, the complete dialog. In the rating case, RateApp or CloseRate
 * later brings up the complete dialog. The failure path plays a longer chef animation before the
 * same interstitial and dialog pattern.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayController : MonoBehaviour
{
	/// <summary>
	/// PlayerPrefs key counting levels passed since the rating dialog was last shown.
	/// </summary>
	private const string PASSED_NUMBER_KEY = "PASSED_NUMBER_KEY";
	public CartController cartController;
	public static bool isPlay;	
	public static bool isWin;
	public static bool isFail;	
	public static bool isGamePlay;	
	private bool isEscape;
	public GameObject gamePauseDlg;
	public GameObject gameCompleteDlg;
	public GameObject gameCompleteNativeDlg;
	public GameObject gameFailureDlg;
	public GameObject gameFailureNativeDlg;
	public GameObject inviteDlg;
	public GameObject rateDlg;
	/// <summary>
	/// Static, so the rating dialog is offered at most once while the app runs.
	/// </summary>
	public static bool isShowRate;
	public GameObject chefWinPrefab;
	public GameObject chefFailPrefab;
	private float chefWinAnimationDuration = 2.068f;
	private float chefFailAnimationDuration = 4.12f;
	private float loadAdDuration = 0.3f;
	/// <summary>
	/// Default threshold for the rating dialog, replaced whenever the remote value parses.
	/// </summary>
	private int levelCondition = 10;
	/// <summary>
	/// isPlay is not set here; it is changed only by the pause, continue and failure handlers.
	/// </summary>
	void Start ()
	{
		isWin = false;
		isFail = false;
		isGamePlay = true;
	}

	public static GamePlayController gamePlayController = null;

	void Awake ()
	{		
		// Only the first instance becomes the static reference; later ones leave it unchanged.
		if (gamePlayController == null) {
			gamePlayController = this;
		}		
	}		
		
	void Update(){
		// Escape is ignored once the game is won or lost, while the board is resetting, or while
		// either instruction sequence runs.
		if (Input.GetKeyDown (KeyCode.Escape) && !isWin && !isFail && !ItemEventHandler.reseting && !SupportController.support.instructing && !ComboController.instructing) {			
				// HandleGamePauseBtn also sets isEscape, so Escape can close a pause opened by the
				// button.
				if (!isEscape && isPlay) {					
					isEscape = true;
					HandleGamePauseBtn();			
				} else if (isEscape && !isPlay) {					
					HandleGameContinueBtn();
					isEscape = false;				
				}							
		}     		
	}		

	void OnApplicationFocus (bool focusStatus)
	{
		Debug.Log ("OnApplicationFocus: " + focusStatus);
		// Runs on both gaining and losing focus. The second call does nothing, because the first
		// has already cleared isPlay.
		if(isPlay && !isWin && !isFail){
			HandleGamePauseBtn();
		}
	}

	public void HandleGamePauseBtn ()
	{	
		Debug.Log ("HandleGamePauseBtn");
		// Needs isPlay, so repeated calls don't stack pause dialogs.
		if (isPlay && !ItemEventHandler.reseting) {
			SoundController.sound.Click ();
			TimeController.timeController.SetClockAnimation (false);
			isPlay = false;
			isEscape = true;	
			StartCoroutine(PopupController.popup.DropInDialog(gamePauseDlg, PopupController.dropInDuration));
		}
	}
	
	public void HandleGameContinueBtn ()
	{		
		Debug.Log ("HandleGameContinueBtn");
		isPlay = true;
		isEscape = false;
		SoundController.sound.Click ();
		TimeController.timeController.SetClockAnimation (true);							
		StartCoroutine(PopupController.popup.DropOutDialog(gamePauseDlg, PopupController.dropOutDuration, false));
	}

	public void HandleGameReplayBtn ()
	{		
		Debug.Log ("HandleGamePauseBtn");		
		SoundController.sound.Click ();	
		// All five dialogs are hidden before the GamePlay scene loads.
		gamePauseDlg.SetActive (false);
		gameCompleteDlg.SetActive (false);
		gameFailureDlg.SetActive (false);
		gameCompleteNativeDlg.SetActive (false);
		gameFailureNativeDlg.SetActive (false);
		StartCoroutine(LoadingHandler.loading.HandleLoading ("GamePlay", 0.2f));
		
	}
	
	public void HandleHomeBtn ()
	{
		Debug.Log ("HandleGamePauseBtn");
		SoundController.sound.Click ();
		Application.LoadLevel("Home");
	}

	public void HandleNextLevelBtn(){
		Debug.Log ("HandleNextLevelBtn");
		// Static, so the flag survives the scene load for the map scene to read.
		DataLoader.hasPopup = true;
		SoundController.sound.Click ();
		Application.LoadLevel("MapScene");
	}

	public void LoadGameCompleteDlg(){
		Debug.Log ("LoadGameCompleteDlg");
		gamePauseDlg.SetActive (false);		
		StartCoroutine(HandLoadGameCompleteDlg());
		PelneVia.pelneVia.SendLogScreen("Win Screen");
	}

	private IEnumerator HandLoadGameCompleteDlg(){
		Debug.Log ("HandLoadGameCompleteDlg");
		GameObject chefWin = (GameObject)Instantiate(chefWinPrefab,
											   		 chefWinPrefab.transform.position,
		                                             Quaternion.identity);

		SoundController.sound.LevelCompleteVoice ();
		yield return new WaitForSeconds(chefWinAnimationDuration);
		Destroy (chefWin);
		PelneVia.pelneVia.HideBanner();
		StartCoroutine(CheckPopupRateDlg());
		yield return 0;
	}

	private IEnumerator CheckPopupRateDlg(){
		// The rating dialog is considered only if it hasn't been shown this session, the stored
		// startup status isn't the first-run value, and KEY_RATE is still 0.
		string statusApp = PlayerPrefs.GetString (MenuController.STARTUP_APP_STATUS_KEY, MenuController.STARTUP_APP_STATUS_NONE);
		if(!isShowRate && 
		   !statusApp.Equals(MenuController.STARTUP_APP_STATUS_FIRST)
			&&PlayerPrefs.GetInt(CoinManager.KEY_RATE, 0) == 0
		   ){
			int passedLevel = PlayerPrefs.GetInt(PASSED_NUMBER_KEY, 0);
			passedLevel ++;
			
			try
			{
				// If the remote value is missing or unparsable, the exception is logged and the
				// previous levelCondition is kept.
				levelCondition = int.Parse(PelneVia.pelneVia.dataInfo.number_level_passed_to_rate.rate_condition);
			}
			catch (Exception e){
				Debug.Log(e.Message);
			}		
			
			// Example: a stored 9 becomes 10, and with levelCondition 10 the rating dialog shows
			// and 0 is saved. A stored 3 becomes 4, the complete dialog shows, and 4 is saved.
			if(!string.IsNullOrEmpty(PelneVia.pelneVia.RateURL) 
			   && passedLevel >= levelCondition) { // Show Rating
				passedLevel = 0;
				isShowRate = true;	
				// No complete dialog or interstitial here; RateApp or CloseRate shows them after
				// the rating dialog closes.
				StartCoroutine(PopupController.popup.DropInDialog(rateDlg, PopupController.dropInDuration));
			}else{
				PelneVia.pelneVia.ShowInterstitial ();
				yield return new WaitForSeconds (loadAdDuration);
				SoundController.sound.LevelComplete();
				// The native-ad variant is chosen when a native ad has loaded.
				if (NativeAds.nativeAppLoaded) {
					StartCoroutine (PopupController.popup.DropInDialog (gameCompleteNativeDlg, PopupController.dropInDuration));
					// LoadUI runs 0.1 s after the drop-in starts, while the dialog is animating
					// in.
					yield return new WaitForSeconds (0.1f);
					WinUI winUI = gameCompleteNativeDlg.GetComponent<WinUI> ();
					if (winUI != null) {
						winUI.LoadUI ();
					}
				} else {
					StartCoroutine (PopupController.popup.DropInDialog (gameCompleteDlg, PopupController.dropInDuration));
					yield return new WaitForSeconds (0.1f);
					WinUI winUI = gameCompleteDlg.GetComponent<WinUI> ();
					if (winUI != null) {
						winUI.LoadUI ();
					}
				}	
			}		
			
			
			PlayerPrefs.SetInt(PASSED_NUMBER_KEY,passedLevel);			
			
		}else{
			PelneVia.pelneVia.ShowInterstitial ();
			yield return new WaitForSeconds (loadAdDuration);
			SoundController.sound.LevelComplete();
			if (NativeAds.nativeAppLoaded) {
				StartCoroutine (PopupController.popup.DropInDialog (gameCompleteNativeDlg, PopupController.dropInDuration));
				yield return new WaitForSeconds (0.1f);
				WinUI winUI = gameCompleteNativeDlg.GetComponent<WinUI> ();
				if (winUI != null) {
					winUI.LoadUI ();
				}
			} else {
				StartCoroutine (PopupController.popup.DropInDialog (gameCompleteDlg, PopupController.dropInDuration));
				yield return new WaitForSeconds (0.1f);
				WinUI winUI = gameCompleteDlg.GetComponent<WinUI> ();
				if (winUI != null) {
					winUI.LoadUI ();
				}
			}
		}
		yield return 0;
	}
	
	public void RateApp(){
		PelneVia.pelneVia.SendEvent ("Game Play Rating", "Rating", "Click");
		StartCoroutine(HandleRate());
	}
	private IEnumerator HandleRate(){		
		
		// Unlike CloseRate, this path shows no interstitial and waits only half the drop-out
		// before the complete dialog.
		SocialHandler.instance.Button_Rate ();
		yield return new WaitForSeconds (loadAdDuration);		
		StartCoroutine(PopupController.popup.DropOutDialog(rateDlg, PopupController.dropOutDuration, true));
		yield return new WaitForSeconds (PopupController.dropOutDuration / 2);
		SoundController.sound.LevelComplete();
		if (NativeAds.nativeAppLoaded) {
			StartCoroutine (PopupController.popup.DropInDialog (gameCompleteNativeDlg, PopupController.dropInDuration));
			yield return new WaitForSeconds (0.1f);
			WinUI winUI = gameCompleteNativeDlg.GetComponent<WinUI> ();
			if (winUI != null) {
				winUI.LoadUI ();
			}
		} else {
			StartCoroutine (PopupController.popup.DropInDialog (gameCompleteDlg, PopupController.dropInDuration));
			yield return new WaitForSeconds (0.1f);
			WinUI winUI = gameCompleteDlg.GetComponent<WinUI> ();
			if (winUI != null) {
				winUI.LoadUI ();
			}
		}
		yield return 0;
	}
	
	public void CloseRate(){
		StartCoroutine(HandleCloseRate());
	}
	private IEnumerator HandleCloseRate(){
		
		StartCoroutine(PopupController.popup.DropOutDialog(rateDlg, PopupController.dropOutDuration, true));
		yield return new WaitForSeconds (PopupController.dropOutDuration);
		PelneVia.pelneVia.ShowInterstitial ();
		yield return new WaitForSeconds (loadAdDuration);
		SoundController.sound.LevelComplete();
		if (NativeAds.nativeAppLoaded) {
			StartCoroutine (PopupController.popup.DropInDialog (gameCompleteNativeDlg, PopupController.dropInDuration));
			yield return new WaitForSeconds (0.1f);
			WinUI winUI = gameCompleteNativeDlg.GetComponent<WinUI> ();
			if (winUI != null) {
				winUI.LoadUI ();
			}
		} else {
			StartCoroutine (PopupController.popup.DropInDialog (gameCompleteDlg, PopupController.dropInDuration));
			yield return new WaitForSeconds (0.1f);
			WinUI winUI = gameCompleteDlg.GetComponent<WinUI> ();
			if (winUI != null) {
				winUI.LoadUI ();
			}
		}
		yield return 0;
	}
	
	public void LoadGameFailureDlg(){
		Debug.Log ("LoadGameFailureDlg");
		// Clears isPlay first so the pause handlers ignore input while the failure sequence plays.
		isPlay = false;
		StartCoroutine(HandLoadGameFailureDlg());
		PelneVia.pelneVia.SendLogScreen("Lose Screen");
	}

	private IEnumerator HandLoadGameFailureDlg(){
		Debug.Log ("HandLoadGameFailureDlg");	
		GameObject chefFail = (GameObject)Instantiate(chefFailPrefab,
		                                               		chefFailPrefab.transform.position,
		                                               		Quaternion.identity);
		SoundController.sound.LevelFailVoice ();
		// The chef animation, banner hide and interstitial run in the same order as the win path,
		// with a longer wait.
		yield return new WaitForSeconds(chefFailAnimationDuration);
		
		Destroy (chefFail);
		PelneVia.pelneVia.HideBanner();
		PelneVia.pelneVia.ShowInterstitial ();
		yield return new WaitForSeconds (loadAdDuration);	
		SoundController.sound.LevelFail();
		if (NativeAds.nativeAppLoaded) {
			StartCoroutine (PopupController.popup.DropInDialog (gameFailureNativeDlg, PopupController.dropInDuration));
		} else {
			StartCoroutine (PopupController.popup.DropInDialog (gameFailureDlg, PopupController.dropInDuration));
		}
		yield return 0;
	}

	public void InviteFacebookFriends(){
		GameSlyce.InviteHandler.instance.StartInviting();
	}

	/// <summary>
	/// Closing the invite dialog brings back the failure dialog that was shown, native or plain.
	/// </summary>
	public void ShowInviteDlg(bool val){
		inviteDlg.SetActive(val);
		gameFailureDlg.SetActive(!val && !NativeAds.nativeAppLoaded);
		gameFailureNativeDlg.SetActive(!val && NativeAds.nativeAppLoaded);
	}

	public void CloseInviteDgl(){		
		ShowInviteDlg(false);	
	}

	public void ShareFacebook(){		
		PelneVia.pelneVia.SendEvent ("Share Facebook", "Social", "Share");
		SocialController.instance.PostFB ();
	}

	public void ShareTwiter(){
		PelneVia.pelneVia.SendEvent ("Share Twiter", "Social", "Share");
		SocialController.instance.PostTwitter ();
	}
}
