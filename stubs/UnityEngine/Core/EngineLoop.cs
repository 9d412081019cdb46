// Stand-in for the game engine's player loop. NOT an engine API: the start program and the test runner drive the
// frame loop through this small class, since no engine runs here.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>True once the game called Application.Quit (the host should stop running frames).</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>The exit code the game passed to Application.Quit.</summary>
        public static int ExitCode { get; internal set; }

        /// <summary>Sets Application.persistentDataPath (created if missing); PlayerPrefs are read from there.</summary>
        public static void SetPersistentDataPath(string path)
        {
            Application.SetPersistentDataPath(path);
        }

        /// <summary>Sets Application.dataPath (default: the folder "Data" beside the running assembly).</summary>
        public static void SetDataPath(string path)
        {
            Application.dataPath = path;
        }

        /// <summary>Registers an asset that Resources.Load(path) returns (the host's stand-in for a prefab or asset
        /// file of the game's Resources folder); a GameObject is taken out of the scene and kept as a prefab.</summary>
        public static void AddResource(string path, Object asset)
        {
            Resources.Register(path, asset);
        }

        /// <summary>Registers what a scene holds (no scene files here): when the game loads a scene of this name,
        /// build() runs and the GameObjects it creates belong to that scene.</summary>
        public static void AddScene(string sceneName, Action build)
        {
            SceneManagement.SceneManager.AddBuilder(sceneName, build);
        }

        /// <summary>Sends OnApplicationPause(paused) to the active behaviours, as the engine does when the app is paused.</summary>
        public static void SendApplicationPause(bool paused)
        {
            EngineState.SetMainThread();
            EngineState.SendToAll("OnApplicationPause", paused, true);
        }

        /// <summary>Sends OnApplicationFocus(focused) to the active behaviours.</summary>
        public static void SendApplicationFocus(bool focused)
        {
            EngineState.SetMainThread();
            Application.isFocused = focused;
            EngineState.SendToAll("OnApplicationFocus", focused, true);
        }

        /// <summary>
        /// One frame, in the engine's order: advance Time; pending scene loads; callbacks posted to the main
        /// thread; Start (before a behaviour's first Update); Update; due Invokes; coroutines waiting for null,
        /// seconds or others; LateUpdate; destroys; coroutines waiting for the end of the frame; destroys.
        /// </summary>
        public static void RunFrame()
        {
            EngineState.SetMainThread();
            Time.Advance();
            SceneManagement.SceneManager.ProcessPendingLoads();
            EngineState.SyncContext.ExecutePending();
            EngineState.Behaviours.RemoveAll(b => b._destroyed);
            MonoBehaviour[] behaviours = EngineState.Behaviours.ToArray();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb._started && !mb._destroyed && mb._awoken && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    EngineState.CallMessage(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb._started && !mb._destroyed && mb.isActiveAndEnabled)
                {
                    EngineState.CallMessage(mb, "Update");
                }
            }
            Scheduler.RunInvokes();
            Scheduler.RunPhase(false);
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb._started && !mb._destroyed && mb.isActiveAndEnabled)
                {
                    EngineState.CallMessage(mb, "LateUpdate");
                }
            }
            EngineState.ProcessDestroys();
            Scheduler.RunPhase(true);
            EngineState.ProcessDestroys();
        }

        /// <summary>Runs frames at about 60 per second of real time until done() is true or the time-out passes.</summary>
        public static bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            Stopwatch watch = Stopwatch.StartNew();
            TimeSpan frame = TimeSpan.FromSeconds(1.0 / 60.0);
            while (true)
            {
                if (done())
                {
                    return true;
                }
                if (watch.Elapsed >= timeout)
                {
                    return false;
                }
                TimeSpan start = watch.Elapsed;
                RunFrame();
                if (done())
                {
                    return true;
                }
                TimeSpan rest = frame - (watch.Elapsed - start);
                if (rest > TimeSpan.Zero)
                {
                    EngineState.SyncContext.WaitForWork(rest);
                }
            }
        }

        /// <summary>Destroys every object (OnDisable/OnDestroy delivered), stops coroutines and invokes, drops work
        /// posted to the main thread and not yet run, and starts Time and the active scene afresh, so that a test
        /// runner can begin a new "scene". Scenes and resources added by the host stay.</summary>
        public static void Reset()
        {
            EngineState.SetMainThread();
            EngineState.ResetAll();
            EngineState.SyncContext.Clear();
            Scheduler.ResetAll();
            Time.ResetClock();
            QuitRequested = false;
            ExitCode = 0;
            SceneManagement.SceneManager.ResetScenes();
        }
    }
}
