/*
 * Keeps the player's coin balance and item counts and persists them either to PlayerPrefs as JSON
 * or to PlaytomicCloud. The static Wallet forwards every call to one WalletInstance held in
 * current, returning null, 0, false or an empty string when none is set. A WalletInstance starts
 * with entries for the consumable item definitions from its context, and Load or LoadFromPlaytomic
 * must run before reads, or they log errors but still return. Gains, uses and refunds raise
 * Wallet's static events and report to DWATTHelper, where "iap" logs a purchase and "restore"
 * skips gain logging. Both stores hold items as one flat list alternating id and count.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PriveLio {
	//
	// 아이템 하나의 어떠한 정보를 저장
	//	- id
	//	- name
	//	- count : (-1) 은 무한 뜻. 삭제나 마찬가지		
	//
	[Serializable]
	public class InventoryItem {
		public string	id;
		public string	name;
		public int		count;
		public bool		consumable;		// 소모용 item

		public bool		hidden;			// 숨기기

		/// <summary>
		/// Defaults to hidden, unlike the id constructor below, which leaves hidden false for an
		/// unknown id.
		/// </summary>
		public InventoryItem() {
			this.id			= string.Empty;
			this.name		= string.Empty;
			this.count		= 0;
			this.consumable	= false;
			this.hidden		= true;
		}

		/// <summary>
		/// Copies the definition registered in Context.UncleBill; an unknown id keeps only the id,
		/// with a null name and count 0. A negative definition count becomes Int32.MaxValue.
		/// </summary>
		public InventoryItem(string _id) {
			InventoryItem item = Context.UncleBill.GetInventoryItemByID(_id);

			if(item == null) {
				this.id = _id;
			}
			else {
				this.id			= item.id;
				this.name		= item.name;
				this.consumable	= item.consumable;
				this.count		= item.count;
				this.hidden		= item.hidden;
				if(item.count < 0)
					this.count = Int32.MaxValue;
				else
					this.count = item.count;
			}
		}

		/// <summary>
		/// Two representations of infinity: Int32.MaxValue from the constructor, or a negative
		/// count such as -1 read back from storage.
		/// </summary>
		public bool IsInfinite {
			get {
				return this.count == int.MaxValue || this.count < 0;
			}
		}
	}

	//
	// 구입할 가격
	//	- 물품의 id 와 가격 들이 담긴 string
	//
	[Serializable]
	public class Price {
		public string			name;				// 메뉴에 보여지는 임시의 이름
            
		public string			priceID;			// iTunes connect 에서 생성된 Product ID
	}

	// 
	// 게임 혹은 유저의 상점 중 
	//
	public static class Wallet {
		private static WalletInstance _current			= null;
		
		public static event Action< InventoryItem, int >	itemChangedCallback;		// 아이템 변동 이벤트, int 는 추가된 아이템의 수를 리턴
		public static event Action<int>						coinCallback;				// 가변된 코인의 수를 받아옴
		public static event Action							loadingDoneCallback;		// 상점 로딩완료

		/// <summary>
		/// The getter logs an error when no wallet is set, so every forwarding call without a
		/// wallet logs before returning its default. The setter saves a loaded previous wallet to
		/// PlayerPrefs before replacing it.
		/// </summary>
		public static WalletInstance current {
			get {
				if(_current == null) {
					Debug.LogError("Wallet.current is null");					
				}
				return _current;
			}
			set {
				if(_current != null && _current.loaded) {
					_current.Save();
				}
				_current = value;
			}
		}

		/// <summary>
		/// Checks without the error log of current.
		/// </summary>
		public static bool IsValid() {
			return _current != null && _current.loaded;
		}
		
		/// <summary>
		/// Events fire only when a wallet is set and someone is subscribed.
		/// </summary>
		public static void FireItemChangedEvent(InventoryItem item, int count) {
			if(_current != null && itemChangedCallback != null) {
				itemChangedCallback(item, count);
            }
		}

		public static void FireCoinEvent(int earned) {
			if(_current != null && coinCallback != null) {
				coinCallback(earned);
			}
		}

		public static void FireLoadingDoneEvent() {
			if(_current != null && loadingDoneCallback != null) {
				loadingDoneCallback();
			}
		}

		// save
		public static bool Save() {
			if(current != null) {
				return current.Save();
			}
			return false;
		}
		
		// get
		public static InventoryItem Get(string id) {
			if(current != null) {
				return current.Get(id);
			}
			return null;
		}
		
		public static int GetItemCount(string id) {
			if(current != null) {
				return current.GetItemCount(id);
			}
			return 0;
		}
		
		// gain
		public static void GainGameMoney(int earned, string where = null) {
			if(current != null) {
				current.GainGameMoney(earned, where);
			}
		}
		
		public static void Gain(ShopItem newItem, string where = null) {
			if(current != null) {
				current.Gain(newItem, where);
			}
		}
		
		public static void Gain(string inventoryItemId, int count, string where = null) {
			if(current != null) {
				current.Gain(inventoryItemId, count, where);
			}
		}
		
		// use
		public static bool Use(string id, int count = 1, string where = null) {
			if(current != null) {
				return current.Use(id, count, where);
			}
			return false;
		}
		
		// refund
		public static void Refund(ShopItem newItem) {
			if(current != null) {
				current.Refund(newItem);
			}
		}
		
		/// <summary>
		/// Returns the instance's own list, so changes made through it change the wallet.
		/// </summary>
		public static List<InventoryItem> inventory {
			get {
				if(current != null) {
					return current.inventory;
				}
				return null;
			}
		}
		
		public static int balance {
			get {
				if(current != null) {
					return current.balance;
				}
				return 0;
			}
		}
		
		public static string balanceString {
			get {
				if(current != null) {
					return current.balanceString;
				}
				return string.Empty;
			}
		}
		
		public static bool hasNonConsumable {
			get {
				if(current != null) {
					return current.hasNonConsumable;
				}
				return false;
			}
		}
	}

	public class WalletInstance {
		UncleBillContext			_cntx;
		List<InventoryItem>			_items		= new List<InventoryItem>();
		int							_balance;
		bool						_loaded;

		/// <summary>
		/// Only consumable definitions are seeded, each with its definition count as a starting
		/// count; other items appear only when gained or loaded.
		/// </summary>
		public WalletInstance(UncleBillContext cntx) {
			this._cntx		= cntx;
			this._loaded	= false;
			foreach(InventoryItem item in this._cntx.inventoryItems) {
				if(item.consumable) {
					this._items.Add(new InventoryItem(item.id));
				}
			}
		}

		public bool		loaded {
			get {
				return this._loaded;
			}
		}

		public List<InventoryItem>	inventory {
			get {
				if(_loaded == false) {
					Debug.LogError("Accessing Unloaded Wallet");					
				}
				return this._items;
			}
		}

		public int		balance {
			get {
				if(_loaded == false) {
					Debug.LogError("Accessing Unloaded Wallet");					
				}			
				return this._balance;
			}
		}

		public string	balanceString {
			get {
				if(_loaded == false) {
					Debug.LogError("Accessing Unloaded Wallet");					
				}				
				// N0 groups thousands by the current culture, e.g. 1234567 becomes "1,234,567"
				// under an English culture.
				return String.Format("{0:N0}", this.balance);
			}
		}

		/// <summary>
		/// Reads pairs from the flat list: ["a", 3, "b", -1] sets a to 3 and b to -1, which
		/// IsInfinite treats as infinite. Unknown ids are skipped with a warning, and seeded
		/// entries missing from the list keep their seeded counts. Each item event carries the
		/// absolute stored count, not a delta, and loading-done fires even when the list is null.
		/// </summary>
		void loadInternal(int newBalance, ArrayList newInventory) {
			this._balance = newBalance;
			if(newInventory != null) {
				for(int i = 0; i < newInventory.Count; i += 2) {
					string itemId	= newInventory[i] as string;
					// Convert.ToInt32 accepts whichever numeric type the stored value arrives as.
					int itemCount	= Convert.ToInt32(newInventory[i+1]);
					InventoryItem item	= this.Get(itemId);
					
					if(item == null) {
						InventoryItem dbItem = _cntx.GetInventoryItemByID(itemId);
						if(dbItem != null) {
							item = new InventoryItem(itemId);
							this._items.Add(item);
						}
						else {
							Debug.LogWarning("Wallet.Load ItemID Not Found : " + itemId);							
							continue;
						}
					}
					item.count = itemCount;
					Wallet.FireItemChangedEvent(item, itemCount);
				}
			}
			else {
				Debug.LogWarning("Error loading wallet_inventory");
			}

			Wallet.FireLoadingDoneEvent();
		}

		public bool Load() {
			// Set before loadInternal so its Get calls do not log; Load therefore always returns
			// true. A missing balance key reads as 0.
			this._loaded = true;
			int newBalance				= PlayerPrefs.GetInt("wallet_balance");
			string walletInventoryJson	= PlayerPrefs.GetString("wallet_inventory");
			ArrayList newInventory		= MiniJsonExtensions.arrayListFromJson(walletInventoryJson);
			this.loadInternal(newBalance, newInventory);
			return this._loaded;
		}

		// playtomic으로부터 wallet 정보를 가져옴
		public void LoadFromPlaytomic() {
			// Same steps as Load, but reads the cloud values; the stored inventory must already be
			// an ArrayList or it is treated as missing.
			PriveLio.Diagnostics.Debugger.Assert(PlaytomicCloud.IsLoaded);
			int newBalance	= PlaytomicCloud.IntForKey("wallet_balance");

			ArrayList newInventory = PlaytomicCloud.ObjectForKey("wallet_inventory") as ArrayList;
			this._loaded = true;
			this.loadInternal(newBalance, newInventory);
		}

		// playtomic으로 wallet 정보를 저장
		public void SaveToPlaytomic() {
			PriveLio.Diagnostics.Debugger.Assert(PlaytomicCloud.IsLoaded);
			PriveLio.Diagnostics.Debugger.Assert(this._loaded);
			if(this._loaded == false) {
				Debug.LogError("Can't Save non initialized Wallet");
				return;
			}
			// Same id/count layout as Save, so either loader can read it.
			ArrayList items = new ArrayList();
			foreach(InventoryItem item in this._items) {
				items.Add(item.id);
				items.Add(item.count);
			}

			PlaytomicCloud.SetInt("wallet_balance", this._balance);
			PlaytomicCloud.SetObject("wallet_inventory", items);				
		}

		// 정보를 저장
		public bool Save() {
			if(this._loaded == false) {
				Debug.LogError("Can't Save non initialized Wallet");				
				return false;
			}
			ArrayList items = new ArrayList();
			foreach(InventoryItem item in this._items) {
				items.Add(item.id);
				items.Add(item.count);
			}

			PlayerPrefs.SetInt("wallet_balance", this._balance);
			string json = MiniJSON.jsonEncode(items);
			PlayerPrefs.SetString("wallet_inventory", json);
			// Flushes PlayerPrefs to disk after both keys are written.
			PlayerPrefs.Save();
			return true;
		}

		// get
		public InventoryItem	Get(string id) {
			if(this._loaded == false) {
				Debug.LogError("Accessing Unloaded Wallet");				
			}
			
			// Linear search returning the first entry with a matching id, or null.
			return this._items.Find(delegate(InventoryItem item) {
				return item.id == id;
			});
		}
		
		public int				GetItemCount(string id) {
			if(this._loaded == false) {
				Debug.LogError("Accessing Unloaded Wallet");				
			}
			
			InventoryItem item = this._items.Find(delegate(InventoryItem item2) {
				return item2.id == id;
			});
			
			if(item == null) {
				return 0;
			}
			// Infinite items return Int32.MaxValue or their negative count.
			return item.count;
		}
		
		// gain
		public void GainGameMoney(int earned, string where) {
			if(this._loaded == false) {
				Debug.LogError("Accessing Unloaded Wallet");								
			}
			this._balance += earned;
			Wallet.FireCoinEvent(earned);
			
			if(earned > 0) {
				if(where == "iap") {
					DWATTHelper.logItemBuy("coin", earned, this._balance, where);
				}
				else if(where != "restore") {
					DWATTHelper.logItemEarn("coin", earned, this._balance, where);
				}
			}
			else if(earned < 0) {
				DWATTHelper.logItemUse("coin", -earned, this._balance, where);
			}
		}
		
		public void Gain(ShopItem newItem, string where) {
			if(this._loaded == false) {
				Debug.LogError("Accessing Unloaded Wallet");								
			}
			Debug.Log("wallet.Gain : " + newItem.id);
			InventoryItem item = null;			
			// Each reward package is applied in turn, so a shop item can grant several items and
			// coins at once.
			foreach(ShopItem.Package pkg in newItem.rewards) {
				if(!pkg.IsCoin)
				{				
					item = pkg.GetItem();
					if(item == null) {
						item = new InventoryItem(pkg.itemId);
						this._items.Add(item);
					}
					
					// An infinite package replaces the count outright, while a finite one adds to
					// it unless the item is already infinite: 2 held plus a 3 package gives 5.
					if(pkg.IsInfinite) {
						item.count = pkg.count;
					}
					else if(item.IsInfinite == false) {
						item.count += pkg.count;
					}
					Wallet.FireItemChangedEvent(item, pkg.count);
					
					if(where == "iap") {
						DWATTHelper.logItemBuy(item.id, pkg.count, item.count, where);
					}
					else if(where != "restore") {
						DWATTHelper.logItemEarn(item.id, pkg.count, item.count, where);
					}
				}
				else
				{
					this._balance += pkg.count;
					Wallet.FireCoinEvent(pkg.count);
					PriveLio.Diagnostics.Debugger.Assert(pkg.count > 0);
					if(where == "iap") {
						DWATTHelper.logItemBuy("coin", pkg.count, this._balance, where);
				}
				else if(where != "restore") {
						DWATTHelper.logItemEarn("coin", pkg.count, this._balance, where);
					}
				}
			}
		}
		
		/// <summary>
		/// Reverses Gain without analytics logging. Items not held are skipped, finite counts and
		/// the balance are clamped at 0 (2 held minus a 3 package gives 0), and an infinite package
		/// restores the definition count. Events still report the full package amount as negative.
		/// </summary>
		public void Refund(ShopItem newItem) {
			if(this._loaded == false) {
				Debug.LogError("Accessing Unloaded Wallet");								
			}
			Debug.Log("wallet.Refund : " + newItem.id);
			InventoryItem item = null;
			foreach(ShopItem.Package pkg in newItem.rewards) {
				if(pkg.IsCoin == false) {
					item = pkg.GetItem();
					if(item == null) {
						continue;
					}
					
					if(pkg.IsInfinite) {
						InventoryItem itemInDb = this._cntx.GetInventoryItemByID(pkg.itemId);
						if(itemInDb != null) {
							item.count = itemInDb.count;
						}
					}
					else if(item.IsInfinite == false) {
						item.count = Mathf.Max(item.count - pkg.count, 0);
					}
					Wallet.FireItemChangedEvent(item, -pkg.count);
				}
				else
				{
					this._balance = Mathf.Max(this._balance - pkg.count, 0);
					Wallet.FireCoinEvent(-pkg.count);
				}
			}
		}
		
		public void Gain(string inventoryItemId, int count, string where) {
			if(this._loaded == false) {
				Debug.LogError("Accessing Unloaded Wallet");
			}
			Debug.Log("wallet.Gain : " + inventoryItemId + "  count:"+ count);
			InventoryItem item = Get(inventoryItemId);
			if(item == null) {
				item = new InventoryItem(inventoryItemId);
				this._items.Add(item);
			}
			
			// An infinite item keeps its count, yet the event and log below still report the
			// gained amount.
			if(item.IsInfinite == false) {
				item.count += count;
			}
			Wallet.FireItemChangedEvent(item, count);

			if(where == "iap") {
				DWATTHelper.logItemBuy(item.id, count, item.count, where);
			}
			else if(where != "restore") {
				DWATTHelper.logItemEarn(item.id, count, item.count, where);
			}
		}

		/// <summary>
		/// Returns false for an unknown id (with an error log) or a count of exactly 0. Infinite
		/// items return true unchanged and raise no event. Otherwise the count is reduced and
		/// clamped at 0: using 3 with 2 held leaves 0 and returns true. The event and log report
		/// the requested amount.
		/// </summary>
		public bool Use(string id, int count, string where) {
			if(this._loaded == false) {
				Debug.LogError("Accessing Unloaded Wallet");				
			}
			InventoryItem item = Get(id);
			if(item == null) {
				Debug.LogError("Wallet Error : Use of non-existing item [" + id + "]");
				return false;
			}

			// Runs before the infinity check; a negative count counts as infinite and passes.
			if(item.count == 0) {
				return false;
			}
			
			if(item.IsInfinite) {
				return true;
			}
			
			item.count -= count;
			item.count = Mathf.Max(0, item.count);
			Wallet.FireItemChangedEvent(item, -count);
			DWATTHelper.logItemUse(item.id, count, item.count, where);
			return true;
		}

		/// <summary>
		/// Counts only non-consumable items with a positive count or an infinite one, whether
		/// stored as Int32.MaxValue or as a negative count.
		/// </summary>
		public bool hasNonConsumable {
			get {
				foreach(InventoryItem item in _items) {
					if(item.consumable == false && (item.count > 0 || item.IsInfinite)) {
						return true;
					}
				}
				return false;
			}
		}		
	}
}
