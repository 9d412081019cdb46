/*
 * Loads additive scenes from a list set up in the inspector, either all at startup or on demand
 * when code asks for a particular view model. Awake registers the loader and maps each lazy view
 * model name to its scene options. Start sorts the list, waits a frame, loads every scene that
 * passes the feature and screen-size gates, and raises OnAllScenesLoaded. LoadSceneForViewModel
 * loads a lazy scene asynchronously. View models in that scene report through
 * HandleViewModelLoaded, which fills loadedInstances, so the requester's handler receives the
 * matching instance. The isLoading and isLoaded flags on each options entry prevent duplicate
 * loads and let concurrent requests wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using RentaFen;

using UnityEngine;
using UnityEngine.SceneManagement;

using TorneVik.Client.Services;
using TorneVik.Common;
using Scene = UnityEngine.SceneManagement.Scene;

namespace Dice.Client
{
    public class SceneLoader : MonoBehaviour
    {
        public List<SceneLoadingOptions> scenesToLoad;

        /// <summary>
        /// Keyed by the view model's type name, with no namespace. If a name is listed under two
        /// scenes, the later one in the list wins.
        /// </summary>
        private Dictionary<string, SceneLoadingOptions> sceneOptionsByViewModel = new Dictionary<string, SceneLoadingOptions>();

        public bool AllScenesLoaded { get; private set; }

        /// <summary>
        /// Holds one instance per view model type. Entries are added only while their scene is
        /// loading and are removed on unload.
        /// </summary>
        private Dictionary<Type, ViewModel> loadedInstances = new Dictionary<Type, ViewModel>();

        /// <summary>
        /// Static, so subscribers need no reference to the loader. It is not raised while tests are
        /// running.
        /// </summary>
        public static event Action OnAllScenesLoaded;

        public SceneLoader() { }

        [ContextMenu("Sort Scene Load List by Importance")]
        private void SortSceneLoadList()
        {
            if (scenesToLoad != null)
            {
                // Ascending order, so an entry with loadImportance 1 loads before one with 5.
                // Entries with equal values have no guaranteed order.
                scenesToLoad.Sort((i1, i2) => i1.loadImportance.CompareTo(i2.loadImportance));
            }
        }

        private void Awake()
        {
            CommonServiceFactory.Register<SceneLoader>(this);

            // Runs before Start, so the lookup table is ready before any load begins.
            foreach (var scene in scenesToLoad)
            {
                if (scene.lazyLoadViewModels != null)
                {
                    foreach (var vm in scene.lazyLoadViewModels)
                    {
                        sceneOptionsByViewModel[vm] = scene;
                    }
                }
            }
        }

        private SceneLoadingOptions FindOptionsForViewModel(string viewModelName)
        {
            SceneLoadingOptions options = null;
            sceneOptionsByViewModel.TryGetValue(viewModelName, out options);
            return options;
        }

        public void LoadSceneForViewModel<T>(Action<T> handler) where T : ViewModel
        {
            // While tests run, requests are ignored and the handler never fires.
            if (!Bootstrap.IsRunningTests)
            {
                string viewModelName = typeof(T).Name;

                SceneLoadingOptions sceneOptions = FindOptionsForViewModel(viewModelName);
                if (sceneOptions == null)
                {
                    Debug.LogError("No scene found for ViewModel [" + viewModelName + "] - check the inspector setup of SceneLoader");
                }
                else
                {
                    // Three cases. A load already in progress makes this request wait. A finished
                    // load answers at once. Otherwise this request marks the scene as loading
                    // before starting the load, so any later requests wait instead of loading it
                    // again.
                    if (sceneOptions.isLoading)
                    {
                        StartCoroutine(WaitForLoad<T>(sceneOptions, handler));
                    }
                    else if (sceneOptions.isLoaded)
                    {
                        AnnounceLoaded<T>(sceneOptions, handler);
                    }
                    else
                    {
                        sceneOptions.isLoading = true;
                        StartCoroutine(LoadSceneForViewModel<T>(sceneOptions, handler));
                    }
                }
            }
        }

        public void HandleViewModelLoaded(ViewModel instance)
        {
            Type instanceType = instance.GetType();
            SceneLoadingOptions sceneOptions = FindOptionsForViewModel(instanceType.Name);

            if (sceneOptions != null)
            {
                // Instances that arrive while their scene is not marked as loading are ignored.
                if (sceneOptions.isLoading)
                {
                    loadedInstances[instance.GetType()] = instance;
                }
            }
        }

        public void UnloadSceneForViewModel(ViewModel instance)
        {
            Type instanceType = instance.GetType();
            SceneLoadingOptions sceneOptions = FindOptionsForViewModel(instanceType.Name);

            if (sceneOptions != null)
            {
                // Only loaded scenes are torn down. Clearing isLoaded lets the next request load
                // the scene again, and removing the type keeps a destroyed instance from being
                // handed out.
                if (sceneOptions.isLoaded)
                {
                    loadedInstances.Remove(instance.GetType());
                    sceneOptions.isLoaded = false;
                    // The view model's object and its listed scene members are destroyed directly;
                    // the scene is not unloaded through SceneManager.
                    Destroy(instance.gameObject);

                    foreach (GameObject go in instance.sceneMembersToDestroy)
                    {
                        Destroy(go);
                    }
                    MojoApplication.ScheduleUnloadResources();
                }
            }
        }

        private IEnumerator LoadSceneForViewModel<T>(SceneLoadingOptions sceneOptions, Action<T> handler) where T : ViewModel
        {
            var op = SceneManager.LoadSceneAsync(sceneOptions.sceneName, LoadSceneMode.Additive);
            op.allowSceneActivation = true;

            // Resumes once the async load completes. The flags change before the announcement, so
            // requests waiting in WaitForLoad see isLoaded and resume as well.
            yield return op;

            sceneOptions.isLoaded = true;
            sceneOptions.isLoading = false;

            AnnounceLoaded<T>(sceneOptions, handler);
        }

        private IEnumerator WaitForLoad<T>(SceneLoadingOptions sceneOptions, Action<T> handler) where T : ViewModel
        {

            // Checks every frame until the loading request sets isLoaded; if that never happens,
            // this coroutine keeps waiting.
            yield return new WaitUntil(()=>{return sceneOptions.isLoaded;});
            AnnounceLoaded<T>(sceneOptions, handler);
        }

        private void AnnounceLoaded<T>(SceneLoadingOptions sceneOptions, Action<T> handler) where T : ViewModel
        {
            ViewModel loadedInstance = null;

            // A missing instance is logged and the handler is not called, so the requester gets no
            // answer.
            if (!loadedInstances.TryGetValue(typeof(T), out loadedInstance))
            {
                Debug.LogError("Scene [" + sceneOptions.sceneName + "] was loaded but didn't contain [" + typeof(T).Name + "] as promised - check the SceneLoader config in the inspector");
            }
            else
            {
                // The dictionary is keyed by typeof(T), so the stored instance is of type T.
                handler((T)loadedInstance);
            }
        }

        private bool ShouldLoadScene(SceneLoadingOptions scene)
        {
            bool result = true;

            // Outside play mode, only scenes with no feature gate and no screen-size restriction
            // qualify; any other scene is rejected at once.
            if (!Application.isPlaying)
            {
                // Baking, only load things specific to baking
                if (scene.featureGateIdentifier.NullSafeEmpty() == false || scene.loadForScreenSize != SceneScreenSize.Any)
                {
                    result = false;
                    return result;
                }
            }
                        
            if (scene.featureGateIdentifier.NullSafeEmpty() == false)
            {
                bool hasFeature = Singleton<FeatureService>.Instance.HasFeature(scene.featureGateIdentifier);
                // The gate works as follows: an inverse gate with the feature present skips the
                // scene, a normal gate with the feature absent skips it, and the other two
                // combinations allow it.
                if (scene.inverseFeatureGate == true && hasFeature != false) // if the feature exists, the scene should not be loaded
                {
                    result = false;
                }
                else if (scene.inverseFeatureGate == false && hasFeature == false)
                {
                    result = false;
                }
            }

            if (scene.loadForScreenSize != SceneScreenSize.Any)
            {
                // LargeScreensOnly needs a large screen and SmallScreensOnly needs a small one.
                bool largeScreen = CommonServiceFactory.GetService<ScreenManager> ().IsLargeScreen;
                if (scene.loadForScreenSize == SceneScreenSize.LargeScreensOnly && !largeScreen)
                {
                    result = false;
                }
                else if (scene.loadForScreenSize == SceneScreenSize.SmallScreensOnly && largeScreen != false)
                {
                    result = false;
                }
            }
            // Any scene with lazy view models is excluded here whatever the gates say, because
            // LoadSceneForViewModel loads it on demand.
            if (scene.lazyLoadViewModels != null && scene.lazyLoadViewModels.Length > 0)
            {
                result = false;
            }

            return result;
        }

        public IEnumerable<SceneLoadingOptions> RawScenesToLoad { get { return scenesToLoad; } }

        public IEnumerable<SceneLoadingOptions> ScenesToLoad 
        {
            get
            {
                // Evaluated lazily, so the gates are checked as the caller iterates, using the
                // feature and screen state at that moment.
                for(int scene = 0; scene < scenesToLoad.Count; ++scene)
                {
                    SceneLoadingOptions sceneToLoad = scenesToLoad[scene];
                     
                    if (ShouldLoadScene(sceneToLoad))
                    {
                        yield return sceneToLoad;
                    }
                }
            }
        }

        private IEnumerator Start()
        {
            // Sorting comes first, so the loads follow loadImportance order.
            SortSceneLoadList();
            yield return null;
            if (!Bootstrap.IsRunningTests)
            {
                foreach (var sceneToLoad in ScenesToLoad)
                {
                    // LoadScene finishes a load in the next frame, so isLoaded is set before the
                    // scene's objects exist. The extra frame below gives them that frame before
                    // OnAllScenesLoaded is raised.
                    SceneManager.LoadScene(sceneToLoad.sceneName, LoadSceneMode.Additive);
                    sceneToLoad.isLoaded = true;
                }

                yield return null;

                if (OnAllScenesLoaded != null)
                {
                    OnAllScenesLoaded();
                }
            }
            // Set even when tests skip loading, so any code polling this value still sees startup
            // finish.
            AllScenesLoaded = true;
        }

        public void LoadSceneImmediate(string sceneNameToLoad)
        {
            // Loads by name with no gate checks and no changes to any options flags.
            SceneManager.LoadScene(sceneNameToLoad, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
        
    }

    
    [Serializable]
    public class SceneLoadingOptions
    {
        public string sceneName;
        public int loadImportance;
        public string featureGateIdentifier;
        public SceneScreenSize loadForScreenSize;
        [Tooltip("Don't load scene if feature gate identifier exists")]
        public bool inverseFeatureGate;
        /// <summary>
        /// Type names of view models whose scene loads on demand. Any entry here excludes the scene
        /// from the startup load.
        /// </summary>
        public string[] lazyLoadViewModels;

        /// <summary>
        /// Runtime flags kept out of the inspector. isLoading is true only from the time a request
        /// starts the async load until that load completes.
        /// </summary>
        [HideInInspector]
        public bool isLoaded = false;
        [HideInInspector]
        public bool isLoading = false;

        public bool canBake = true;
    }
}
