// Stand-in for the game engine's UnityEngine.Time: frame times advanced by the frame loop, real time from a clock.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static double _lastFrameRealtime = -1;
        private static float _time;
        private static float _deltaTime;
        private static float _unscaledTime;
        private static float _unscaledDeltaTime;
        private static float _levelLoadTime;
        private static int _frameCount;
        private static float _timeScale = 1f;

        public static float time { get { return _time; } }
        public static float deltaTime { get { return _deltaTime; } }
        /// <summary>
        /// Unity smooths this over recent frames, but the stub returns the raw deltaTime of the
        /// last frame.
        /// </summary>
        public static float smoothDeltaTime { get { return _deltaTime; } }
        public static float unscaledTime { get { return _unscaledTime; } }
        public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
        public static float timeSinceLevelLoad { get { return _time - _levelLoadTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get { return _frameCount; } }
        public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        /// <summary>Start of a frame: real time since the last frame (capped as the engine caps it), scaled.</summary>
        internal static void Advance()
        {
            double now = _clock.Elapsed.TotalSeconds;
            float unscaled = _lastFrameRealtime < 0 ? fixedDeltaTime : (float)(now - _lastFrameRealtime);
            _lastFrameRealtime = now;
            if (unscaled > maximumDeltaTime)
            {
                unscaled = maximumDeltaTime;
            }
            _unscaledDeltaTime = unscaled;
            _unscaledTime += unscaled;
            _deltaTime = unscaled * _timeScale;
            _time += _deltaTime;
            _frameCount++;
        }

        internal static void SceneLoaded()
        {
            _levelLoadTime = _time;
        }

        internal static void ResetClock()
        {
            _lastFrameRealtime = -1;
            _time = 0f;
            _deltaTime = 0f;
            _unscaledTime = 0f;
            _unscaledDeltaTime = 0f;
            _levelLoadTime = 0f;
            _frameCount = 0;
            _timeScale = 1f;
        }
    }
}
