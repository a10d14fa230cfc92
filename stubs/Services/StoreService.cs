// Stand-in for the platform billing service. No purchase is ever paid here: ProcessBuyItem answers
// unpaid, unless a test has called PayNextPurchase, and then the one next purchase is paid and the
// shop item's rewards go into the wallet, which is saved.
using System;
using UnityEngine;

namespace PriveLio
{
    public static class StoreService
    {
        static bool payNext;

        /// <summary>For tests only: the next ProcessBuyItem is paid.</summary>
        public static void PayNextPurchase()
        {
            payNext = true;
        }

        public static void ProcessBuyItem(ShopItem shopItem, Action<bool> callback)
        {
            bool paid = payNext && shopItem != null;
            payNext = false;
            Debug.Log("StoreService buy " + (shopItem == null ? "(none)" : shopItem.id) + (paid ? " : paid" : " : not paid"));
            if (paid)
            {
                Wallet.Gain(shopItem, "iap");
                Wallet.Save();
            }
            if (callback != null)
                callback(paid);
        }
    }
}
