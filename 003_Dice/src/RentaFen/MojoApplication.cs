/*
 * Provides one persistent application object that owns the activator, toaster, segue manager and
 * input components, and runs coroutines for static callers. Instance returns the object that Awake
 * set. If none was set, it finds one in the scene or builds a new GameObject with all five
 * components, then calls Init. Init gets or adds each service component and marks the object
 * DontDestroyOnLoad. Once OnDestroy has run, Instance returns a new StubMojoApplication instead of
 * the destroyed object. ScheduleUnloadResources runs a deferred coroutine that waits a frame,
 * unloads unused assets, then forces a garbage collection.
 */
using System.Collections;
using UnityEngine;

namespace RentaFen
{
    public class MojoApplication : MonoBehaviour, IMojoApplication
    {
        private static MojoApplication instance;
        private IActivator activator;
        private ISegueManager segueManager;
        private IToaster toaster;
        private IMojoInput input;
        /// <summary>
        /// Static, so it outlives the instance; it is only ever set to true, in OnDestroy, so after
        /// that every Instance read builds a new stub.
        /// </summary>
        private static bool isDestroyed;

        private void Awake()
        {
            instance = this;

            Init();
        }

        /// <summary>
        /// Returns the singleton instance of the application. Protects against dealing with null references on
        /// exit and will return a stub version of the application instead.
        /// </summary>
        /// <value>The instance.</value>
        public static IMojoApplication Instance
        {
            get
            {
                if (isDestroyed)
                {
                    return new StubMojoApplication();
                }

                // Reached when no Awake has set the instance yet; both the scene lookup and the
                // creation path end in Init.
                if (instance == null)
                {
                    instance = FindObjectOfType<MojoApplication>();

                    if (instance == null)
                    {
                        // The new object gets the four service components at creation, so Init
                        // finds them with GetComponent instead of adding them.
                        instance = new GameObject("MojoApplication", new System.Type[] { typeof(MojoApplication), typeof(Activator), typeof(Toaster), typeof(SegueManager), typeof(MojoInput) })
                                    .GetComponent<MojoApplication>();
                    }

                    instance.Init();
                }

                return instance;
            }
        }

        public static Coroutine StartApplicationCoroutine(IEnumerator routine)
        {
            // Reads the static field rather than Instance, so an application must already exist;
            // IsActive reports whether one does.
            return instance.StartCoroutine(routine);
        }

        /// <summary>
        /// Gets a value indicating whether the MojoApplication is active. If not, avoid trying to kick off
        /// extra coroutines.
        /// </summary>
        /// <value><c>true</c> if is active; otherwise, <c>false</c>.</value>
        public static bool IsActive
        {
            get
            {
                // Reads the field rather than Instance, so checking it never creates an
                // application or returns a stub.
                return instance != null;
            }
        }

        public IActivator Activator
        {
            get { return activator; }
        }

        public IToaster Toaster
        {
            get { return toaster; }
        }

        public IMojoInput Input
        {
            get { return input; }
        }

        public ISegueManager SegueManager
        {
            get { return segueManager; }
        }

        public void Init()
        {
            activator = GetComponent<Activator>();
            if (activator == null)
            {
                activator = gameObject.AddComponent<Activator>();
            }

            toaster = GetComponent<Toaster>();
            if (toaster == null)
            {
                toaster = gameObject.AddComponent<Toaster>();
            }

            segueManager = GetComponent<SegueManager>();
            if (segueManager == null)
            {
                segueManager = gameObject.AddComponent<SegueManager>();
            }

            input = GetComponent<MojoInput>();
            if (input == null)
            {
                input = gameObject.AddComponent<MojoInput>();
            }

            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            isDestroyed = true;
        }

        public static void ScheduleUnloadResources()
        {
            MojoApplication.StartApplicationCoroutine(UnloadResourcesDeferred());
        }
        
        static IEnumerator UnloadResourcesDeferred()
        {
            // Waits one frame first, so work still running in the caller's frame ends before the
            // unload; GC.Collect runs only after the unload operation completes.
            yield return null;
            yield return Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
}
