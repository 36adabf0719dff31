/*
 * Drives the shop and coin popups as a small state machine over the static state field. Each Popup
 * method opens its dialog only from NOTHING, TransferDialog swaps one dialog for another and sets
 * the new state, and the close handlers return to NOTHING. Before a dialog shows coins, the static
 * cart is reloaded from PlayerPrefs, mirrored into CartHandler.cart and written into the CoinText
 * labels. During gameplay, opening the shop pauses play and hides the cart object. Closing the
 * shop, not-enough or congratulation dialog shows the cart again and resumes play. The Escape key
 * goes through BackPress, which picks the close action from the current state.
 */
using UnityEngine;
using System.Collections;
using cookiestar.models;
using cookiestar;
public class FreeCoinHandler : MonoBehaviour {
	/// <summary>
	/// NOTHING means no dialog is open. The other values name the dialog on screen and decide which
	/// Popup and back actions apply.
	/// </summary>
	public enum FreeCoinState { NOTHING, GETCOIN, GETFREECOIN, SHOP, NOTENOUGHCOIN };
	public ShopController shopController;
	public CartHandler cartHandler;
	public CartController cartController;
	public GameObject shopDlg, getFreeCoinDlg, getCoinDlg, notEnoughCoinDlg, congraDlg;
	public GameObject cartGameObject;

	/// <summary>
	/// Shared with CartHandler.cart after each load; LoadDataFromPlayerPref and
	/// SaveDataToPlayerPref replace it.
	/// </summary>
	public static Cart cart = new Cart();
	/// <summary>
	/// Records that the get-coin dialog was entered from the shop or the not-enough dialog, so
	/// closing it transfers to the shop instead of just closing.
	/// </summary>
	public static FreeCoinState lastState = FreeCoinState.NOTHING;
	/// <summary>
	/// Static, so it keeps its value across scene loads; Awake resets it to NOTHING.
	/// </summary>
	public static FreeCoinState state = FreeCoinState.NOTHING;

	#region [Unity]
	void Awake(){
		LoadDataFromPlayerPref ();
		CartHandler.cart = cart;
		// Reset because the static state may still hold the last dialog of an earlier scene.
		FreeCoinHandler.state = FreeCoinState.NOTHING;

	}

