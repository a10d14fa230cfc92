// Stand-in for the framework's ad manager (the MonoBehaviour behind PriveLio.Context.BADManager):
// the called members only. No ad network can be reached here, so no ad is ever available or
// shown and no impression is counted; ShowAd still calls back (with false) so the game goes on.
using System;
using UnityEngine;

namespace PriveLio.Promotion
{
    public class AdManager : MonoBehaviour
    {
        /// <summary>Raised when an ad opens; never, here.</summary>
        public event Action OnAdOpened;

        public int TotalImpressionCount
        {
            get { return 0; }
        }

        public void StartAdManager()
        {
            Debug.Log("AdManager start");
        }

        public void DestroyAdManager()
        {
            Debug.Log("AdManager destroy");
        }

        public bool IsPossibleToShowAd(string zone)
        {
            return false;
        }

        public void ShowAd(string zone, bool force, Action<bool> callback)
        {
            Debug.Log("AdManager ShowAd " + zone + " : no ad");
            if (callback != null)
                callback(false);
        }
    }
}
