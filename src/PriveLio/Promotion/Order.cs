/*
 * Wraps one ad placement, configured through the public JSON fields, and drives it through a
 * load-and-show cycle on an interstitial, video or banner object. CreateOrderInstance must run
 * first, because it builds the ad object that the typed accessors cast. Load initialises the order
 * on first use, moves it to Loading and reports success through a callback. Show then runs a
 * coroutine that can wait first and then displays the ad; for interstitial and video ads the close
 * callback returns the status to Init. ChangeStatus checks every transition, and the counters feed
 * ToString.
 */
namespace PriveLio.Promotion {
	using UnityEngine;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using PriveLio.Diagnostics;
	using PriveLio.Util;
	using JsonFx.Json;

	public class Order {
		public string id;
		public string name;
		public string adNetwork;
		public AdManager.AdType adType;
		public string key1;
		public string key2;
		public float weight;

		/// <summary>
		/// The fields below are runtime state kept out of JSON, so a deserialized order starts at
		/// None with every counter at zero.
		/// </summary>
		[JsonIgnore]
		object instance = null;
		
		[JsonIgnore]
		Status status = Status.None;

		[JsonIgnore]
		int requestCnt = 0;

		[JsonIgnore]
		int showCnt = 0;

		[JsonIgnore]
		int loadSuccessCnt = 0;

		[JsonIgnore]
		int loadFailCnt = 0;

		public int LoadFailCnt { get { return loadFailCnt; } }

		/// <summary>
		/// Gets a value indicating whether this <see cref="PriveLio.Promotion.Order"/> is loadable.
		/// </summary>
		/// <value><c>true</c> if is loadable; otherwise, <c>false</c>.</value>
		public bool IsLoadable { get { return status <= Status.Init; } }

		/// <summary>
		/// Gets a value indicating whether this <see cref="Order"/> is loaded.
		/// </summary>
		/// <value><c>true</c> if is loaded; otherwise, <c>false</c>.</value>
		public bool IsLoaded {
			// This is true only when status is Loaded and the ad object also reports ready. After
			// a show the status is Show, so this stays false until the order loads again.
			get {
				Debugger.Assert(instance != null, "Order.IsLoaded instance is null");
				if (instance == null) {
					Debugger.Log("AdManager.Order.IsLoaded instance is null");
					return false;
				}
				if (status != Status.Loaded) 
					return false;

				if (adType == AdManager.AdType.Interstitial)
					return Interstitial.IsLoaded;

				if (adType == AdManager.AdType.VideoAd) {
					return VideoAd.IsAvailable();
				}

				if (adType == AdManager.AdType.Banner) {
					return Banner.IsLoaded;
				}

				// Rectangle orders are built as Banner objects in CreateInstance, so they also use
				// the Banner accessor.
				if (adType == AdManager.AdType.Rectangle) {
					return Banner.IsLoaded;
				}

				Debugger.Assert(false, "AdManager.Order.IsLoaded adtype unknown " + adType);
				return false;
			}
		}

		/// <summary>
		/// Each typed accessor uses an as-cast, so it returns null when instance is unset or holds
		/// another ad type.
		/// </summary>
		public Interstitial Interstitial {
			get {
				Debugger.Assert(instance != null, "Order.Interstitial instance is null");
				var result = instance as Interstitial;
				Debugger.Assert(result != null, "Order.Interstitial interstitial is null");
				return result;
			}
		}
		
		public VideoAd VideoAd {
			get {
				Debugger.Assert(instance != null, "Order.VideoAd instance is null");
				var result = instance as VideoAd;
				Debugger.Assert(result != null, "Order.VideoAd videoAd is null");
				return result;
			}
		}

		public Banner Banner {
			get {
				Debugger.Assert(instance != null, "Order.Banner instance is null");
				var result = instance as Banner;
				Debugger.Assert(result != null, "Order.Banner banner is null");
				return result;
			}
		}

		/// <summary>
		/// The factory is chosen by adType; a value outside the four cases leaves inst null and
		/// trips the final assertion.
		/// </summary>
		object CreateInstance() {
			object inst = null;
			switch (adType) {
			case AdManager.AdType.Interstitial:
				var interstitial = Interstitial.Create(adNetwork, key1, key2);
				Debugger.Assert (interstitial != null, "Order.CreateInstance interstitial is null");
				inst = interstitial;
				break;

			case AdManager.AdType.VideoAd:
				var videoAd = VideoAd.Create(adNetwork, key1, key2);
				Debugger.Assert (videoAd != null, "Order.CreateInstance videoAd is null");
				inst = videoAd;
				break;

			case AdManager.AdType.Banner:
				var banner = Banner.Create(adNetwork, adType, key1, key2, true);
				Debugger.Assert(banner != null, "Order.CreateInstance banner is null");
				inst = banner;
				break;

			case AdManager.AdType.Rectangle:
				var rectangle = Banner.Create(adNetwork, adType, key1, key2, true);
				Debugger.Assert(rectangle != null, "Order.CreateInstance rectangle is null");
				inst = rectangle;
				break;
			}
			Debugger.Assert (inst != null, "Order.CreateInstance inst is null");
			return inst;
		}

