// Stand-in for the game engine's UnityEngine.MonoBehaviour: the engine calls its messages (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy, ...) by name; it runs coroutines and delayed invokes.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Engine bookkeeping of the messages already delivered.
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _onEnableCalled;
        [NonSerialized] internal bool _started;
        [NonSerialized] internal int _order;

        internal override void OnEnabledChanged()
        {
            EngineState.RefreshEnabled(this);
        }

        // ---- Coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            return Scheduler.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = EngineState.InvokeMethod(this, methodName, value, value != null) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!", this);
                return null;
            }
            return Scheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Scheduler.Stop(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Scheduler.Stop(this, routine);
        }

        public void StopCoroutine(string methodName)
        {
            Scheduler.Stop(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Scheduler.StopAll(this);
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            // Unlike Unity's MonoBehaviour, this stub has no InvokeRepeating, so only one-shot
            // delayed calls can be scheduled.
            Scheduler.AddInvoke(this, methodName, time);
        }

        public void CancelInvoke()
        {
            Scheduler.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Scheduler.CancelInvoke(this, methodName);
        }

        public bool IsInvoking()
        {
            return Scheduler.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return Scheduler.IsInvoking(this, methodName);
        }
    }

    public class UnityException : SystemException
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }

        public UnityException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
