// Stand-in for the Leanplum SDK's LeanplumUnityHelper (LeanplumSDK): the component, on its own object, that
// calls the SDK's callbacks from the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LeanplumSDK
{
    public class LeanplumUnityHelper : MonoBehaviour
    {
        private static LeanplumUnityHelper _instance;

        private readonly Queue<Action> _pending = new Queue<Action>();

        public static LeanplumUnityHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("LeanplumUnityHelper").AddComponent<LeanplumUnityHelper>();
                }
                return _instance;
            }
        }

        internal void Enqueue(Action action)
        {
            lock (_pending)
            {
                _pending.Enqueue(action);
            }
        }

        private void Update()
        {
            while (true)
            {
                Action action;
                lock (_pending)
                {
                    if (_pending.Count == 0)
                    {
                        return;
                    }
                    action = _pending.Dequeue();
                }
                action();
            }
        }
    }
}
