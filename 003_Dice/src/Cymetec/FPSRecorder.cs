using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Cymetec
{
    /// <summary>
    /// used for all framerate measurements
    /// record framerate min/max/avg and standard deviation
    /// over each sampling period
    /// </summary>
    public class FPSRecorder:MonoBehaviour
    {
        // buffers
        private int m_n;
        /// <summary>
        /// Welford's running mean and variance: M holds the mean, S the sum of squared deviations;
        /// old and new hold the previous and current step.
        /// </summary>
        private float m_high;
        private float m_low;
        private float m_oldM;
        private float m_newM;
        private float m_oldS;
        private float m_newS;
        private float m_periodEnd;
        private float m_periodLength = 60.0f;

        /// <summary>
        /// MonoBehaviour constructors run during Unity's creation; Init resets again with the real
        /// period.
        /// </summary>
        public FPSRecorder()
        {
            Reset();
        }

        public void Init(float _sampling_period)
        {
            m_periodLength = _sampling_period;
            Reset();
        }

        void Reset()
        {
            m_n = 0;
            m_high = 0.0f;
            m_low = float.MaxValue;
            m_oldM = 0.0f;
            m_newM = 0.0f;
            m_oldS = 0.0f;
            m_newS = 0.0f;
            // MaxValue keeps a period from ending until the first frame sets the real end time.
            m_periodEnd = float.MaxValue;
        }

        public void RecordAndReset(string _scene_name)
        {
            // Needs at least two samples, since the sample standard deviation divides by n-1; with
            // fewer the buffer is kept rather than reset.
            if (m_n > 1)
            {
                // record period results
                TrackFramerate(
                    _scene_name,
                    m_newM,
                    m_low,
                    m_high,
                    m_n,
                    Mathf.Sqrt(m_newS/(m_n - 1)));

                // reset buffer for next period
                Reset();
            }
        }

        /// <summary>
        /// tracks framerate for start of scene measurement
        /// </summary>
        public void Update()
        {

            // frame rate as inverse of last frame time
            if (Time.deltaTime <= 0.0f)
                return;
            // E.g. a deltaTime of 0.02 s gives 50 fps.
            float _fps = 1.0f / Time.deltaTime;

            // total time since app started
            float _current = Time.realtimeSinceStartup;
            // increment # itterations
            m_n++;

            // high and low measurement for this batch
            if (m_high < _fps)
                m_high = _fps;
            if (m_low > _fps)
                m_low = _fps;

            // incremental avg and variance computation
            if (m_n == 1)
            {
                m_oldM = m_newM = _fps;
                m_oldS = 0.0f;
                // The period is timed in real seconds from the first sample, so pauses and time
                // scale do not stretch it.
                m_periodEnd = _current + m_periodLength;
            }
            else
            {
                // E.g. old mean 50, new sample 60, n=2: mean 55 and S = 0 + (60-50)*(60-55) = 50,
                // so stddev = sqrt(50/1) ≈ 7.07.
                m_newM = m_oldM + (_fps - m_oldM) / m_n;
                m_newS = m_oldS + (_fps - m_oldM) * (_fps - m_newM);

                // set up for next measurement
                m_oldM = m_newM;
                m_oldS = m_newS;
            }


            // Checked only when a frame arrives, so a period can run past its length until the
            // next Update.
            if (_current > m_periodEnd)
            {
                // get scene name
                string scene = SceneManager.GetActiveScene().name;
                RecordAndReset(scene);
            }
        }

        // track framerate
        private void TrackFramerate(
            string _scene,
            float _fps_average,
            float _fps_low,
            float _fps_high,
            int _fps_samples,
            float _fps_stddev)
        {
            Dictionary<string, object> EventParams = new Dictionary<string, object>();
            EventParams ["scene"] = _scene;
            EventParams ["fps_average"] = _fps_average;
            EventParams ["fps_low"] = _fps_low;
            EventParams ["fps_high"] = _fps_high;
            EventParams ["fps_samples"] = _fps_samples;
            EventParams ["fps_stddev"] = _fps_stddev;
            // Reading the battery on every report can throw, as GetBatteryLevel converts a Java
            // string.
            EventParams ["battery_level"] = NativeInfo.GetBatteryLevel();

            CymetecPlatform.Instance.TrackCustomEvent("sys.framerate", EventParams);
        }
    }
}
