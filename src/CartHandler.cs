/*
 * Keeps the player's coins and items in a static Cart, shows its counts in UI labels, and stores
 * it in player prefs through DataUtil under KEY_CART. Coins earned in play are counted and saved
 * immediately; then a coin sprite flies to the shop button before the label updates. Opening the
 * shop pauses play and hands the cart to ShopController.
 */
using cookiestar;
using cookiestar.models;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CartHandler : MonoBehaviour
{
    public ShopController shopController;

    public GameObject coinPrefab;
    public GameObject shopBtn;
    public GameObject shopDlg;

    public static readonly string KEY_CART = "KEY_CART_";
    public static Cart cart = new Cart();

    public Text spiderTxt;
    public Text popcornTxt;
    public Text cookieTxt;
    
    private GameObject textObjectShopBtn;
    private Text coinTxt;

    private string nameOfTextObject = "Text";
    private string nameOfCoinObject = "coin";

    private float timeMoveCoin = 6f;

    private float epsilon = 0.1f;

    void Start()
    {
        // The coin label is the child named "Text" of the shop button, so that child must exist
        // before Start runs.
        textObjectShopBtn = Common.GetChildGameObjectByName(shopBtn, nameOfTextObject);
        coinTxt = textObjectShopBtn.GetComponent<Text>();
        UpdateItemInCart(true);
    }
    
    // coin
    public void BonusCoin(GameObject obj)
    {
        // The coin is counted and saved before the 6-second flight, so the saved total is ahead of
        // the label until HandleBonusCoin finishes.
        Debug.Log("BonusCoin");

        cart.coin++;
        StartCoroutine(HandleBonusCoin(obj));
        SaveDataToPlayerPref(cart);

        SoundController.sound.GetCoin();
    }

    private IEnumerator HandleBonusCoin(GameObject obj)
    {
        Debug.Log("HandleBonusCoin");

        if (obj != null)
        {
            // Removes the item's own coin child so only the flying copy is seen.
            GameObject coinTmp = Common.GetChildGameObjectByName(obj, nameOfCoinObject);
            if (coinTmp != null) {
                Destroy(coinTmp);
            }

            GameObject coin =
                Instantiate(coinPrefab, obj.transform.position, Quaternion.identity) as GameObject;
            if (coin != null)
            {
                yield return StartCoroutine(Common.MoveObject(coin, shopBtn.transform.position, timeMoveCoin, epsilon));
                Destroy(coin);
            }
        }
        
        coinTxt.text = cart.coin.ToString();

        yield return null;
    }

    public void HandleShopBtn()
    {
        if (GamePlayController.isPlay)
        {
            SoundController.sound.Click();
            // Clearing isPlay pauses the timer and blocks a second open while the dialog is up.
            // The handler's own object is then deactivated.
            GamePlayController.isPlay = false;
            StartCoroutine(PopupController.popup.DropInDialog(shopDlg, PopupController.dropInDuration));

            shopController.InitCart(cart);
            gameObject.SetActive(false);
        }
    }

    public void UpdateItemInCart(bool saveData = true)
    {
        if (spiderTxt != null)
        {
            spiderTxt.text = cart.spider.ToString();
        }
        if (popcornTxt != null)
        {
            popcornTxt.text = cart.popcorn.ToString();
        }
        if (cookieTxt != null)
        {
            cookieTxt.text = cart.cookie.ToString();
        }
        
        // Saving is skipped only when saveData is false during ComboController instruction. The
        // default argument always saves.
        if (!ComboController.instructing || saveData)
        {
            SaveDataToPlayerPref(cart);
        }
    }
    
    private void LoadDataFromPlayerPref()
    {
        cart = DataUtil.LoadCartFromPlayerPref(KEY_CART);
    }
    
    private void SaveDataToPlayerPref(Cart cart)
    {
        DataUtil.SaveCartToPlayerPref(KEY_CART, cart);
    }
}
