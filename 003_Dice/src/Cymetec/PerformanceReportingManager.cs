using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cymetec
{
    /// <summary>
    /// Measures install and startup durations in real time, subtracting any time spent paused.
    /// </summary>
    public class PerformanceReportingManager : MonoBehaviour
    {
        // Constants
        private const string INSTALL_TIME_KEY = "SP.Performance.InstallTime";

        // Member variables
        private SPRemoteConfig remoteConfig;

        // Startup timer
        private float? phaseTimeStopwatch;
        private float? totalTimeStopwatch;
        private float? installTimeStopwatch;

        private float startupTimePaused = 0.0f;
		private float phaseTimePaused = 0.0f;
		private float installTimePaused = 0.0f;
        private float pauseStartTime;

        private FPSRecorder fpsRecorder;

        /// <summary>
        /// remoteConfig must not be null. An existing FPSRecorder on the GameObject is reused, so
        /// calling Init again only reinitializes it.
        /// </summary>
        public virtual void Init(SPRemoteConfig remoteConfig)
        {
            this.remoteConfig = remoteConfig;
            // if the remote config asset has fps reporting enabled, initialize the fps recorder object
            if (this.remoteConfig.performanceFPSReportingEnabled)
            {
                fpsRecorder = this.gameObject.GetComponent<FPSRecorder>();
                if (fpsRecorder == null)
                {
                    fpsRecorder = this.gameObject.AddComponent<FPSRecorder>();
                }
                fpsRecorder.Init(this.remoteConfig.performanceFPSReportingInterval);
            }
        }

        /// <summary>
        /// starts timer for measure service install time
        /// </summary>
        public void StartInstallTimer(bool forceReset = false)
        {
            // start timer
            if (installTimeStopwatch != null)
            {
                // A second start while running is ignored, keeping the first start time.
                SPLogger.LogWarning("The Install Timer is already running.  Please call StopInstallTimer() before calling StartInstallTimer().");
                return;
            }

            // check if install has already been done
            if (PlayerPrefs.HasKey(INSTALL_TIME_KEY) && !forceReset)
            {
                // The PlayerPrefs flag makes install time report once per stored prefs; forceReset
                // allows another measurement.
                SPLogger.LogWarning("The Install time has already been recorded.  Please run StartInstallTimer(true) if you need to record a new install time.");
                return;
            }

            // reset pause durations
            installTimePaused = 0.0f;

            // start timers
            this.installTimeStopwatch = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// stops timer and track install time
        /// </summary>
        public void StopInstallTimer()
        {
			float dt;
            // check if there is a timer that was started
            if (installTimeStopwatch == null)
            {
                SPLogger.LogWarning("The Install Timer is not running, please call StartInstallTimer() before calling StopInstallTimer().");
                return;
            }

			// Track the time it took to install this client
			dt = (Time.realtimeSinceStartup - installTimeStopwatch.Value) - installTimePaused;
			// Subtracts time paused, e.g. started at 10 s, stopped at 70 s with 15 s paused,
			// reports 45 s.
			AnalyticsService.Instance.TrackInstallTime(dt);

            // record install has happened to avoid multiple measurements
            PlayerPrefs.SetInt(INSTALL_TIME_KEY, 1);

            // reset timers
            this.installTimeStopwatch = null;
            this.installTimePaused = 0.0f;
        }

		/// <summary>
		/// start timer for startup timing test
		/// </summary>
		public void StartStartupTimer()
        {
            // start timer
            if(phaseTimeStopwatch != null || totalTimeStopwatch != null)
            {
                SPLogger.LogWarning("The Startup Timer is already running.  Please call StopStartupTimer() before calling StartStartupTimer().");
                return;
            }

            // total time since app started
            float starttime = Time.realtimeSinceStartup;

            // start timers
            this.phaseTimeStopwatch = starttime;
            this.totalTimeStopwatch = starttime;

            // reset paused durations
            this.startupTimePaused = 0.0f;
            this.phaseTimePaused = 0.0f;

            // START carries no durations; later events report time from here.
            AnalyticsService.Instance.TrackStartupTimingEvent("START", 0f, 0f);

        }

        /// <summary>
        /// stop timer and track startup timing
        /// </summary>
        public void StopStartupTimer()
        {
            // check if there is a timer that was started
            if (phaseTimeStopwatch == null || totalTimeStopwatch == null)
            {
                SPLogger.LogWarning("The Startup Timer is not running.  Please call StartStartupTimer() before calling StopStartupTimer().");
                return;
            }

            // total time since app started
            float endtime = Time.realtimeSinceStartup;

            // calculate duration
            float duration_phase = endtime - phaseTimeStopwatch.Value - phaseTimePaused;
            // Total uses its own paused sum because phase pauses are reset at each milestone while
            // total pauses accumulate.
            float duration_total = endtime - totalTimeStopwatch.Value - startupTimePaused;

            // track event
            AnalyticsService.Instance.TrackStartupTimingEvent("END", duration_phase, duration_total);

            // reset timers
            this.phaseTimeStopwatch = null;
            this.totalTimeStopwatch = null;
            this.startupTimePaused = 0.0f;
            this.phaseTimePaused = 0.0f;
        }

        /// <summary>
        /// track a startup event and duration
        /// </summary>
        /// <param name="label"> text label for event </param>
        public void TrackStartupEvent(string label)
        {
            // check if there is a timer that was started
            if (phaseTimeStopwatch == null || totalTimeStopwatch == null)
            {
                SPLogger.LogWarning("The Startup Timer is not running.  Please call StartStartupTimer() before calling TrackStartupEvent().");
                return;
            }

            // total time since app started
            float endtime = Time.realtimeSinceStartup;

            // calculate duration
            float duration_phase = (endtime - this.phaseTimeStopwatch.Value) - phaseTimePaused;
            float duration_total = (endtime - this.totalTimeStopwatch.Value) - startupTimePaused;

            // track event
            AnalyticsService.Instance.TrackStartupTimingEvent(label, duration_phase, duration_total);

            // reset phase startup only
            this.phaseTimeStopwatch = endtime;
            this.phaseTimePaused = 0.0f;
        }

        /// <summary>
        /// Pause time is added to all three sums even when no timer is running; each start resets
        /// its own sum, so that extra time is dropped.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                pauseStartTime = Time.realtimeSinceStartup;
            }
            else
            {
                // Relies on a pause call before the resume; a resume alone measures from the
                // previous pauseStartTime, or from 0 if none was set.
                float durationPaused = Time.realtimeSinceStartup - pauseStartTime;
                startupTimePaused += durationPaused;
                installTimePaused += durationPaused;
                phaseTimePaused += durationPaused;
            }
        }
    }
}
