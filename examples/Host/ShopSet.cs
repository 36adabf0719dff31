// The host's part: the shop set that "MapScene" and "GamePlay" both hold, as Unity would load it:
// the shop, free-coin, get-coin, not-enough-coin and congratulation dialogs, their buttons (buying
// through ShopController, opening and closing through FreeCoinHandler's state machine) and the
// watch-video button.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Build returns the ShopController so the caller can keep it. On return, freeCoin holds every
/// dialog built here.
/// </summary>
public static class ShopSet
{
	public static ShopController Build(Transform canvas, Transform prefabs, FreeCoinHandler freeCoin, CartController cartController)
	{
		// Local helpers: Ui places a named object at a local position under its parent, and Txt,
		// Img and Btn add a Text, an Image, or a Button with one click listener.
		GameObject Ui(string name, Transform parent, float x, float y, bool active = true)
		{
			GameObject go = Make.Obj(name, parent, active);
			go.transform.localPosition = new Vector3(x, y, 0f);
			return go;
		}
		Text Txt(string name, Transform parent, float x, float y) => Ui(name, parent, x, y).AddComponent<Text>();
		GameObject Img(string name, Transform parent, float x, float y) => Ui(name, parent, x, y).AddComponent<Image>().gameObject;
		GameObject Btn(string name, Transform parent, UnityAction onClick, float x, float y)
		{
			GameObject go = Ui(name, parent, x, y);
			go.AddComponent<Button>().onClick.AddListener(onClick);
			return go;
		}

		// The shop's fields are filled here directly, as Unity would fill them from a scene, so
		// ShopController finds its counters and buttons.
		GameObject shopDlg = Make.Dialog("shopDlg", canvas);
		ShopController shop = shopDlg.AddComponent<ShopController>();
		shop.group1 = Ui("group1", shopDlg.transform, 0f, 0f);
		shop.group2 = Ui("group2", shopDlg.transform, 0f, -300f);
		shop.coinTxtObject = Ui("coinTxtObject", shopDlg.transform, 0f, 300f);
		shop.coinTxt = Txt("shopCoinTxt", shop.coinTxtObject.transform, 0f, 0f);
		shop.spiderInCart = Ui("spiderInCart", shopDlg.transform, -200f, 200f);
		shop.popcornInCart = Ui("popcornInCart", shopDlg.transform, 0f, 200f);
		shop.cookieInCart = Ui("cookieInCart", shopDlg.transform, 200f, 200f);
		shop.spiderTxt = Txt("shopSpiderTxt", shop.spiderInCart.transform, 0f, -40f);
		shop.popcornTxt = Txt("shopPopcornTxt", shop.popcornInCart.transform, 0f, -40f);
		shop.cookieTxt = Txt("shopCookieTxt", shop.cookieInCart.transform, 0f, -40f);
		shop.spiderInShop = Img("spiderInShop", shop.group1.transform, -200f, 0f);
		shop.popcornInShop = Img("popcornInShop", shop.group1.transform, 0f, 0f);
		shop.cookieInShop = Img("cookieInShop", shop.group1.transform, 200f, 0f);
		// Buy buttons call ShopController. The get-free, get-coin and close buttons go to
		// FreeCoinHandler instead.
		shop.buySpiderBtn = Btn("buySpiderBtn", shop.group1.transform, shop.HandleBuySpiderBtn, -200f, -80f);
		shop.buyPopcornBtn = Btn("buyPopcornBtn", shop.group1.transform, shop.HandleBuyPopcornBtn, 0f, -80f);
		shop.buyCookieBtn = Btn("buyCookieBtn", shop.group1.transform, shop.HandleBuyCookieBtn, 200f, -80f);
		Btn("shopGetFreeBtn", shop.group2.transform, freeCoin.HandleGetFreeBtn, -150f, 0f);
		Btn("shopGetCoinBtn", shop.group2.transform, freeCoin.HandleGetCoinBtnInShop, 150f, 0f);
		Btn("closeShopBtn", shopDlg.transform, freeCoin.HandleCloseShopBtn, 250f, 400f);
		// The pay-coin prefab sits under prefabs, outside the canvas, with a Text component added.
		shop.payCoinPrefab = Make.Obj("payCoinPrefab", prefabs);
		shop.payCoinPrefab.AddComponent<Text>();
		shop.freeCoinHandler = freeCoin;

		// The free-coin dialog's watch-video group is shown by CartController once a video or an
		// install offer is there.
		GameObject getFreeCoinDlg = Make.Dialog("getFreeCoinDlg", canvas);
		// The group starts inactive. Because watchVideo is its child, this group is the parent
		// that CartController hands on to be enabled.
		GameObject watchVideoGroup = Ui("watchVideoGroup", getFreeCoinDlg.transform, 0f, 0f, false);
		// The lambda looks up PelneVia.pelneVia only when clicked, not while building.
		cartController.watchVideo = Btn("watchVideo", watchVideoGroup.transform, () => PelneVia.pelneVia.VideoAds.StartVideo(), 0f, 0f);
		Btn("closeGetFreeCoinBtn", getFreeCoinDlg.transform, freeCoin.HandleCloseGetFreeCoinBtn, 250f, 300f);
		GameObject getCoinDlg = Make.Dialog("getCoinDlg", canvas);
		Btn("closeGetCoinBtn", getCoinDlg.transform, freeCoin.HandleCloseGetCoinBtn, 250f, 300f);
		GameObject notEnoughCoinDlg = Make.Dialog("notEnoughCoinDlg", canvas);
		Btn("notEnoughGetFreeBtn", notEnoughCoinDlg.transform, freeCoin.HandleGetFreeInNotEnoughBtn, -150f, -100f);
		Btn("notEnoughGetCoinBtn", notEnoughCoinDlg.transform, freeCoin.HandleGetCoinInNotEnough, 150f, -100f);
		Btn("closeNotEnoughBtn", notEnoughCoinDlg.transform, freeCoin.HandleCloseNotEnoughCoinBtn, 250f, 200f);
		GameObject congraDlg = Make.Dialog("congraDlg", canvas);
		Btn("closeCongraBtn", congraDlg.transform, freeCoin.HandleCloseCongraBtn, 250f, 200f);

		// The buttons above were bound to freeCoin's handlers before these fields were set.
		// Setting them here, before Build returns, means no click can come in between.
		freeCoin.shopController = shop;
		freeCoin.cartController = cartController;
		freeCoin.shopDlg = shopDlg;
		freeCoin.getFreeCoinDlg = getFreeCoinDlg;
		freeCoin.getCoinDlg = getCoinDlg;
		freeCoin.notEnoughCoinDlg = notEnoughCoinDlg;
		freeCoin.congraDlg = congraDlg;
		return shop;
	}
}
