/*
 * An iOS implementation of the ads interface in which every method body is empty,
 * IsIncentivizedAvailable returns false, and the GameObject passed to the constructor is ignored.
 * It therefore behaves like AdsManagerStub. AdsManager.Init builds the Android backend rather than
 * this one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Cymetec
{
	public class AdsManageriOS : IAdsManager
	{
		public AdsManageriOS (GameObject host)
		{
		}

		public void Init ()
		{
		}

		public void InitializeBanner (int x, int y, int width, int height)
		{
		}

        public void ShowBanner()
        {
        }

        public void HideBanner()
        {
        }

        public void PauseBanners()
        {
        }

        public void UnpauseBanners(bool forceRefresh)
        {
        }

		public void LoadInterstitial ()
		{
		}

		public void ShowInterstitial ()
		{
		}

		public void LoadIncentivized (string zoneId)
		{
		}

		public void ShowIncentivized (string zoneId)
		{
		}

		public void LoadOfferWall ()
		{
		}

		public void ShowOfferWall ()
		{
		}

		public void LoadContextual (string context)
		{
		}

		public void ShowContextual (string context)
		{
		}

		public void TrackIap (string item, int priceUSCents, string currency)
		{
		}
		
		public void SetUserId (string userId)
		{
		}
		
		public void SetInterstitialKeywords (Dictionary<string, string> keywords)
		{
		}

		public void TrackAd(string msg)
		{
		}

		public void TrackAdController(string msg)
		{
		}

		/// <summary>
		/// With this always false, callers that check availability before showing never request an
		/// incentivized ad here.
		/// </summary>
		public bool IsIncentivizedAvailable(string zoneId)
		{
			return false;
		}
	}
}
