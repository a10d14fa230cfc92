/*
 * Drives one MoPub banner on Android through a status field. Initialize loads the ad unit's
 * plugins and moves to Init. Load creates the banner at bottom center and moves to Loading. The
 * loaded and failed events then move it to Loaded or back to Init and pass the result to the
 * stored load callback. Show and Hide switch the native banner between Show and Loaded, and
 * Destroy drops it back to Init. Load and Reload act only in Init, so Initialize has to run first.
 */
#define LOG_ENABLE

using System;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using PriveLio.Diagnostics;

namespace PriveLio.Promotion {
	public class MoPubBannerImpl : Banner {
		/// <summary>
		/// None is the state before Initialize, Init means ready to load, Loading means waiting on
		/// the native load, Loaded means ready but hidden, and Show means on screen.
		/// </summary>
		protected enum Status {
			None,
			Init,
			Loading,
			Loaded,
			Show
		}
		private bool visible;
		private Status status;
		private string unitId = null;
		private string networkInConfig = null;
		private string networkAdapterName = null;

		/// <summary>
		/// Every instance hears every banner event raised by MoPubManager; each handler takes only
		/// those of its own unit.
		/// </summary>
		public MoPubBannerImpl(string unitId) {
			this.unitId	= unitId;
			this.networkInConfig = "mopub";
			this.networkAdapterName = "mopub";

			MoPubManager.OnAdLoadedEvent += OnAdLoadedEvent;
			MoPubManager.OnAdFailedEvent += OnAdFailedEvent;
			MoPubManager.OnAdClickedEvent += OnAdClickedEvent;
			MoPubManager.OnAdExpandedEvent += OnAdExpandedEvent;
			MoPubManager.OnAdCollapsedEvent += OnAdCollapsedEvent;
		}

		public MoPubBannerImpl(string network, bool bannerOnBottom, string unitId) {
			this.unitId	= unitId;
			this.networkInConfig = "mopub";
			MoPubManager.OnAdLoadedEvent += OnAdLoadedEvent;
			MoPubManager.OnAdFailedEvent += OnAdFailedEvent;
			MoPubManager.OnAdClickedEvent += OnAdClickedEvent;
			MoPubManager.OnAdExpandedEvent += OnAdExpandedEvent;
			MoPubManager.OnAdCollapsedEvent += OnAdCollapsedEvent;
		}

		/// <summary>
		/// Hide returns the status to Loaded, so a banner counts as visible only between Show and
		/// Hide.
		/// </summary>
		public  override bool IsVisibleImpl() {
			Debugger.Log("MoPubBannerImpl] IsVisibleImpl");
			return status == Status.Show;
		}

		/// <summary>
		/// Only Init is loadable, so a new instance still in None is refused, and so is one that is
		/// loading, loaded or shown.
		/// </summary>
		public override bool IsLoadableImpl() {
			Debugger.Log("MoPubBannerImpl] IsLoadableImpl");
			return this.status == Status.Init;
		}

		public  override bool IsLoadedImpl() {
			Debugger.Log("MoPubBannerImpl] IsLoadedImpl");
			return this.status == Status.Loaded;
		}
			

		/// <summary>
		/// The value is a constant 50, and the height that OnAdLoadedEvent receives is ignored.
		/// </summary>
		public override int GetBannerHeightInPixel()
		{
			return 50;
		}

		public override void Reload() {
			if(false == this.IsLoadableImpl()) {
				Debugger.Log("MoPubBannerImpl] Reload(). Banner instance is not loadable.");
				return;
			}
			MoPubAndroid.RefreshBanner(unitId);
		}

		public override void Initialize() {
			MoPubAndroid.LoadBannerPluginsForAdUnits(new string[] { unitId });
			this.status = Status.Init;
		}

		
		/// <summary>
		/// The callback replaces the stored one only when it is non-null, so a later Load without a
		/// callback keeps reporting to the previous one.
		/// </summary>
		public override void Load(Action<bool> callback = null) {
			if(false == IsLoadableImpl())
			{
				Debugger.Log("MoPubBannerImpl] Load(). Banner instance is not loadable.");
				return;
			}
			
			if(null != callback)
				admanagerCallback.OnAdLoad = callback;

			status = Status.Loading;
			MoPubAndroid.CreateBanner(unitId, MoPubBase.AdPosition.BottomCenter);
		}

		public override void Show () {
			Debugger.Log("MoPubBannerImpl] Show()");
			MoPubAndroid.ShowBanner (unitId, true);
			status = Status.Show;
		}

		public override void Hide ()
		{
			Debugger.Log("MoPubBannerImpl] Hide()");
			MoPubAndroid.ShowBanner (unitId, false);
			status = Status.Loaded;
		}

		public override void Destroy ()
		{
			Debugger.Log("MoPubBannerImpl] Destroy()");
			MoPubAndroid.DestroyBanner(unitId);

			status = Status.Init;
		}

		/// <summary>
		/// Status becomes Loaded before the callback runs, so the callback already sees
		/// IsLoadedImpl as true.
		/// </summary>
		private void OnAdLoadedEvent(string adUnitId, float height) {
			if(adUnitId != unitId) return;
			this.status = Status.Loaded;
			Platform.SafeCallback(this.admanagerCallback.OnAdLoad, true);
			Debug.Log("MoPubBannerImpl] OnAdLoadedEvent");
		}

		/// <summary>
		/// Going back to Init lets a later Load retry; nothing here retries on its own.
		/// </summary>
		private void OnAdFailedEvent(string adUnitId, string error) {
			if(adUnitId != unitId) return;
			Platform.SafeCallback(this.admanagerCallback.OnAdLoad, false);
			this.status = Status.Init;
			Debug.Log("MoPubBannerImpl] OnAdFailedEvent");
		}

		/// <summary>
		/// A click is logged as a successful "impression_v3" banner event with a value of 0, and a
		/// "click" recover point is set.
		/// </summary>
		private void OnAdClickedEvent(string adUnitId) {
			if(adUnitId != unitId) return;
			Debugger.Log ("MoPubBannerImpl] OnAdClickedEvent - AdapterClassName : " + this.networkAdapterName);
			DWATTHelper.logEvent ("impression_v3", "success", "banner", this.networkAdapterName, AdManager.AdType.BANNER, 0f);
			Platform.SetRecoverPoint ("click");
		}

		private void OnAdExpandedEvent(string adUnitId) {
		}

		private void OnAdCollapsedEvent(string adUnitId) {
		}
	}
}
