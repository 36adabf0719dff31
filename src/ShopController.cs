/*
 * Runs the in-game shop: it shows the saved cart's coin and item counts and turns each buy button
 * into a 20-coin purchase. A purchase changes CartHandler.cart at once. A coroutine then flies a
 * copy of the item toward its cart slot and a payment label toward the coin text over three
 * seconds, and only when the label arrives does it refresh the counts and save the cart through
 * FreeCoinHandler. When there are not enough coins, the tap goes to FreeCoinHandler instead. The
 * three item flows differ only in the objects and counts they use.
 */
using System.Collections;
using cookiestar;
using cookiestar.models;
using UnityEngine;
using UnityEngine.UI;

public class ShopController : MonoBehaviour
{
    public FreeCoinHandler freeCoinHandler;
    public GameObject coinTxtObject;

    public GameObject spiderInCart;
    public GameObject popcornInCart;
    public GameObject cookieInCart;

    public Text coinTxt;
    public Text spiderTxt;
    public Text popcornTxt;
    public Text cookieTxt;

    public GameObject spiderInShop;
    public GameObject popcornInShop;
    public GameObject cookieInShop;

    public GameObject buySpiderBtn;
    public GameObject buyPopcornBtn;
    public GameObject buyCookieBtn;
    public GameObject payCoinPrefab;

    public GameObject group1, group2;

    /// <summary>
    /// These values are shared by every purchase: the flight time in seconds, the price, and how
    /// many of each item one purchase adds. epsilon is passed through to Common.MoveObject.
    /// </summary>
    float transactionDuration = 3.0f;
    int coinEachTransaction = 20;
    int spiderEachTransaction = 3;
    int popcornEachTransaction = 1;
    int cookieEachTransaction = 1;
    float epsilon = 0.1f;
    Vector3 scaleCombo = new Vector3(0.7f,0.7f,1f);
	// Use this for initialization
	void Start () {
        InitCart(CartHandler.cart);
	}

    public void InitCart(Cart cart)
    {
        print("Init for Cart");
        // The second button group is shown only while PelneVia reports an internet connection, and
        // this is checked only when InitCart runs.
        if(PelneVia.pelneVia.IsInternetConnection()){
            group2.SetActive(true);
        }else{
            group2.SetActive(false);
        }
        // A null cart leaves every text as it was, and each text field is skipped when it is
        // unassigned.
        if(cart != null)
        {
            if(coinTxt != null)
            {
                coinTxt.text = cart.coin.ToString();
            }
            if(spiderTxt != null)
            {
                spiderTxt.text = cart.spider.ToString();
            }
            if(popcornTxt != null)
            {
                popcornTxt.text = cart.popcorn.ToString();
            }
            if(cookieTxt != null)
            {
                cookieTxt.text = cart.cookie.ToString();
            }
        }
    }

    /// <summary>
    /// Starts FreeCoinHandler's not-enough-coins coroutine on this component, then ends on the next
    /// frame.
    /// </summary>
    IEnumerator HandleNotEnoughCoins(){
        StartCoroutine(freeCoinHandler.HandleNotEnoughCoin());
        yield return null;
    }

    public void HandleBuySpiderBtn()
    {
        print("HandeBuySpiderBtn");
        // The balance may reach exactly zero: with 45 coins, two taps leave 25 and then 5, and a
        // third tap goes to the free-coin flow.
        if(CartHandler.cart.coin >= coinEachTransaction)
        {
            // Coins and items change before any animation, so quick repeated taps each check the
            // already reduced balance, while the displayed counts catch up only when each
            // animation ends.
            CartHandler.cart.coin -= coinEachTransaction;
            CartHandler.cart.spider += spiderEachTransaction;
            StartCoroutine(HandleBuySpider());
            // SendEvent is called only when the deduction has happened.
            PelneVia.pelneVia.SendEvent("Buy Item spoon", "Shop", "Buy Item");
        }
        else{
            StartCoroutine(HandleNotEnoughCoins());
        }
    }

    IEnumerator HandleBuySpider()
    {
        print("HandleBuySpider");
        // The copy appears over the shop icon and the payment label over the pressed button. The
        // label is parented under this shop and shows the price as a negative number, such as -20.
        GameObject spider = (GameObject)Instantiate(spiderInShop, spiderInShop.transform.position, Quaternion.identity);
        GameObject payment = (GameObject) Instantiate(payCoinPrefab, buySpiderBtn.transform.position, Quaternion.identity);
        if(spider != null && payment != null)
        {
            spider.transform.SetParent(spiderInShop.transform.parent);
            spider.transform.localScale = scaleCombo;
            payment.transform.SetParent(gameObject.transform);
            payment.transform.localScale = InitGamePlay.iVector;
            payment.GetComponent<Text>().text = "-"+coinEachTransaction.ToString();
            // The item flight runs on its own while this coroutine waits only for the payment
            // label; both are given transactionDuration.
            StartCoroutine(MoveItemInShop(spider, spiderInCart.transform.position, transactionDuration));
            yield return StartCoroutine(MoveItemInShop(payment, coinTxtObject.transform.position, transactionDuration));
            // The texts read the cart when the label arrives, so they include every purchase made
            // during the flight, and the cart is saved after each purchase's animation.
            spiderTxt.text = CartHandler.cart.spider.ToString();
            coinTxt.text = CartHandler.cart.coin.ToString();
            FreeCoinHandler.SaveDataToPlayerPref(CartHandler.cart);    
        }
        yield return null;
    }
    
