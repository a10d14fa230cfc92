namespace PriveLio.Store {
	//
	// The store's view of the player.
	//
	public static class UncleBill {
		// The player owns something lasting (a set, all packages, the ad-free item).
		public static bool IsRich {
			get { return Wallet.hasNonConsumable; }
		}
	}
}
