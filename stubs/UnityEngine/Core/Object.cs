// Stand-in for the game engine's UnityEngine.Object: names, instance ids, the engine's "destroyed equals null"
// comparison, Instantiate (deep clone of a GameObject hierarchy), Destroy and the Find functions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Object, this stub has no hideFlags property.
    /// </summary>
    public class Object
    {
        private static int _nextInstanceId;

        [NonSerialized] private int _instanceId;
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] internal bool _destroyPending;
        [NonSerialized] internal bool _dontDestroyOnLoad;
        [NonSerialized] private string _name;

        public Object()
        {
            _instanceId = System.Threading.Interlocked.Decrement(ref _nextInstanceId);
            _name = string.Empty;
            EngineState.Register(this);
        }

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID()
        {
            return _instanceId;
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return CompareBaseObjects(this, o);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>As in the engine, a destroyed object compares equal to null.</summary>
        private static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = (object)a == null || a._destroyed;
            bool bNull = (object)b == null || b._destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Clone(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Cloner.Clone(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }

        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = System.Threading.Interlocked.Decrement(ref _nextInstanceId);
            copy.OnShallowCopied();
            return copy;
        }

        /// <summary>Instantiate of an asset: a subclass copies the state the copy must not share.</summary>
        internal virtual void OnShallowCopied()
        {
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the current frame (after LateUpdate).</summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj._destroyed)
            {
                return;
            }
            EngineState.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if ((object)obj == null || obj._destroyed)
            {
                return;
            }
            // allowDestroyingAssets is ignored here, while Unity refuses to destroy an asset with
            // DestroyImmediate unless it is true.
            EngineState.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if ((object)target == null)
            {
                return;
            }
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if ((object)go != null)
            {
                // For a child object this stub marks the root of its hierarchy, whereas Unity logs
                // a warning that DontDestroyOnLoad only works for root GameObjects or components
                // on them.
                go.transform.root.gameObject._dontDestroyOnLoad = true;
            }
            else
            {
                target._dontDestroyOnLoad = true;
            }
        }

        /// <summary>Called by the engine when the object is destroyed, after OnDestroy; subclasses free their state.</summary>
        internal virtual void OnEngineDestroy()
        {
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return EngineState.FindObjects(type, false).FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineState.FindObjects(typeof(T), false).Cast<T>().ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return EngineState.FindObjects(type, false).ToArray();
        }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return EngineState.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
        }
    }
}