		/// <summary>
		/// Must be called once before Load, Show or IsLoaded, since they all read instance through
		/// the typed accessors.
		/// </summary>
		public void CreateOrderInstance() {
			Debugger.Assert (instance == null, "Order.CreateOrderInstance instance is not null");
			instance = CreateInstance ();
		}

		/// <summary>
		/// Initialises the ad object and moves the status from None to Init; Load calls this only
		/// while the status is still None.
		/// </summary>
		void Init() {
			switch(adType) {
			case AdManager.AdType.Interstitial:
				Interstitial.Init();
				ChangeStatus(Status.Init);
				break;

			case AdManager.AdType.VideoAd:
				VideoAd.Init ();
				ChangeStatus(Status.Init);
				break;

			case AdManager.AdType.Banner:
				Banner.Init();	
				ChangeStatus(Status.Init);
				break;

			case AdManager.AdType.Rectangle:
				Banner.Init();
				ChangeStatus(Status.Init);
				break;

			default:
				Debugger.Assert(false, "Order.Init adType is not valid");
				break;
			}
		}
		/// <summary>
		/// From any status other than None this goes straight to Loading, and ChangeStatus expects
		/// the prior status to be Init. The callback gets true or false once the ad object answers.
		/// </summary>
		public void Load(Action<bool> callback) {			
			Debugger.Assert (instance != null, "Order.Load instance is null" + this);
			if (status == Status.None)
				Init ();

			ChangeStatus(Status.Loading);
			requestCnt += 1;

			switch (adType) {
			case AdManager.AdType.Interstitial:
				Interstitial.Load(success => {
					Debugger.Assert(status == Status.Loading, "Order.Load status is not Loading");
					if (success) loadSuccessCnt += 1; else loadFailCnt += 1;
					ChangeStatus(success ? Status.Loaded : Status.LoadFailed);
					callback.SafeCallback(success);
				});
				break;

			// Video ads have no load callback here; a coroutine polls availability instead.
			case AdManager.AdType.VideoAd:
				Debugger.Assert (Context.BADManager != null, "Order.Load Context.BADManager is null");				
				Context.BADManager.StartCoroutine (CoCheckVideoAdAvailablity (callback));
				break;

			case AdManager.AdType.Banner:
				Banner.Load (success => {
					if (success) loadSuccessCnt += 1; else loadFailCnt += 1;
					ChangeStatus(success ? Status.Loaded : Status.LoadFailed);
					callback.SafeCallback(success);
				});
				break;

			case AdManager.AdType.Rectangle:
				Banner.Load (success => {
					if (success) loadSuccessCnt += 1; else loadFailCnt += 1;
					ChangeStatus(success ? Status.Loaded : Status.LoadFailed);
					callback.SafeCallback(success);
				});
				break;
			}
		}

