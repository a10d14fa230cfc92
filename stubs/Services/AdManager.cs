// Stand-in for the framework's ad manager (the MonoBehaviour behind PriveLio.Context.BADManager):
// the called members only. No ad network can be reached here: while started and not destroyed it
// shows a blank ad whenever asked (a log line), counting the impression, raising OnAdOpened and
// calling back true; otherwise it has no ad and calls back false, so the game goes on.
using System;
using UnityEngine;

namespace PriveLio.Promotion
{
    public class AdManager : MonoBehaviour
    {
        /// <summary>Raised when an ad opens.</summary>
        public event Action OnAdOpened;

        bool started;

        public int TotalImpressionCount { get; private set; }

        public void StartAdManager()
        {
            started = true;
            Debug.Log("AdManager start");
        }

        public void DestroyAdManager()
        {
            started = false;
            Debug.Log("AdManager destroy");
        }

        public bool IsPossibleToShowAd(string zone)
        {
            return started;
        }

        public void ShowAd(string zone, bool force, Action<bool> callback)
        {
            if (started)
            {
                TotalImpressionCount++;
                Debug.Log("AdManager ShowAd " + zone + " : a blank ad, impression " + TotalImpressionCount);
                if (OnAdOpened != null)
                    OnAdOpened();
            }
            else
            {
                Debug.Log("AdManager ShowAd " + zone + " : no ad");
            }
            if (callback != null)
                callback(started);
        }
    }
}
