// Stand-in for the framework's promotion server (gift schedules): the called members only. The
// server has no schedule of its own; only a test's own call to ScheduleForTest puts a gift plan
// on it. LoadSchedules answers at once; a plan's DeliverGift gives its shop items' rewards into
// the wallet, once.
using System;
using UnityEngine;

namespace PriveLio
{
    public static class PromotionPlanner
    {
        /// <summary>One gift of a plan: a shop item id of the item catalogue.</summary>
        public class Item
        {
            public string item;
        }

        public class Plan
        {
            public Item[] items = new Item[0];
            public string text = string.Empty;
            internal bool delivered;

            public void DeliverGift()
            {
                if (delivered)
                    return;
                delivered = true;
                foreach (Item gift in items)
                {
                    ShopItem shopItem = Context.UncleBill.GetShopItemByID(gift.item);
                    if (shopItem == null)
                    {
                        Debug.LogWarning("PromotionPlanner gift not in the catalogue : " + gift.item);
                        continue;
                    }
                    Wallet.Gain(shopItem, "gift");
                }
                Wallet.Save();
            }
        }

        static Plan scheduled;
        static bool loaded;

        /// <summary>The scheduled gift not yet delivered, once the schedules are loaded; else null.</summary>
        public static Plan CurrentGift
        {
            get { return loaded && scheduled != null && !scheduled.delivered ? scheduled : null; }
        }

        public static void LoadSchedules(Action<bool> callback)
        {
            loaded = true;
            if (callback != null)
                callback(true);
        }

        /// <summary>For tests only: the server's schedule holds this gift plan (null: none).</summary>
        public static void ScheduleForTest(Plan plan)
        {
            scheduled = plan;
            loaded = false;
        }
    }
}