	void Update () {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Invoke("BackPress", 0.1f);
		}
	}

	/// <summary>
	/// Maps Escape to the close action for the open dialog. The free-coin dialog goes back to the
	/// shop, and NOTENOUGHCOIN and NOTHING are ignored.
	/// </summary>
	void BackPress () {
		switch (state) {
		case FreeCoinState.SHOP:
			HandleCloseShopBtn ();
			break;
		case FreeCoinState.GETCOIN:
			HandleCloseGetCoinBtn ();
			break;
		case FreeCoinState.GETFREECOIN:
			StartCoroutine (TransferDialog (getFreeCoinDlg, shopDlg, FreeCoinState.SHOP));
			shopController.InitCart (cart);
			break;
		default:
			break;
		}
	}
	#endregion

	public static void LoadDataFromPlayerPref(){
		// Replaces the static cart with a newly loaded one, so callers assign CartHandler.cart
		// again afterwards to keep both fields on the same cart.
		cart = DataUtil.LoadCartFromPlayerPref(CartHandler.KEY_CART);
	}

	/// <summary>
	/// Replaces the static cart and saves it under the same key that LoadDataFromPlayerPref reads.
	/// </summary>
	public static void SaveDataToPlayerPref(Cart val){
		cart = val;
		DataUtil.SaveCartToPlayerPref(CartHandler.KEY_CART, val);
	}

	#region [Click]

	#region [Shop]
	public void PopupShop(){
		if (state == FreeCoinState.NOTHING) {
			SoundController.sound.Click ();
			// In gameplay the shop opens only while play is running. It then pauses play, stops
			// the clock animation and hides the cart object until HandleCloseShopBtn.
			if (GamePlayController.isGamePlay) {
				if (GamePlayController.isPlay) {
					GamePlayController.isPlay = false;
					TimeController.timeController.SetClockAnimation (false);
					StartCoroutine (PopupController.popup.DropInDialog(shopDlg, PopupController.dropInDuration));
					LoadDataFromPlayerPref ();
					CartHandler.cart = cart;
					shopController.InitCart (cart);
					state = FreeCoinState.SHOP;
					cartGameObject.SetActive (false);
				}
			} else {
				StartCoroutine (PopupController.popup.DropInDialog(shopDlg, PopupController.dropInDuration));
				LoadDataFromPlayerPref ();
				CartHandler.cart = cart;
				shopController.InitCart (cart);
				state = FreeCoinState.SHOP;
			}
			// Logged whenever state was NOTHING, even when the game was paused and no dialog
			// opened.
			PelneVia.pelneVia.SendLogScreen ("Shop Screen");
		}
	}

	public void HandleCloseShopBtn(){
		SoundController.sound.Click ();
		StartCoroutine (PopupController.popup.DropOutDialog(shopDlg, PopupController.dropOutDuration, false));
		// Restores what PopupShop paused during gameplay: the cart object, its items, play and the
		// clock animation.
		if (GamePlayController.isGamePlay) {
			cartGameObject.SetActive (true);
			cartHandler.UpdateItemInCart (true);
			GamePlayController.isPlay = true;
			TimeController.timeController.SetClockAnimation (true);
		}
		state = FreeCoinState.NOTHING;
		//Temp method to support DailyGift in Map
		StartCoroutine (CheckToPopupSelectMapDialog ());
	}

	/// <summary>
	/// If the map camera's checkToPopupGetFreeCoin flag is set, waits for the shop to finish
	/// dropping out and then shows the map popup for the current star point.
	/// </summary>
	IEnumerator CheckToPopupSelectMapDialog () {
		if (CameraMovement.mcamera != null) {
			if (CameraMovement.mcamera.checkToPopupGetFreeCoin) {
				yield return new WaitForSeconds (PopupController.dropOutDuration);
				CameraMovement.mcamera.PopUpShow (DataLoader.MyData [CameraMovement.StarPointMoveIndex]);
			}
		}
		yield return null;
	}

	#endregion

	#region [GetCoin]
	public void GetCoin(){
		if (state == FreeCoinState.NOTHING) {
			SoundController.sound.Click ();
			StartCoroutine (PopupController.popup.DropInDialog(getCoinDlg, PopupController.dropInDuration));
			try{
				LoadDataFromPlayerPref();
				CartHandler.cart = cart;
				// A failure while loading the cart or setting the label is logged, and the dialog
				// still opens with state GETCOIN.
				PelneVia.pelneVia.VideoAds.CoinText[2].text = cart.coin.ToString ();
			} catch (System.Exception ex) {
				Debug.Log (ex.Message);
			}

			state = FreeCoinState.GETCOIN;
		}
	}

	public void HandleCloseGetCoinBtn(){
		SoundController.sound.Click ();
		// lastState is set by the shop and not-enough handlers. On that path the dialog hands back
		// to the shop and the flag is cleared.
		if (lastState == FreeCoinState.SHOP) {
			StartCoroutine (TransferDialog (getCoinDlg, shopDlg, FreeCoinState.SHOP));
			shopController.InitCart (cart);
			lastState = FreeCoinState.NOTHING;
		} else {
		StartCoroutine (PopupController.popup.DropOutDialog (getCoinDlg, PopupController.dropOutDuration, false));
		state = FreeCoinState.NOTHING;
		}
	}
	#endregion

	#region [GetFreeCoin]

	/// <summary>
	/// Opens the same dialog as GetCoin but also fills labels 0 and 1, refreshes the cart
	/// controller's buttons and logs the screen.
	/// </summary>
	public void PopupGetCoin(){
		if (state == FreeCoinState.NOTHING) {
			SoundController.sound.Click ();
			StartCoroutine (PopupController.popup.DropInDialog(getCoinDlg, PopupController.dropInDuration));

			LoadDataFromPlayerPref ();
			CartHandler.cart = cart;
			PelneVia.pelneVia.VideoAds.CoinText[0].text = cart.coin.ToString ();
			PelneVia.pelneVia.VideoAds.CoinText[1].text = cart.coin.ToString ();
			PelneVia.pelneVia.VideoAds.CoinText[2].text = cart.coin.ToString ();
			StartCoroutine (cartController.HandleSetEnableButton ());
			state = FreeCoinState.GETCOIN;
			PelneVia.pelneVia.SendLogScreen ("Get Free Coins Screen");
		}
	}

	public void PopupGetFreeCoin(){
		if (state == FreeCoinState.NOTHING) {
			SoundController.sound.Click ();
			StartCoroutine (PopupController.popup.DropInDialog(getFreeCoinDlg, PopupController.dropInDuration));

			LoadDataFromPlayerPref ();
			CartHandler.cart = cart;
			PelneVia.pelneVia.VideoAds.CoinText[0].text = cart.coin.ToString ();
			PelneVia.pelneVia.VideoAds.CoinText[1].text = cart.coin.ToString ();
			PelneVia.pelneVia.VideoAds.CoinText[2].text = cart.coin.ToString ();
			StartCoroutine (cartController.HandleSetEnableButton ());
			state = FreeCoinState.GETFREECOIN;
		}
	}

	public void HandleCloseGetFreeCoinBtn(){
		SoundController.sound.Click ();
		// Always returns to the shop, wherever the free-coin dialog was opened from.
		StartCoroutine (TransferDialog (getFreeCoinDlg, shopDlg, FreeCoinState.SHOP));
		shopController.InitCart (cart);
	}
	#endregion

	#region [NotEnoughCoin]
	/// <summary>
	/// Opens whatever the current state is, unlike the Popup methods above.
	/// </summary>
	public void PopupNotEnoughCoin(){
		SoundController.sound.Click ();
		StartCoroutine (PopupController.popup.DropInDialog(notEnoughCoinDlg, PopupController.dropInDuration));
		state = FreeCoinState.NOTENOUGHCOIN;
	}

	public void HandleCloseNotEnoughCoinBtn(){
		SoundController.sound.Click ();
		StartCoroutine (PopupController.popup.DropOutDialog(notEnoughCoinDlg, PopupController.dropOutDuration, false));
		if (GamePlayController.isGamePlay) {
			cartGameObject.SetActive (true);
			cartHandler.UpdateItemInCart (true);
			GamePlayController.isPlay = true;
		}
		state = FreeCoinState.NOTHING;
	}
	#endregion

	/// <summary>
	/// Does not change state, so BackPress and the state-gated popups still see the previous state.
	/// </summary>
	public void PopupCongra(){
		SoundController.sound.Click ();
		StartCoroutine (PopupController.popup.DropInDialog(congraDlg, PopupController.dropInDuration));
	}

	public void HandleCloseCongraBtn(){
		SoundController.sound.Click ();
		StartCoroutine (PopupController.popup.DropOutDialog(congraDlg, PopupController.dropOutDuration, false));
		if (GamePlayController.isGamePlay) {
			cartGameObject.SetActive (true);
			cartHandler.UpdateItemInCart (true);
			GamePlayController.isPlay = true;
		}
	}
	#endregion

	#region [Other]

	#region [Shop]
	public void HandleGetFreeBtn(){
		SoundController.sound.Click ();
		LoadDataFromPlayerPref ();
		CartHandler.cart = cart;
		PelneVia.pelneVia.VideoAds.CoinText[0].text = cart.coin.ToString ();
		PelneVia.pelneVia.VideoAds.CoinText[1].text = cart.coin.ToString ();
		StartCoroutine (TransferDialog (shopDlg, getFreeCoinDlg, FreeCoinState.GETFREECOIN));
		StartCoroutine (cartController.HandleSetEnableButton ());
	}

	public void HandleGetCoinBtnInShop(){
		try{
			// The dialog is activated before the transfer starts. A failure while refreshing is
			// logged and the transfer still runs.
			getCoinDlg.SetActive (true);
			LoadDataFromPlayerPref();
			CartHandler.cart = cart;
			PelneVia.pelneVia.VideoAds.CoinText[2].text = cart.coin.ToString ();
			lastState = FreeCoinState.SHOP;
		} catch(System.Exception ex) {
			Debug.Log (ex.Message);
		}
		StartCoroutine (TransferDialog (shopDlg, getCoinDlg, FreeCoinState.GETCOIN));
	}

	/// <summary>
	/// Does what TransferDialog does from the shop to the free-coin dialog, with a cart reload and
	/// label refresh once the drop-in has started.
	/// </summary>
	public IEnumerator HandleGetFree(){
		StartCoroutine (PopupController.popup.DropOutDialog(shopDlg, PopupController.dropOutDuration, true));
		yield return new WaitForSeconds (PopupController.dropOutDuration / 4);
		StartCoroutine (PopupController.popup.DropInDialog(getFreeCoinDlg, PopupController.dropInDuration));

		LoadDataFromPlayerPref ();
		CartHandler.cart = cart;
		PelneVia.pelneVia.VideoAds.CoinText[0].text = cart.coin.ToString ();
		PelneVia.pelneVia.VideoAds.CoinText[1].text = cart.coin.ToString ();
		state = FreeCoinState.GETFREECOIN;
		StartCoroutine (cartController.HandleSetEnableButton ());
		yield return null;
	}

	/// <summary>
	/// The reverse of HandleGetFree: returns to the shop and sets it up again with the reloaded
	/// cart.
	/// </summary>
	public IEnumerator HandleGetFreeToShop(){
		StartCoroutine (PopupController.popup.DropOutDialog(getFreeCoinDlg, PopupController.dropOutDuration, true));
		yield return new WaitForSeconds (PopupController.dropOutDuration / 4);
		StartCoroutine (PopupController.popup.DropInDialog(shopDlg, PopupController.dropInDuration));

		LoadDataFromPlayerPref ();
		CartHandler.cart = cart;
		shopController.InitCart (cart);
		PelneVia.pelneVia.VideoAds.CoinText[0].text = cart.coin.ToString ();
		PelneVia.pelneVia.VideoAds.CoinText[1].text = cart.coin.ToString ();
		state = FreeCoinState.SHOP;
		yield return null;
	}
	#endregion

	#region [NotEnough]
	public void HandleGetFreeInNotEnoughBtn(){
		SoundController.sound.Click ();
		LoadDataFromPlayerPref ();
		CartHandler.cart = cart;
		PelneVia.pelneVia.VideoAds.CoinText[0].text = cart.coin.ToString ();
		PelneVia.pelneVia.VideoAds.CoinText[1].text = cart.coin.ToString ();
		StartCoroutine (TransferDialog (notEnoughCoinDlg, getFreeCoinDlg, FreeCoinState.GETFREECOIN));
		StartCoroutine (cartController.HandleSetEnableButton ());
	}

	public void HandleGetCoinInNotEnough(){
		SoundController.sound.Click ();
		try{
			LoadDataFromPlayerPref ();
			CartHandler.cart = cart;
			PelneVia.pelneVia.VideoAds.CoinText[0].text = cart.coin.ToString ();
			PelneVia.pelneVia.VideoAds.CoinText[1].text = cart.coin.ToString ();
			PelneVia.pelneVia.VideoAds.CoinText[2].text = cart.coin.ToString ();
			// Set to SHOP although this path starts from the not-enough dialog, so closing
			// get-coin then lands on the shop.
			lastState = FreeCoinState.SHOP;
		} catch(System.Exception ex) {
			Debug.Log (ex.Message);
		}
		StartCoroutine (TransferDialog (notEnoughCoinDlg, getCoinDlg, FreeCoinState.GETCOIN));
	}

	public IEnumerator HandleGetFreeInNotEnough(){
		StartCoroutine (PopupController.popup.DropOutDialog(notEnoughCoinDlg, PopupController.dropOutDuration, true));
		yield return new WaitForSeconds (PopupController.dropOutDuration / 4);
		StartCoroutine (PopupController.popup.DropInDialog(getFreeCoinDlg, PopupController.dropInDuration));

		LoadDataFromPlayerPref ();
		CartHandler.cart = cart;
		PelneVia.pelneVia.VideoAds.CoinText[0].text = cart.coin.ToString ();
		PelneVia.pelneVia.VideoAds.CoinText[1].text = cart.coin.ToString ();
		state = FreeCoinState.GETFREECOIN;
		yield return null;
	}

	public IEnumerator HandleNotEnoughCoin(){
		StartCoroutine (TransferDialog (shopDlg, notEnoughCoinDlg, FreeCoinState.NOTENOUGHCOIN));
		yield return null;
	}
	#endregion

	/// <summary>
	/// Starts the source drop-out and waits a quarter of its duration so the two animations
	/// overlap. With dropOutDuration 0.4 the gap is 0.1 s. It then starts the destination drop-in
	/// and sets state in the same frame, before the drop-in finishes.
	/// </summary>
	private IEnumerator TransferDialog (GameObject source, GameObject dest, FreeCoinState destState){
		StartCoroutine (PopupController.popup.DropOutDialog(source, PopupController.dropOutDuration, true));
		yield return new WaitForSeconds (PopupController.dropOutDuration / 4);
		StartCoroutine (PopupController.popup.DropInDialog(dest, PopupController.dropInDuration));
		state = destState;
		yield return null;
	}

	/// <summary>
	/// Writes the current static cart's coin count to the three labels without reloading from
	/// PlayerPrefs, and logs any failure.
	/// </summary>
	public void UpdateCoin(){
		try{
			PelneVia.pelneVia.VideoAds.CoinText[0].text = cart.coin.ToString ();
			PelneVia.pelneVia.VideoAds.CoinText[1].text = cart.coin.ToString ();
			PelneVia.pelneVia.VideoAds.CoinText[2].text = cart.coin.ToString ();
		} catch (System.Exception ex){
			Debug.Log (ex.Message);
		}
	}
	#endregion
}
