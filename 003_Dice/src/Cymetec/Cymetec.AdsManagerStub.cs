/*
 * A no-op implementation of the ads interface. Every method has an empty body except
 * IsIncentivizedAvailable, which always returns false, so code written against IAdsManager runs
 * with no ad SDK behind it. Nothing is stored, no events are declared, and calling Init first
 * makes no difference. Unlike the Android and iOS versions, its constructor takes no host object.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Cymetec
{
	public class AdsManagerStub : IAdsManager
	{
		public AdsManagerStub ()
		{}
		
		public void Init ()
		{}

		public void InitializeBanner (int x, int y, int width, int height)
		{}

        public void ShowBanner()
        {}

        public void HideBanner()
        {}

        public void PauseBanners()
        {}

        public void UnpauseBanners(bool forceRefresh)
        {}

		public void LoadInterstitial ()
		{}
		public void ShowInterstitial ()
		{}

		public void LoadIncentivized (string zoneId)
		{}
		public void ShowIncentivized (string zoneId)
		{}

		public void LoadOfferWall ()
		{}
		public void ShowOfferWall ()
		{}

		public void LoadContextual (string context)
		{}
		public void ShowContextual (string context)
		{}

		public void SetUserId (string userId)
		{}

		public void TrackAd (string msg)
		{}

		public void TrackAdController(string msg)
		{}

		public void TrackIap (string item, int priceUSCents, string currency)
		{}
		
		public void SetInterstitialKeywords (Dictionary<string, string> keywords)
		{}

		/// <summary>
		/// Callers that check availability first will not try to show an incentivized ad.
		/// </summary>
		public bool IsIncentivizedAvailable(string zoneId)
		{
			return false;
		}
	}
}