		/// <summary>
		/// Marks the order as shown, waits for the zone's delay in scaled time with the scene
		/// locked, then displays the ad.
		/// </summary>
		IEnumerator CoShow(IZone zone, Action shownCallback, Action<bool> closeCallback) {
			Debugger.Assert(zone != null, "AdManager.Order.CoShow zone is null");

			ChangeStatus(Status.Show);
			showCnt += 1;

			var delay = zone.GetDelay ();		
			if (delay > 0f) {
				Scene.Lock(Context.BMPlatform.appDisplayName);
				yield return new WaitForSeconds(delay);
				Scene.Unlock();				
			}

			Debugger.Log ("AdManager.Order.CoShow - COND(" + zone.GetCondition() + ") " + this);

			switch (adType) {
			case AdManager.AdType.Interstitial:
				var interstitial = Interstitial;
				// The recover point is set for every interstitial network except "chartboost".
				if (adNetwork != "chartboost")
					Platform.SetRecoverPoint("admanager");
				interstitial.Show (zone.GetCondition(), shownCallback, delegate {
					closeCallback.SafeCallback(true);

					// reload after close
					ChangeStatus(Status.Init);
				});
				break;

			case AdManager.AdType.VideoAd:
				var videoAd = VideoAd;
				Platform.SetRecoverPoint("admanager");
				// Interstitials pass shownCallback to the ad object, but video, banner and
				// rectangle shows invoke it themselves on the next frame.
				if (shownCallback != null)
					TaskManager.DoNextFrame(delegate {
						shownCallback();
					});
				videoAd.Show (zone.GetCondition(), delegate(bool success) {
					closeCallback.SafeCallback(success);
					
					// reload after close
					ChangeStatus(Status.Init);
				});
				break;

			// Banner and rectangle shows have no close callback, so the status stays at Show
			// afterwards and IsLoaded stays false.
			case AdManager.AdType.Banner:
				var banner = Banner;
				banner.Show();
				if (shownCallback != null)
					TaskManager.DoNextFrame(delegate {
						shownCallback();
					});
				break;

			case AdManager.AdType.Rectangle:
				var rectangle = Banner;
				rectangle.Show();
				if (shownCallback != null)
					TaskManager.DoNextFrame(delegate {
						shownCallback();
					});
				break;	
			}
		}
		/// <summary>
		/// Starts CoShow on Context.BADManager and returns at once; shown and close are reported
		/// later through the callbacks.
		/// </summary>
		public void Show(IZone zone, Action shownCallback, Action<bool> closeCallback) {
			Debugger.Assert(instance != null, "Order.Show instance is null");
			Debugger.Assert(IsLoaded, "Order.Show order is not loaded");
			Debugger.Assert (zone != null, "Order.Show zone is null");
			Context.BADManager.StartCoroutine(CoShow(zone, shownCallback, closeCallback));
		}

		/// <summary>
		/// Waits 0.1 s, then checks availability once per real-time second, so Time.timeScale does
		/// not stretch the wait. If the ad is still unavailable after more than 60 s, the load
		/// fails.
		/// </summary>
		IEnumerator CoCheckVideoAdAvailablity(Action<bool> callback) {
			yield return new WaitForSecondsRealtime(0.1f);
			var ad = VideoAd;
			const float timeout = 60.0f;
			float startTime = Time.realtimeSinceStartup;
			while(!ad.IsAvailable() && Time.realtimeSinceStartup - startTime <= timeout)
				yield return new WaitForSecondsRealtime(1f);

			if (ad.IsAvailable()) {
				ChangeStatus(Status.Loaded);
				loadSuccessCnt += 1;
				callback.SafeCallback(true);
			} else if (Time.realtimeSinceStartup - startTime > timeout) {
				ChangeStatus(Status.LoadFailed);
				loadFailCnt += 1;
				callback.SafeCallback(false);
			} else {
				// Reached only if availability dropped between the loop test and the check above
				// while still inside the timeout; the status stays Loading and no callback runs.
				Debugger.Assert(false, "Order.CoCheckVideoAdAvailablity elp(" + (Time.realtimeSinceStartup - startTime) + ") avail:" + ad.IsAvailable());
			}
		}

		/// <summary>
		/// Prints id and status, network and type, then the request, load-success, load-fail and
		/// show counts.
		/// </summary>
		public override string ToString() {
			return "OD(" + id + "/" + status + ") ADN(" + adNetwork + ") ADT(" + adType + ") RLFS(" + requestCnt + "," + loadSuccessCnt + "," + loadFailCnt + "," + showCnt + ")";
		}

		/// <summary>
		/// The numeric order matters: IsLoadable compares with &lt;=, and ChangeStatus computes the
		/// expected next status from these numbers.
		/// </summary>
		enum Status {
			None = 0,
			Init = 1,
			Loading = 2,
			Loaded = 3,
			Show = 4,
			LoadFailed = 5,
		}

		/// <summary>
		/// Outside Loading, the expected next status is min(status, 4) % 4 + 1. This gives
		/// None→Init, Init→Loading and Loaded→Show. Show (4 % 4 = 0) and LoadFailed (5, capped to
		/// 4) both lead back to Init.
		/// </summary>
		void ChangeStatus(Status ns) {
			if (status == Status.Loading) {
				Debugger.Assert ((ns == Status.Loaded || ns == Status.LoadFailed), "Order.ChangeStatus " + status + "->" + ns);
			} else {
				Debugger.Assert (Mathf.Min ((int)status, 4) % 4 + 1 == (int)ns,
					"Order.ChangeStatus " + status + "->" + ns);
			}

			if (status != ns) {
				status = ns;
				Debugger.Log ("AdManager.Order.StatusChange - " + this);
				// After 30 s a failed load is set back to Init directly, bypassing ChangeStatus,
				// so the order becomes loadable again.
				if (status == Status.LoadFailed) {
					TaskManager.DoSecondsAfter (delegate {
						status = Status.Init;
						Debugger.Log ("AdManager.Order.StatusChange - " + this);
					}, 30f);
				}
			}
		}
	}
}
