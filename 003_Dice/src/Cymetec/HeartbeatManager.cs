using System;
using System.Collections;
using UnityEngine;

namespace Cymetec
{
    /// <summary>
	/// HeartbeatManager is responsible for periodically tracking an ongoing heartbeat alongside any timestamped actions.
    /// The purpose of this is to determine how long sessions last, and what the user was doing during this time.
	/// It ended up being too coupled to CymetecPlatform so we decided to turn it into a monobehaviour and attach it to a gameobject.
    /// The only things the inheriting class needs to do is construct a heartbeat like other CymetecPlatform.Tracking tracks.
    /// </summary>
    public class HeartbeatManager : MonoBehaviour
	{
		protected SPRemoteConfig remoteConfig;
		private Coroutine heartbeatCoroutine;
		/// <summary>
		/// Starts as the creation time so that a resume without a recorded pause still measures a
		/// gap.
		/// </summary>
		private DateTime pauseTime = DateTime.UtcNow;

		public virtual void Init(SPRemoteConfig remoteConfig)
		{
			if (remoteConfig == null)
			{
				return;
			}

			this.remoteConfig = remoteConfig;

			StartHeartbeat();
		}

		private IEnumerator Heartbeat(float pulseSeconds)
		{
			while (true)
			{
				SendNormalHeartbeat();

				yield return new WaitForSeconds(pulseSeconds);
			}
		}

		private void OnApplicationPause(bool pauseStatus)
		{
            // The configuration will stop pausegaps.
            // The purpose for this is to ensure data is sent from offline modes. If an app is closed when it goes into the background, then the data is usually lost.
			if (!remoteConfig || !remoteConfig.heartbeatPulseEnabled)
			{
				return;
			}

			if (pauseStatus)
			{
				StopHeartbeat();
				pauseTime = DateTime.UtcNow;
			}
			else
			{
				// Only gaps up to the threshold are backfilled. Longer gaps are treated as a new
				// session and get no pulses.
				var timeGapSeconds = (DateTime.UtcNow - pauseTime).TotalSeconds;
				if (timeGapSeconds <= remoteConfig.heartbeatBackfillThreshold)
				{
					string backfillContext = "backfill_generic";
					if (CymetecPlatform.Instance.AdsManager.IsIncentivizedShowing)
					{
						backfillContext = "backfill_incentivized";
					}
					else if (CymetecPlatform.Instance.AdsManager.IsInterstitialShowing)
					{
						backfillContext = "backfill_interstitial";
					}
					else if (CymetecPlatform.Instance.AdsManager.IsOfferWallShowing)
					{
						backfillContext = "backfill_offerwall";
					}
					GenerateHeartbeatBackfill(pauseTime, (int)timeGapSeconds, backfillContext);
				}

				StartHeartbeat();
			}
		}

		/// <summary>
		/// Sends one pulse per whole interval, stepping forward from the pause time. For example, a
		/// 95 second gap with a 30 second interval sends 3 pulses, at pause time plus 0, 30 and 60
		/// seconds.
		/// </summary>
		protected void GenerateHeartbeatBackfill(DateTime startTime, int timeGapSeconds, string backfillContext)
		{
			var start = startTime;
            // The interval is truncated to whole seconds for the step size but not for the count,
            // so a fractional interval makes the timestamps drift. An interval of zero or less is
            // not guarded in the division.
            var timeSpan = new TimeSpan(0, 0, (int)remoteConfig.heartbeatPulseInterval);
			var numPulses = (int)(timeGapSeconds / remoteConfig.heartbeatPulseInterval);
			for (var i = 0; i < numPulses; ++i)
			{
				SendBackfillHeartbeat(start.ToFileTimeUtc(), backfillContext);
				start = start.Add(timeSpan);
			}
		}

		protected virtual void SendNormalHeartbeat()
		{
			CymetecPlatform.Instance.TrackHeartbeat();
		}

        protected virtual void SendBackfillHeartbeat(long fileTimeUtc, string backfillContext)
        {
            CymetecPlatform.Instance.TrackHeartbeat("time_override", fileTimeUtc, "heartbeat_context", backfillContext);
        }

		public void StartHeartbeat()
		{
			if (!remoteConfig)
			{
				return;
			}

			// The null check on the coroutine handle prevents a second loop. The first pulse fires
			// immediately on each start, including on resume.
			if (remoteConfig.heartbeatPulseEnabled && heartbeatCoroutine == null)
			{
				heartbeatCoroutine = StartCoroutine(Heartbeat(remoteConfig.heartbeatPulseInterval));
			}
		}

		public void StopHeartbeat()
		{
			if (!remoteConfig)
			{
				return;
			}
			
			if (heartbeatCoroutine != null)
			{
				StopCoroutine(heartbeatCoroutine);
				heartbeatCoroutine = null;
			}
		}
	}
}
