/*
 * Serializable record of four counts. The parameterless constructor zeroes all four; the other
 * stores the values exactly as given.
 */
using System;
using UnityEngine;

namespace cookiestar.models {
	[System.Serializable]
	public class Cart
	{
        public int coin;
        public int spider;
        public int popcorn;
        public int cookie;

		public Cart()
		{
            coin = 0;
            spider = 0;
            popcorn = 0;
            cookie = 0;
		}

        public Cart(int coin, int spider, int popcorn, int cookie)
		{
            this.coin = coin;
            this.spider = spider;
            this.popcorn = popcorn;
            this.cookie = cookie;
		}
	}
}
