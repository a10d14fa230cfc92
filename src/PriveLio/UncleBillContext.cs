using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace PriveLio {
	//
	// The item catalogue: what a wallet can hold (a negative count is infinite, consumables start
	// with their count) and what the store sells, read from the shipped catalogue file.
	//
	[Serializable]
	public class UncleBillContext {
		public List<InventoryItem>			inventoryItems	= new List<InventoryItem>();
		public List<ShopItem>				shopItems		= new List<ShopItem>();
		public PlatformContext.StoreType	storeType;

		public InventoryItem GetInventoryItemByID(string id) {
			return this.inventoryItems.Find(item => item.id == id);
		}

		public ShopItem GetShopItemByID(string id) {
			return this.shopItems.Find(item => item.id == id);
		}

		public static UncleBillContext Load(string path, PlatformContext.StoreType storeType) {
			TextAsset asset = Resources.Load<TextAsset>(path);
			if(asset == null) {
				Debug.LogError("UncleBillContext : catalogue not found " + path);
				return null;
			}
			UncleBillContext cntx = JsonConvert.DeserializeObject<UncleBillContext>(asset.text);
			cntx.storeType = storeType;
			return cntx;
		}
	}
}
