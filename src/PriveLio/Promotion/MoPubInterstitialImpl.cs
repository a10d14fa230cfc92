/*
 * Wraps one MoPub interstitial ad unit on Android, tracks its load and show in a status field, and
 * reports results through admanagerCallback. The constructor subscribes to MoPubManager's
 * interstitial events and starts the SDK if it is not yet running. Either the SDK-ready event or
 * the first Load runs Initialize. Load requests an ad, and the loaded and failed events report to
 * the load callback. Show pauses audio and displays the ad, and the shown and dismissed events
 * then report delay, clicks and closing on the main thread. Each dismissal loads again, and each
 * failure retries after 30 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using PriveLio.Diagnostics;

namespace PriveLio.Promotion {
	public class MoPubInterstitialImpl : Interstitial
	{
		/// <summary>
		/// Serves both as the ad unit id that the event handlers compare against and as the key
		/// passed to InitializeSdk.
		/// </summary>
		private string interstitialKey;

		private string networkInConfig = null;
		private string adNetwork = null;
		private string networkAdapterName = null;
		/// <summary>
		/// Holds the realtime clock at Show, so the shown event can log how long the ad took to
		/// appear.
		/// </summary>
		private float showInvokeTime = 0;
		private string targetZone;

		/// <summary>
		/// Holds the AudioListener.pause value from before Show, which is restored on dismissal.
		/// </summary>
		private bool alBak;
		/// <summary>
		/// Cleared on each load and set by a click, so OnAdClosed learns whether this showing was
		/// clicked.
		/// </summary>
		private bool didClicked = false;
		private Interstitial.Status status;

		public MoPubInterstitialImpl(string key) {
			this.interstitialKey	= key;
			this.networkInConfig	= "mopub";
			this.adNetwork	= "mopub";
			this.networkAdapterName = "mopub";

			MoPubManager.OnSdkInitializedEvent += OnSdkInitializedEvent;
			MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
			MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailedEvent;
			MoPubManager.OnInterstitialShownEvent += OnInterstitialShownEvent;
			MoPubManager.OnInterstitialClickedEvent += OnInterstitialClickedEvent;
			MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissedEvent;
			MoPubManager.OnInterstitialExpiredEvent += OnInterstitialExpiredEvent;

			// Every instance checks this flag, so the SDK is asked to initialize only while it
			// reports not initialized.
			if (false == MoPubAndroid.IsSdkInitialized) {
				MoPubAndroid.InitializeSdk(interstitialKey);
			}

		}


		public override void Initialize() {
			Debugger.Log("MoPubInterstitialImpl] Initialize()");
			MoPubAndroid.LoadInterstitialPluginsForAdUnits(new string[] { interstitialKey });
			this.status = Status.Init;
		}

		public override bool IsLoadedImpl() {
			Debugger.Log("MoPubInterstitialImpl] Interstitial.IsLoadableImpl() : " + this.status);
			return (status == Status.Loaded);
		}

		/// <summary>
		/// Accepts Init and any status whose enum value lies below it.
		/// </summary>
		public override bool IsLoadableImpl() {
			return this.status <= Status.Init;
		}
	
		/// <summary>
		/// Only resets the status; the native ad is not released.
		/// </summary>
		public override void Destroy(){
			Debugger.Log("MoPubInterstitialImpl] Destory()");
			this.status = Status.Init;
		}

		/// <summary>
		/// From None, Load runs Initialize itself instead of refusing. Any other status must pass
		/// the base class's IsLoadable check.
		/// </summary>
		public override void Load(Action<bool> adManagerLoadCallback = null) {
			if (this.status == Status.None) {
				this.Initialize();
			} else if(false == IsLoadable) {
				Debugger.Log("MoPubInterstitialImpl] Load(). Not loadable status : " + this.status);
				return;
			}
			
			this.status = Status.Loading;
			if(null != adManagerLoadCallback)
			   admanagerCallback.OnAdLoad = adManagerLoadCallback;
			MoPubAndroid.RequestInterstitialAd (this.interstitialKey);
		}

		public override void Show(string zone, Action adManagerShownCallback, Action<bool> adManagerCloseCallback) {

			Debugger.Assert(IsLoadedImpl(), "MoPubInterstitialImpl] Show() : mopub instance is not loaded");
			Debugger.Log(this.GetType().Name + "] Interstitial.Show");

			// The callbacks are stored before the loaded check, so the not-loaded path can still
			// report closing.
			this.admanagerCallback.OnAdShown = adManagerShownCallback;
			this.admanagerCallback.OnAdClosed = adManagerCloseCallback;

			if(false == IsLoadedImpl())
			{
				Debugger.Log ("MoPubInterstitialImpl] Interstitial.Show(). MoPub instance is not loaded");

				// The failure is delivered on the next frame, never inside the Show call itself.
				TaskManager.DoNextFrame(delegate() {
					if(null != this.admanagerCallback.OnAdClosed)
						this.admanagerCallback.OnAdClosed(false);
				});

				return;
			}

			alBak = AudioListener.pause;
			AudioListener.pause = true;
			showInvokeTime = Time.realtimeSinceStartup;
			targetZone = zone;
			status = Status.Show;
			MoPubAndroid.ShowInterstitialAd (interstitialKey);
		}

		/// <summary>
		/// Initializes only while still None, so an earlier Load or Initialize is not repeated.
		/// </summary>
		private void OnSdkInitializedEvent(string adUnitId) {
			Debug.Log("MoPubInterstitialImpl] OnSdkInitiailzedEvent");
			if (Status.None == this.status) {
				this.Initialize();
			}
		}

		private void OnInterstitialLoadedEvent(string adUnitId) {
			if(adUnitId != interstitialKey) return;

			status = Interstitial.Status.Loaded;
			// Each newly loaded ad starts unclicked.
			didClicked = false;
			Platform.SafeCallback(this.admanagerCallback.OnAdLoad, true);
			Debug.Log("MoPubInterstitialImpl] OnInterstitialLoadedEvent : " + this.status);
		}

		private void OnInterstitialFailedEvent(string adUnitId, string errorCode) {
			if(adUnitId != interstitialKey) return;
			this.status = Interstitial.Status.Init;
			// Destroy sets Init again and releases nothing.
			this.Destroy();
			
			Platform.SafeCallback(this.admanagerCallback.OnAdLoad, false);
			Debug.Log("MoPubInterstitialImpl] OnInterstitialFailedEvent");
			
			// The retry calls Load with no callback, which keeps the stored OnAdLoad, so the
			// original caller also hears the retry's result.
			TaskManager.DoSecondsAfter(delegate() {
				this.status = Interstitial.Status.Init;
				this.Load();
			}, 30f);

		}

		/// <summary>
		/// On the main thread, this logs the impression as success or fail by click, sends an
		/// AppsFlyer click event if clicked, restores audio, reports OnAdClosed(didClicked) and
		/// loads again. Status is set to Init first so that Load is not refused.
		/// </summary>
		private void OnInterstitialDismissedEvent(string adUnitId) {
			if(adUnitId != interstitialKey) return;
			Debug.Log("MoPubInterstitialImpl] OnInterstitialDismissedEvent");
			TaskManager.ExecuteOnMainThread(delegate() {
				DWATTHelper.logEvent ("impression_v3", (didClicked)?"success":"fail", this.targetZone, networkAdapterName, AdType);
				if (didClicked) {
					string eventName = "af_ad_clicked";
					Dictionary<string, string> eventValues = new Dictionary<string, string>();
					eventValues.Add("af_ad_type",  "interstitial" );
					eventValues.Add("af_ad_network",  networkAdapterName );
					eventValues.Add("af_ad_zone",  targetZone );
					AppsFlyer.trackRichEvent (eventName, eventValues);
				}
				this.status = Interstitial.Status.Init;
				AudioListener.pause = alBak;		
				
				if(null != this.admanagerCallback.OnAdClosed)
					this.admanagerCallback.OnAdClosed(didClicked);

				this.Load();
			});
		}

		/// <summary>
		/// Not filtered by unit and changes no status; it is only logged.
		/// </summary>
		private void OnInterstitialExpiredEvent(string adUnitId) {
			Debug.Log("MoPubInterstitialImpl] OnInterstitialExpiredEvent");
		}

		private void OnInterstitialShownEvent(string adUnitId) {
			if(adUnitId != interstitialKey) return;
			Debug.Log("MoPubInterstitialImpl] OnInterstitialShownEvent");
			TaskManager.ExecuteOnMainThread(delegate() {
				// The delay is measured from Show, for example Show at 100.0 s and this event at
				// 101.5 s logs 1.5.
				DWATTHelper.logEvent ("impression_v3", "delay", this.targetZone, networkAdapterName, AdType, Time.realtimeSinceStartup - showInvokeTime);
				AudioListener.pause = true;

				if(null != this.admanagerCallback.OnAdShown)
					this.admanagerCallback.OnAdShown();

			});
		}

		private void OnInterstitialClickedEvent(string adUnitId) {
			if(adUnitId != interstitialKey) return;
			Debug.Log("MoPubInterstitialImpl] OnInterstitialClickedEvent");
			// Only flags the click; it is reported when the ad is dismissed.
			didClicked = true;
		}
	}
}
