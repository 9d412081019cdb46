/*
 * A Unity component that gives the game one entry point for ads. It forwards each request to an
 * IAdsManager that it creates lazily, and Init always builds the Android implementation for that.
 * Load, show and banner calls run Init first, which builds the backend once and reapplies any user
 * id saved in PlayerPrefs. Results come back through the public Handle methods, which update the
 * showing flags and raise the matching C# events. Failure handlers pass their msg string on and
 * the others drop it. The tracking, keyword and availability calls skip Init and go straight to
 * the backend.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
namespace Cymetec
{
	public class AdsManager : MonoBehaviour, IAdsManager
	{
		const string adsUserIdPrefsKey = "Cymetec.AdsUserId";
		/// <summary>
		/// Backend used by every forwarding call. It stays null until Init runs, and that null
		/// check is what makes Init build it only once.
		/// </summary>
		IAdsManager adsManager = null;

		/// <summary>
		/// Assigns adsManager before calling SetUserId, so the nested Init inside SetUserId sees a
		/// non-null backend and returns at once instead of recursing. A saved id is therefore
		/// pushed to the backend right after the backend's own Init, and it is written back
		/// unchanged into PlayerPrefs.
		/// </summary>
		public void Init ()
		{
			if(adsManager == null)
			{
				adsManager = new AdsManagerAndroid(this.gameObject);
				adsManager.Init ();

				if(PlayerPrefs.HasKey(adsUserIdPrefsKey))
				{
					SetUserId(PlayerPrefs.GetString(adsUserIdPrefsKey));
				}
			}
		}

		#region IAdsManager Implementation
		public event Action 					OnInterstitialLoaded;
		public event Action<string> 			OnInterstitialLoadFailed;
		public event Action 					OnInterstitialShown;
		public event Action<string> 			OnInterstitialShowFailed;
		public event Action 					OnInterstitialFinished;
		public event Action 					OnIncentivizedLoaded;
		public event Action<string> 			OnIncentivizedLoadFailed;
		public event Action 					OnIncentivizedShown;
		public event Action 					OnIncentivizedFinished;
		public event Action<string> 			OnIncentivizedShowFailed;
		public event Action						OnRemoveAdsTapped;
		public event Action 					OnOfferWallShown;
		public event Action 					OnOfferWallFinished;
		public event Action<string> 			OnOfferWallShowFailed;
		public event Action 					OnOfferWallLoaded;
		public event Action<string> 			OnOfferWallLoadFailed;
		public event Action 					OnOfferWallInitSuccess;
		public event Action 					OnOfferWallInitFailure;
		public event Action 					OnContextualLoaded;
		public event Action<string>				OnContextualLoadFailed;
		public event Action 					OnContextualShown;
		public event Action<string> 			OnContextualShowFailed;
		public event Action 					OnContextualFinished;
		public event Action 					OnBannerInitialized;
		public event Action 					OnBannerAdLoaded;
		public event Action 					OnBannerAdPlaced;
		public event Action<string> 			OnBannerAdLoadFailed;

		/// <summary>
		/// Sets each listed event delegate to null, which detaches all its subscribers at once
		/// instead of one -= per handler.
		/// </summary>
		public void ClearListeners()
		{
			OnInterstitialLoaded = null;
			OnInterstitialLoadFailed = null;
			OnInterstitialShown = null;
			OnInterstitialShowFailed = null;
			OnInterstitialFinished = null;
			OnIncentivizedLoaded = null;
			OnIncentivizedLoadFailed = null;
			OnIncentivizedShown = null;
			OnIncentivizedFinished = null;
			OnIncentivizedShowFailed = null;
			OnOfferWallLoaded = null;
			OnOfferWallLoadFailed = null;
			OnOfferWallShown = null;
			OnOfferWallShowFailed = null;
			OnOfferWallFinished = null;
			OnOfferWallInitSuccess = null;
			OnOfferWallInitFailure = null;
			OnContextualLoaded = null;
			OnContextualLoadFailed = null;
			OnContextualShown = null;
			OnContextualShowFailed = null;
			OnContextualFinished = null;
			OnBannerAdPlaced = null;
			OnBannerAdLoaded = null;
			OnBannerAdLoadFailed = null;
		}

		/// <summary>
		/// Saves the id before forwarding it, so every later Init, including one in a later
		/// session, reapplies it. With the Android backend, the forward is dropped if the SDK has
		/// not loaded.
		/// </summary>
		public void SetUserId(string userId)
		{
			Init();
			
			PlayerPrefs.SetString(adsUserIdPrefsKey, userId);
			adsManager.SetUserId(userId);
		}

		private bool isInterstitialShowing = false;
		public bool IsInterstitialShowing
		{
			get
			{
				return isInterstitialShowing;
			}
		}

		/// <summary>
		/// True from HandleIncentivizedShown until HandleIncentivizedFinished. The offer wall and
		/// contextual flags below follow the same Shown and Finished pairing.
		/// </summary>
		private bool isIncentivizedShowing = false;
		public bool IsIncentivizedShowing
		{
			get
			{
				return isIncentivizedShowing;
			}
		}

		private bool isOfferWallShowing = false;
		public bool IsOfferWallShowing
		{
			get
			{
				return isOfferWallShowing;
			}
		}

		private bool isContextualShowing = false;
		public bool IsContextualShowing
		{
			get
			{
				return isContextualShowing;
			}
		}

		public void InitializeBanner (int x, int y, int width, int height)
		{
			Init();

			adsManager.InitializeBanner(x, y, width, height);
		}

		/// <summary>
		/// Shows the banner, then resumes it with forceRefresh false, then sets the flag.
		/// HideBanner works in the reverse order, pausing first and then hiding.
		/// </summary>
		public void ShowBanner ()
		{
			Init();

			adsManager.ShowBanner();
			UnpauseBanners(false);
			isBannerShowing = true;
		}

		public void HideBanner ()
		{
			Init();

			PauseBanners();
			adsManager.HideBanner ();
			isBannerShowing = false;
		}

		public void PauseBanners ()
		{
			Init();

			adsManager.PauseBanners();
		}

		public void UnpauseBanners (bool forceRefresh)
		{
			Init();

			adsManager.UnpauseBanners(forceRefresh);
		}

		/// <summary>
		/// Set by ShowBanner and HandleBannerAdPlaced and cleared by HideBanner and
		/// HandleBannerAdLoadFailed, so native callbacks can change it without any call from game
		/// code.
		/// </summary>
		bool			isBannerShowing = false;
		public bool IsBannerShowing
		{
			get
			{
				return isBannerShowing;
			}
		}

		public void LoadInterstitial ()
		{
			Init();

			adsManager.LoadInterstitial ();
		}
		public void ShowInterstitial ()
		{
			Init();

			adsManager.ShowInterstitial ();
		}

		/// <summary>
		/// zoneId goes through unchanged. The Android backend passes it as the sole argument of its
		/// native loadIncentivized call.
		/// </summary>
		public void LoadIncentivized (string zoneId)
		{
			Init();

			adsManager.LoadIncentivized (zoneId);
		}
		public void ShowIncentivized (string zoneId)
		{
			Init();

			adsManager.ShowIncentivized(zoneId);
		}

		public void LoadOfferWall ()
		{
			Init();

			adsManager.LoadOfferWall ();
		}
		public void ShowOfferWall()
		{
			Init();

			adsManager.ShowOfferWall ();
		}

		public void LoadContextual (string context)
		{
			Init();

			adsManager.LoadContextual (context);
		}
		public void ShowContextual (string context)
		{
			Init();

			adsManager.ShowContextual (context);
		}

		/// <summary>
		/// Unlike the load and show calls, this does not call Init, so Init or another forwarding
		/// call must have run first.
		/// </summary>
		public void TrackIap (string item, int priceUSCents, string currency)
		{
			adsManager.TrackIap(item, priceUSCents, currency);
		}
		#endregion

		#region IAdsManager Callback Handlers
		/// <summary>
		/// Sets the interstitial flag before Shown; no event is raised for it.
		/// </summary>
		public void HandleInterstitialWillShow(string msg)
		{
			isInterstitialShowing = true;
		}

		/// <summary>
		/// Sets the flag on Shown and Finished clears it, so IsInterstitialShowing is true from
		/// WillShow until Finished.
		/// </summary>
		public void HandleInterstitialShown(string msg)
		{
			isInterstitialShowing = true;

			if(OnInterstitialShown != null)
			{
				OnInterstitialShown();
			}
		}

		/// <summary>
		/// Raises OnRemoveAdsTapped with no argument, and msg is not used.
		/// </summary>
		public void HandleRemoveAdsTapped(string msg)
		{
			if(OnRemoveAdsTapped != null)
			{
				OnRemoveAdsTapped();
			}
		}

		public void HandleInterstitialReady(string msg)
		{
			if(OnInterstitialLoaded != null)
			{
				OnInterstitialLoaded();
			}
		}
		/// <summary>
		/// Failure handlers forward msg as the event's string argument, while the ready, shown and
		/// finished handlers ignore it.
		/// </summary>
		public void HandleInterstitialLoadFailed(string msg)
		{
			if(OnInterstitialLoadFailed != null)
			{
				OnInterstitialLoadFailed(msg);
			}
		}
		/// <summary>
		/// Clears the flag before raising the event, so a subscriber that reads
		/// IsInterstitialShowing already sees false.
		/// </summary>
		public void HandleInterstitialFinished(string msg)
		{
			isInterstitialShowing = false;

			if(OnInterstitialFinished != null)
			{
				OnInterstitialFinished();
			}
		}
		public void HandleInterstitialShowFailed(string msg)
		{
			if(OnInterstitialShowFailed != null)
			{
				OnInterstitialShowFailed(msg);
			}
		}

		public void HandleIncentivizedReady(string msg)
		{
			if(OnIncentivizedLoaded != null)
			{
				OnIncentivizedLoaded();
			}
		}
		public void HandleIncentivizedLoadFailed(string msg)
		{
			if(OnIncentivizedLoadFailed != null)
			{
				OnIncentivizedLoadFailed(msg);
			}
		}
		/// <summary>
		/// The flag is set before the event, so subscribers already read IsIncentivizedShowing as
		/// true.
		/// </summary>
		public void HandleIncentivizedShown(string msg)
		{
			isIncentivizedShowing = true;
			
			if(OnIncentivizedShown != null)
			{
				OnIncentivizedShown();
			}
		}
		public void HandleIncentivizedFinished(string msg)
		{
			isIncentivizedShowing = false;
			if(OnIncentivizedFinished != null)
			{
				OnIncentivizedFinished();
			}
		}
		public void HandleIncentivizedShowFailed(string msg)
		{
			if(OnIncentivizedShowFailed != null)
			{
				OnIncentivizedShowFailed(msg);
			}
		}

		public void HandleOfferWallInitSuccess(string msg)
		{
			if(OnOfferWallInitSuccess != null)
			{
				OnOfferWallInitSuccess();
			}
		}
		public void HandleOfferWallInitFailure(string msg)
		{
			if(OnOfferWallInitFailure != null)
			{
				OnOfferWallInitFailure();
			}
		}
		public void HandleOfferWallReady(string msg)
		{
			if(OnOfferWallLoaded != null)
			{
				OnOfferWallLoaded();
			}
		}
		public void HandleOfferWallLoadFailed(string msg)
		{
			if(OnOfferWallLoadFailed != null)
			{
				OnOfferWallLoadFailed(msg);
			}
		}
		public void HandleOfferWallShown(string msg)
		{
			isOfferWallShowing = true;
			
			if(OnOfferWallShown != null)
			{
				OnOfferWallShown();
			}
		}
		public void HandleOfferWallShowFailed(string msg)
		{
			if(OnOfferWallShowFailed != null)
			{
				OnOfferWallShowFailed(msg);
			}
		}
		public void HandleOfferWallFinished(string msg)
		{
			isOfferWallShowing = false;
			if(OnOfferWallFinished != null)
			{
				OnOfferWallFinished();
			}
		}

		public void HandleContextualReady(string msg)
		{
			if (OnContextualLoaded != null)
			{
				OnContextualLoaded();
			}
		}
		public void HandleContextualLoadFailed(string msg)
		{
			if (OnContextualLoadFailed != null)
			{
				OnContextualLoadFailed(msg);
			}
		}
		public void HandleContextualShown(string msg)
		{
			isContextualShowing = true;

			if (OnContextualShown != null)
			{
				OnContextualShown();
			}
		}
		public void HandleContextualShowFailed(string msg)
		{
			if (OnContextualShowFailed != null)
			{
				OnContextualShowFailed(msg);
			}
		}
		public void HandleContextualFinished(string msg)
		{
			isContextualShowing = false;
			
			if (OnContextualFinished != null)
			{
				OnContextualFinished();
			}
		}

		public void HandleBannerInitialized(string msg)
		{
			if(OnBannerInitialized != null)
			{
				OnBannerInitialized();
			}
		}

		/// <summary>
		/// A placed banner counts as showing even when ShowBanner was never called.
		/// </summary>
		public void HandleBannerAdPlaced(string msg)
		{
			isBannerShowing = true;
			if(OnBannerAdPlaced != null)
			{
				OnBannerAdPlaced();
			}
		}

		public void HandleBannerAdLoaded(string msg)
		{
			if(OnBannerAdLoaded != null)
			{
				OnBannerAdLoaded();
			}
		}

		/// <summary>
		/// Only logs, and this handler and the paused and unpaused handlers below change no flag
		/// and raise no event, so IsBannerShowing keeps its value.
		/// </summary>
		public void HandleBannerAdHidden(string msg)
		{
			Debug.Log("Banner Ad hidden");
		}

		public void HandleBannerAdPaused(string msg)
		{
			Debug.Log("Banner Ad paused");
		}

		public void HandleBannerAdUnpaused(string msg)
		{
			Debug.Log("Banner Ad unpaused");
		}

		/// <summary>
		/// Clears the banner flag even if ShowBanner had set it, so after a failed load
		/// IsBannerShowing reads false.
		/// </summary>
		public void HandleBannerAdLoadFailed(string msg)
		{
			isBannerShowing = false;
			if(OnBannerAdLoadFailed != null)
			{
				OnBannerAdLoadFailed(msg);
			}
		}

		/// <summary>
		/// Hands the raw string to the backend for parsing. On Android this needs exactly five
		/// comma-separated fields. Init must have run first.
		/// </summary>
		public void TrackAd(string msg)
		{
			adsManager.TrackAd (msg);
		}

		public void TrackAdController(string msg)
		{
			adsManager.TrackAdController(msg);
		}


		/// <summary>
		/// Forwards the dictionary as is, and the Android backend sends one putAdsKeyword call per
		/// entry.
		/// </summary>
		public void SetInterstitialKeywords(Dictionary<string, string> keywords)
		{
			adsManager.SetInterstitialKeywords(keywords);
		}
		#endregion

		/// <summary>
		/// Returns the backend's answer directly, and it also skips Init.
		/// </summary>
		public bool IsIncentivizedAvailable(string zoneId)
		{
			return adsManager.IsIncentivizedAvailable(zoneId);
		}
	}
}
