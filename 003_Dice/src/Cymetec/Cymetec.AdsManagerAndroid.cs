/*
 * Bridges the ads interface to a Java class reached through AndroidJavaClass, turning each request
 * into a static call of a named Java method. Init loads the platform config, creates the class
 * handle and calls the Java init once. The flag it passes is true whenever the config is not in
 * production mode, and afterwards it sets isAdsSdkLoaded. Load, show, banner and user-id calls are
 * silently skipped until that flag is set. TrackIap, IsIncentivizedAvailable and
 * SetInterstitialKeywords call the handle without checking the flag. TrackAd runs the other way:
 * it parses a comma-separated event string into typed values for CymetecPlatform.Instance.TrackAd.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Cymetec
{
	public class AdsManagerAndroid : IAdsManager
	{		
		/// <summary>
		/// Null until Init. The methods that skip the isAdsSdkLoaded check use it directly.
		/// </summary>
		AndroidJavaClass					adsJavaClass = null;

		bool								isAdsSdkLoaded = false;

		/// <summary>
		/// The host GameObject is accepted but not kept.
		/// </summary>
		public AdsManagerAndroid (GameObject host)
		{
		}

		/// <summary>
		/// Does nothing on Android.
		/// </summary>
		public void TrackAdController (string msg)
		{}

		public void Init ()
		{
			if(!isAdsSdkLoaded)
			{
				CymetecPlatformConfig config = CymetecPlatformConfig.LoadFromResources();

				adsJavaClass = 				new AndroidJavaClass("com.cymetec.unity.ads.UnityAdsManager");

				adsJavaClass.CallStatic("init", !config.ProductionMode);

				isAdsSdkLoaded = true;
			}
		}

		/// <summary>
		/// Asks the Java side synchronously and returns its bool unchanged.
		/// </summary>
		public bool IsIncentivizedAvailable(string zoneId)
		{
			return adsJavaClass.CallStatic<bool>("isIncentivizedAvailable", zoneId);
		}

		public void InitializeBanner (int x, int y, int width, int height){
			if(isAdsSdkLoaded){
				adsJavaClass.CallStatic("initializeBanner", x, y, width, height);
			}
		}

        public void ShowBanner(){
        	if(isAdsSdkLoaded){
				adsJavaClass.CallStatic ("showBanner");
			}
        }

        public void HideBanner(){
        	if(isAdsSdkLoaded){
				adsJavaClass.CallStatic ("hideBanner");
			}
        }

        public void PauseBanners(){
        	if(isAdsSdkLoaded){
				adsJavaClass.CallStatic ("pauseBanner");
			}
        }

        public void UnpauseBanners(bool forceRefresh){
        	if(isAdsSdkLoaded){
				adsJavaClass.CallStatic ("unpauseBanner");
			}
        }

		public void LoadInterstitial ()
		{
			if(isAdsSdkLoaded)
			{
				adsJavaClass.CallStatic("loadInterstitial");
			}
		}

		public void ShowInterstitial ()
		{
			if(isAdsSdkLoaded)
			{
				adsJavaClass.CallStatic("showInterstitial");
			}
		}

		public void LoadIncentivized (string zoneId)
		{
			if(isAdsSdkLoaded)
			{
				adsJavaClass.CallStatic("loadIncentivized", zoneId);
			}
		}

		public void ShowIncentivized (string zoneId)
		{
			if(isAdsSdkLoaded)
			{
				adsJavaClass.CallStatic("showIncentivized", zoneId);
			}
		}

		public void LoadOfferWall ()
		{
			if(isAdsSdkLoaded)
			{
				adsJavaClass.CallStatic("loadOfferWall");
			}
		}

		public void ShowOfferWall ()
		{
			if(isAdsSdkLoaded)
			{
				adsJavaClass.CallStatic("showOfferWall");
			}
		}

		public void LoadContextual (string context)
		{
			if(isAdsSdkLoaded)
			{
				adsJavaClass.CallStatic("loadContextual", context);
			}
		}

		public void ShowContextual (string context)
		{
			if(isAdsSdkLoaded)
			{
				adsJavaClass.CallStatic("showContextual", context);
			}
		}

		public void TrackIap (string item, int priceUSCents, string currency)
		{
			adsJavaClass.CallStatic("trackIap", item, item, priceUSCents, currency);
		}

		public void SetUserId (string userId)
		{
			if(isAdsSdkLoaded)
			{
				adsJavaClass.CallStatic("putAdsUserId", userId);
			}
		}

		/// <summary>
		/// Fields are event name, converted flag, id, network and ad type. For example,
		/// "AD_DISPLAYED,TRUE,x1,NetA,BANNER" gives AD_DISPLAYED, true, x1, neta and BANNER.
		/// Because RemoveEmptyEntries drops empty fields, "AD_DISPLAYED,,x1,NetA,BANNER" leaves
		/// four fields and is logged as malformed.
		/// </summary>
		public void TrackAd(string msg)
		{
			if(!string.IsNullOrEmpty(msg))
			{
				string[] splitMsg = msg.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);

				if(splitMsg.Length == 5)
				{
					AdEvent adEvent = ToAdEvent(splitMsg[0]);

					// Matches "true" in any letter case, and every other value, such as "1" or
					// "yes", gives false.
					bool converted = string.Equals (splitMsg[1],"true", StringComparison.OrdinalIgnoreCase);

					string impolUid = splitMsg[2];
					string network = splitMsg[3].ToLower();
					AdType adType = ToAdType(splitMsg[4]);

					CymetecPlatform.Instance.TrackAd(adEvent, converted, impolUid, network, adType);
				}
				else
				{
					Debug.LogWarning("Malformed input for tracking from Android Ads SDK. Received [" + msg + "]");
				}
			}
			else
			{
				Debug.LogWarning("Empty input for tracking from Android Ads SDK.");
			}
		}

		/// <summary>
		/// Exact, case-sensitive match on the enum name. Any other string, including lower-case
		/// "ad_displayed", falls back to AD_CLICKED.
		/// </summary>
		AdEvent ToAdEvent(string val)
		{
			AdEvent adEvent = AdEvent.AD_CLICKED;

			if(val == "AD_NETWORK_CONFIGURED")
			{
				adEvent =  AdEvent.AD_NETWORK_CONFIGURED;
			}
			else if(val == "AD_NETWORK_CONFIGURE_FAILED")
			{
				adEvent =  AdEvent.AD_NETWORK_CONFIGURE_FAILED;
			}
			else if(val == "AD_LOAD_REQUESTED")
			{
				adEvent =  AdEvent.AD_LOAD_REQUESTED;
			}
			else if(val == "AD_LOAD_SUCCEEDED")
			{
				adEvent =  AdEvent.AD_LOAD_SUCCEEDED;
			}
			else if(val == "AD_LOAD_FAILED")
			{
				adEvent =  AdEvent.AD_LOAD_FAILED;
			}
			else if(val == "AD_DISPLAY_REQUESTED")
			{
				adEvent =  AdEvent.AD_DISPLAY_REQUESTED;
			}
			else if(val == "AD_DISPLAY_FAILED")
			{
				adEvent =  AdEvent.AD_DISPLAY_FAILED;
			}
			else if(val == "AD_DISPLAYED")
			{
				adEvent =  AdEvent.AD_DISPLAYED;
			}
			else if(val == "AD_CLICKED")
			{
				adEvent =  AdEvent.AD_CLICKED;
			}
			else if(val == "AD_DISMISSED")
			{
				adEvent =  AdEvent.AD_DISMISSED;
			}
			else if(val == "AD_IMPRESSION")
			{
				adEvent =  AdEvent.AD_IMPRESSION;
			}

			return adEvent;
		}

		/// <summary>
		/// Uses the same exact matching as ToAdEvent, with NONE as the fallback for unrecognised
		/// types.
		/// </summary>
		AdType ToAdType(string val)
		{
			AdType adType = AdType.NONE;

			if(val == "BANNER")
			{
				adType =  AdType.BANNER;
			}
			else if(val == "INTERSTITIAL")
			{
				adType =  AdType.INTERSTITIAL;
			}
			else if(val == "INCENTIVIZED")
			{
				adType =  AdType.INCENTIVIZED;
			}
			else if(val == "OFFERWALL")
			{
				adType =  AdType.OFFERWALL;
			}

			return adType;
		}
		
		
		/// <summary>
		/// Makes one native putAdsKeyword call per entry, in the dictionary's enumeration order, so
		/// an empty dictionary sends nothing.
		/// </summary>
		public void SetInterstitialKeywords (Dictionary<string, string> keywords)
		{
			foreach (KeyValuePair<string, string> keyValuePair in keywords)
			{
				adsJavaClass.CallStatic("putAdsKeyword", keyValuePair.Key, keyValuePair.Value);
			}
		}
	}
}
