// Stand-in for the framework's promotion server (gift schedules): the called members only. The
// server's schedule for this player is the file gift.json in the data folder, when the user has
// written one (a plan: {"items":[{"item":"hint_5"}],"text":"A gift"}); without it there is no gift.
// LoadSchedules reads it at once; a plan's DeliverGift gives its shop items' rewards into the
// wallet, once, and the server then holds no gift for the player (the file goes).
using System;
using System.IO;
using Newtonsoft.Json;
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
                File.Delete(ScheduleFile);
            }
        }

        static string ScheduleFile
        {
            get { return Path.Combine(Application.persistentDataPath, "gift.json"); }
        }

        static Plan scheduled;

        /// <summary>The scheduled gift not yet delivered, once the schedules are loaded; else null.</summary>
        public static Plan CurrentGift
        {
            get { return scheduled != null && !scheduled.delivered ? scheduled : null; }
        }

        public static void LoadSchedules(Action<bool> callback)
        {
            scheduled = File.Exists(ScheduleFile) ? JsonConvert.DeserializeObject<Plan>(File.ReadAllText(ScheduleFile)) : null;
            if (callback != null)
                callback(true);
        }
    }
}