    /// <summary>
    /// Same flow as the spider purchase, adding popcornEachTransaction.
    /// </summary>
    public void HandleBuyPopcornBtn()
    {
        print("HandeBuyPopcornBtn");
        if(CartHandler.cart.coin >= coinEachTransaction)
        {
            CartHandler.cart.coin -= coinEachTransaction;
            CartHandler.cart.popcorn += popcornEachTransaction;
            StartCoroutine(HandleBuyPopcorn());
            PelneVia.pelneVia.SendEvent("Buy Item bomb", "Shop", "Buy Item");
        }
        else{
            StartCoroutine(HandleNotEnoughCoins());
        }
    }

    IEnumerator HandleBuyPopcorn()
    {
        print("HandleBuyPopcorn");
        GameObject popcorn = (GameObject)Instantiate(popcornInShop, popcornInShop.transform.position, Quaternion.identity);
        GameObject payment = (GameObject) Instantiate(payCoinPrefab, buyPopcornBtn.transform.position, Quaternion.identity);
        if(popcorn != null && payment != null)
        {
            popcorn.transform.SetParent(popcornInShop.transform.parent);
            popcorn.transform.localScale = scaleCombo;
            payment.transform.SetParent(gameObject.transform);
            payment.transform.localScale = InitGamePlay.iVector;
            payment.GetComponent<Text>().text = "-"+coinEachTransaction.ToString();
            StartCoroutine(MoveItemInShop(popcorn, popcornInCart.transform.position,transactionDuration));
            yield return StartCoroutine(MoveItemInShop(payment, coinTxtObject.transform.position, transactionDuration));
            popcornTxt.text = CartHandler.cart.popcorn.ToString();
            coinTxt.text = CartHandler.cart.coin.ToString();
            FreeCoinHandler.SaveDataToPlayerPref(CartHandler.cart); 
        }
        yield return null;
    }

    /// <summary>
    /// Same flow again for cookies, adding cookieEachTransaction.
    /// </summary>
    public void HandleBuyCookieBtn()
    {
        print("HandeBuyCookieBtn");
        if(CartHandler.cart.coin >= coinEachTransaction)
        {
            CartHandler.cart.coin -= coinEachTransaction;
            CartHandler.cart.cookie += cookieEachTransaction;
            StartCoroutine(HandleBuyCookie());
            PelneVia.pelneVia.SendEvent("Buy Item props", "Shop", "Buy Item");
        }
        else{
            StartCoroutine(HandleNotEnoughCoins());
        }
    }

    IEnumerator HandleBuyCookie()
    {
        print("HandleBuyCookie");
        GameObject cookie = (GameObject)Instantiate(cookieInShop, cookieInShop.transform.position, Quaternion.identity);
        GameObject payment = (GameObject) Instantiate(payCoinPrefab, buyCookieBtn.transform.position, Quaternion.identity);
        if(cookie != null && payment != null)
        {
            cookie.transform.SetParent(cookieInShop.transform.parent);
            cookie.transform.localScale = scaleCombo;
            payment.transform.SetParent(gameObject.transform);
            payment.transform.localScale = InitGamePlay.iVector;
            payment.GetComponent<Text>().text = "-"+coinEachTransaction.ToString();
            StartCoroutine(MoveItemInShop(cookie, cookieInCart.transform.position, transactionDuration));
            yield return StartCoroutine(MoveItemInShop(payment, coinTxtObject.transform.position, transactionDuration));
            cookieTxt.text = CartHandler.cart.cookie.ToString();
            coinTxt.text = CartHandler.cart.coin.ToString();
            FreeCoinHandler.SaveDataToPlayerPref(CartHandler.cart); 
        }
        yield return null;
    }

    /// <summary>
    /// Waits for Common.MoveObject to finish, then destroys the moving copy; a null object is
    /// skipped without waiting.
    /// </summary>
    IEnumerator MoveItemInShop(GameObject obj, Vector3 dest, float t)
    {
        print("MoveItemInShop");
        if(obj != null)
        {
            yield return StartCoroutine(Common.MoveObject(obj, dest, t, epsilon));
            Destroy(obj);
        }
        yield return null;
    }
}
