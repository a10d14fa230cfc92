using System;
using System.Collections.Generic;
using System.Globalization;

namespace PriveLio {
	//
	// One thing the store sells: its id (the store's product id), its price and what it gives.
	//
	[Serializable]
	public class ShopItem {
		//
		// One reward: count of an inventory item, or coins when itemId is "coin".
		// A negative count makes the item infinite.
		//
		[Serializable]
		public class Package {
			public string	itemId;
			public int		count;

			public bool IsCoin {
				get { return this.itemId == "coin"; }
			}

			public bool IsInfinite {
				get { return this.count < 0; }
			}

			// The current wallet's entry for this item, or null when it holds none.
			public InventoryItem GetItem() {
				return Wallet.Get(this.itemId);
			}
		}

		public string			id;
		public float			price;			// in US dollars
		public List<Package>	rewards		= new List<Package>();

		// The price as the store shows it, e.g. "$0.99".
		public string GetPrice() {
			return "$" + this.price.ToString("0.00", CultureInfo.InvariantCulture);
		}
	}
}
