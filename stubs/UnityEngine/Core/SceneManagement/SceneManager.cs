// Stand-in for the game engine's UnityEngine.SceneManagement: scenes are not written here, so loading any scene
// name gives an empty scene, unless the host registered a builder for that name (EngineLoop.AddScene) that creates
// the scene's objects. Loading happens at the start of the next frame, as in the engine: a single-mode load
// destroys every object not marked DontDestroyOnLoad, then raises sceneLoaded and completes the AsyncOperation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A scene handle is its index in a name list that only grows. Handle 1 is "Boot" at start, 0
    /// is invalid, and -1 is the DontDestroyOnLoad scene, which is never in the loaded list and so
    /// survives single loads. LoadSceneAsync only queues a request. The frame loop's
    /// ProcessPendingLoads then gives it a new handle, and CreationHandle points the objects its
    /// builder makes into that handle.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    [Serializable]
    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        internal static Scene DontDestroyOnLoadScene
        {
            get { return new Scene(-1); }
        }

        internal int handle
        {
            get { return m_Handle; }
        }

        public string name
        {
            get { return m_Handle == -1 ? "DontDestroyOnLoad" : SceneManager.NameOf(m_Handle); }
        }

        public string path
        {
            // path is the scene's name here, while in Unity it is the scene file's asset path.
            get { return name; }
        }

        public int buildIndex
        {
            get { return m_Handle == -1 ? -1 : SceneManager.BuildIndexOf(m_Handle); }
        }

        public bool isLoaded
        {
            get { return m_Handle == -1 || SceneManager.IsLoaded(m_Handle); }
        }

        public bool IsValid()
        {
            return m_Handle != 0;
        }

        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            // Roots of a scene that is not loaded are still listed here, while Unity throws for
            // such a scene.
            return EngineState.GameObjects.Where(g => (object)g.transform.parent == null && g.scene.m_Handle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && Equals(s); }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        private sealed class PendingLoad
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        private static readonly List<string> _names = new List<string> { null, "Boot" };
        private static readonly List<int> _loaded = new List<int> { 1 };
        private static readonly List<PendingLoad> _pending = new List<PendingLoad>();
        private static readonly List<string> _buildOrder = new List<string>();
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static int _active = 1;
        private static int _creatingInto;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>The scene new GameObjects go into: the one being loaded, else the active one.</summary>
        internal static int CreationHandle
        {
            get { return _creatingInto != 0 ? _creatingInto : _active; }
        }

        internal static void AddBuilder(string sceneName, Action build)
        {
            _builders[sceneName] = build;
        }

        internal static string NameOf(int handle)
        {
            return handle > 0 && handle < _names.Count ? _names[handle] : null;
        }

        internal static int BuildIndexOf(int handle)
        {
            return _buildOrder.IndexOf(NameOf(handle));
        }

        internal static bool IsLoaded(int handle)
        {
            return _loaded.Contains(handle);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(_active);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(SceneNameOfIndex(sceneBuildIndex), LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            PendingLoad load = new PendingLoad { Name = sceneName, Mode = mode, Operation = new AsyncOperation() };
            _pending.Add(load);
            return load.Operation;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return LoadSceneAsync(SceneNameOfIndex(sceneBuildIndex), mode);
        }

        private static string SceneNameOfIndex(int index)
        {
            // An index outside the build order loads an empty scene named "Scene" plus the index,
            // where Unity logs an error and loads nothing.
            return index >= 0 && index < _buildOrder.Count ? _buildOrder[index] : "Scene" + index;
        }

        private static void Unload(Scene scene)
        {
            foreach (GameObject g in scene.GetRootGameObjects())
            {
                EngineState.DestroyNow(g);
            }
            _loaded.Remove(scene.handle);
            sceneUnloaded?.Invoke(scene);
        }

        /// <summary>Frame loop: carries out the loads asked for since the last frame.</summary>
        internal static void ProcessPendingLoads()
        {
            foreach (PendingLoad load in _pending.ToArray())
            {
                if (!load.Operation.allowSceneActivation)
                {
                    load.Operation.progress = 0.9f;
                    continue;
                }
                _pending.Remove(load);
                if (load.Mode == LoadSceneMode.Single)
                {
                    foreach (int handle in _loaded.ToArray())
                    {
                        Unload(new Scene(handle));
                    }
                }
                _names.Add(load.Name);
                int newHandle = _names.Count - 1;
                _loaded.Add(newHandle);
                Scene scene = new Scene(newHandle);
                Action build;
                if (_builders.TryGetValue(load.Name, out build))
                {
                    _creatingInto = newHandle;
                    try
                    {
                        build();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    finally
                    {
                        _creatingInto = 0;
                    }
                }
                if (load.Mode == LoadSceneMode.Single)
                {
                    Scene old = GetActiveScene();
                    _active = newHandle;
                    Time.SceneLoaded();
                    activeSceneChanged?.Invoke(old, scene);
                }
                sceneLoaded?.Invoke(scene, load.Mode);
                if (load.Mode == LoadSceneMode.Single)
                {
                    EngineState.SendToAll("OnLevelWasLoaded", scene.buildIndex, true);
                }
                load.Operation.Complete();
            }
        }

        internal static void ResetScenes()
        {
            _pending.Clear();
            _loaded.Clear();
            _names.Add("Boot");
            _active = _names.Count - 1;
            _loaded.Add(_active);
        }
    }
}
