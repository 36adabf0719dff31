using UnityEngine;
using cookiestar.models;

namespace cookiestar
{
	/// <summary>
	/// Keeps the Cart's four counts in PlayerPrefs as key + "coin", "spider", "popcorn", "cookie".
	/// </summary>
	public class DataUtil
	{
		/// <summary>
		/// A missing count reads as 0, so a new player gets an empty cart.
		/// </summary>
		public static Cart LoadCartFromPlayerPref(string key)
		{
			return new Cart(PlayerPrefs.GetInt(key + "coin", 0), PlayerPrefs.GetInt(key + "spider", 0),
				PlayerPrefs.GetInt(key + "popcorn", 0), PlayerPrefs.GetInt(key + "cookie", 0));
		}

		public static void SaveCartToPlayerPref(string key, Cart cart)
		{
			PlayerPrefs.SetInt(key + "coin", cart.coin);
			PlayerPrefs.SetInt(key + "spider", cart.spider);
			PlayerPrefs.SetInt(key + "popcorn", cart.popcorn);
			PlayerPrefs.SetInt(key + "cookie", cart.cookie);
			PlayerPrefs.Save();
		}
	}
}
