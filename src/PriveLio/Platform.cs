using System;
using UnityEngine;

namespace PriveLio {
	//
	// The game's framework start-up and helpers.
	//
	public static partial class Platform {
		public const string SettingsFile	= "settings";		// Resources/settings.json
		public const string CatalogueFile	= "items";			// Resources/items.json

		// Reads the app settings (the company name among them, as Unity's player settings give it)
		// and the item catalogue, then sets and loads the player's wallet.
		public static void Init() {
			Context.BMPlatform	= PlatformContext.Load(SettingsFile);
			Application.companyName	= Context.BMPlatform.companyName;
			Context.UncleBill	= UncleBillContext.Load(CatalogueFile, Context.BMPlatform.storeType);
			Wallet.current		= new WalletInstance(Context.UncleBill);
			Wallet.current.Load();
		}

		// Where the player left the app last (an ad click, a page opened); kept for when the app comes back.
		public static string RecoverPoint { get; private set; }

		public static void SetRecoverPoint(string point) {
			RecoverPoint = point;
		}

		// Calls callback when there is one; what it throws is logged, not passed on.
		public static void SafeCallback(Action callback) {
			if(callback == null) {
				return;
			}
			try {
				callback();
			}
			catch(Exception e) {
				Debug.LogException(e);
			}
		}
	}
}
