using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace TorneVik.Client.Services
{
    /// <summary>
    /// The framework's hold on the engine's frame loop: each frame it starts queued requests and
    /// runs, on the main thread, the callbacks that background work (HTTP, disk) has posted.
    /// TorneVikServices.Initialize adds it to the host's GameObject; used before that, it makes
    /// its own GameObject.
    /// </summary>
    public class ServiceRunner : MonoBehaviour
    {
        static readonly ConcurrentQueue<Action> _mainThreadWork = new ConcurrentQueue<Action>();
        static ServiceRunner _instance;

        internal static void Post(Action work)
        {
            _mainThreadWork.Enqueue(work);
        }

        internal static void Ensure(MonoBehaviour host = null)
        {
            if (_instance != null)
                return;
            GameObject go;
            if (host != null)
            {
                go = host.gameObject;
            }
            else
            {
                go = new GameObject("TorneVikServices");
                DontDestroyOnLoad(go);
            }
            _instance = go.AddComponent<ServiceRunner>();
        }

        void Update()
        {
            NetworkService.StartQueuedRequests();
            // Only the work present at the start of the frame runs now; work it posts waits for
            // the next frame.
            int count = _mainThreadWork.Count;
            Action work;
            while (count-- > 0 && _mainThreadWork.TryDequeue(out work))
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    Debug.LogError("Callback failed: " + e);
                }
            }
        }

        void OnDestroy()
        {
            if (ReferenceEquals(_instance, this))
                _instance = null;
        }
    }
}
