// Stand-in for the game engine's object registry and message dispatch (not an engine API): keeps the live
// GameObjects, delivers Awake/OnEnable/OnDisable/OnDestroy, sends messages by name through reflection and
// destroys objects at the end of the frame, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    internal static class EngineState
    {
        internal static readonly List<GameObject> GameObjects = new List<GameObject>();
        private static readonly List<Object> _otherObjects = new List<Object>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> _delayedDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();
        private static int _nextOrder;
        private static Thread _mainThread;

        internal static readonly EngineSynchronizationContext SyncContext = new EngineSynchronizationContext();

        internal static bool IsMainThread
        {
            get { return _mainThread == null || Thread.CurrentThread == _mainThread; }
        }

        /// <summary>The first thread that touches the scene (or calls the frame loop) is the main thread.</summary>
        internal static void EnsureMainThread()
        {
            if (_mainThread == null)
            {
                SetMainThread();
            }
        }

        internal static void SetMainThread()
        {
            _mainThread = Thread.CurrentThread;
            SyncContext.MainThread = _mainThread;
            if (SynchronizationContext.Current != SyncContext)
            {
                SynchronizationContext.SetSynchronizationContext(SyncContext);
            }
        }

        internal static void Register(Object o)
        {
            lock (_otherObjects)
            {
                if (o is GameObject g)
                {
                    GameObjects.Add(g);
                }
                else if (o is ScriptableObject)
                {
                    _otherObjects.Add(o);
                }
            }
        }

        /// <summary>Takes a hierarchy out of the scene and keeps it as an asset (a prefab), as Resources holds it.</summary>
        internal static void MakeAsset(GameObject go)
        {
            foreach (GameObject g in go.SelfAndDescendants(true))
            {
                g._isAsset = true;
                RemoveRef(GameObjects, g);
            }
        }

        // Lists of engine objects are searched by reference: a destroyed Object equals null and every other
        // destroyed Object under the engine's comparison.
        internal static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexOfRef(list, item);
            if (i >= 0)
            {
                list.RemoveAt(i);
            }
        }

        internal static int RootIndex(GameObject go)
        {
            return IndexOfRef(GameObjects.Where(g => (object)g.transform._parent == null).ToList(), go);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                return GameObjects.Where(g => !g._destroyed && (includeInactive || g.activeInHierarchy)).ToList();
            }
            List<Object> found = new List<Object>();
            // For type Object the result here holds only components of scene GameObjects and
            // registered ScriptableObjects, not the GameObjects themselves, unlike Unity, whose
            // FindObjectsOfType(typeof(Object)) also returns GameObjects and other loaded objects.
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
            {
                foreach (GameObject g in GameObjects.ToArray())
                {
                    if (!g._destroyed && (includeInactive || g.activeInHierarchy))
                    {
                        found.AddRange(g._components.Where(type.IsInstanceOfType));
                    }
                }
            }
            lock (_otherObjects)
            {
                found.AddRange(_otherObjects.Where(o => !o._destroyed && type.IsInstanceOfType(o)));
            }
            return found;
        }

        // ---- Components and activation ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go._destroyed)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            if (type == typeof(RectTransform))
            {
                return ToRectTransform(go);
            }
            if (type.GetCustomAttributes(typeof(DisallowMultipleComponent), true).Length > 0 && (object)go.GetComponent(type) != null)
            {
                Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && (object)go.GetComponent(required) == null)
                    {
                        AddComponent(go, required);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = go;
            go._components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                AddBehaviour(mb);
                if (go.activeInHierarchy)
                {
                    Awake(mb);
                    Enable(mb);
                }
            }
            return c;
        }

        internal static void AddBehaviour(MonoBehaviour mb)
        {
            mb._order = _nextOrder++;
            Behaviours.Add(mb);
        }

        /// <summary>As in the engine, adding a RectTransform replaces the plain Transform of the object.</summary>
        private static RectTransform ToRectTransform(GameObject go)
        {
            Transform old = go.transform;
            RectTransform rt = old as RectTransform;
            if ((object)rt != null)
            {
                return rt;
            }
            rt = new RectTransform();
            rt._gameObject = go;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt._parent = old._parent;
            if ((object)old._parent != null)
            {
                List<Transform> siblings = old._parent._children;
                siblings[IndexOfRef(siblings, old)] = rt;
            }
            rt._children = old._children;
            foreach (Transform child in rt._children)
            {
                child._parent = rt;
            }
            old._children = new List<Transform>();
            old._parent = null;
            old._destroyed = true;
            go._components[0] = rt;
            rt.localPosition = old.m_LocalPosition;
            return rt;
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb._awoken)
            {
                return;
            }
            mb._awoken = true;
            CallMessage(mb, "Awake");
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (!mb._onEnableCalled && !mb._destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
            {
                mb._onEnableCalled = true;
                CallMessage(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                CallMessage(mb, "OnDisable");
            }
        }

        internal static void RefreshEnabled(MonoBehaviour mb)
        {
            if (mb._destroyed || (object)mb.gameObject == null || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled)
            {
                Awake(mb);
                Enable(mb);
            }
            else
            {
                Disable(mb);
            }
        }

        /// <summary>After SetActive or a change of parent: Awake/OnEnable or OnDisable down the hierarchy.</summary>
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive)
            {
                return;
            }
            foreach (GameObject g in go.Subtree(false).ToList())
            {
                if (now && !g.activeInHierarchy)
                {
                    continue;
                }
                foreach (MonoBehaviour mb in g._components.OfType<MonoBehaviour>().ToArray())
                {
                    if (now)
                    {
                        Awake(mb);
                        Enable(mb);
                    }
                    else
                    {
                        Disable(mb);
                        Scheduler.StopAll(mb);
                    }
                }
            }
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f)
            {
                _delayedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
            else if (!obj._destroyPending)
            {
                obj._destroyPending = true;
                _destroyQueue.Add(obj);
            }
        }

        internal static void ProcessDestroys()
        {
            for (int i = _delayedDestroys.Count - 1; i >= 0; i--)
            {
                if (_delayedDestroys[i].Value <= Time.time)
                {
                    ScheduleDestroy(_delayedDestroys[i].Key, 0f);
                    _delayedDestroys.RemoveAt(i);
                }
            }
            while (_destroyQueue.Count > 0)
            {
                Object[] batch = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if ((object)c != null)
            {
                if (c is Transform && (object)c.gameObject != null)
                {
                    Debug.LogError("Destroying the transform component is not allowed. Destroy the GameObject instead.");
                    return;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null)
                {
                    Disable(mb);
                    if (mb._awoken)
                    {
                        mb._awoken = false;
                        CallMessage(mb, "OnDestroy");
                    }
                    Scheduler.StopAll(mb);
                    Scheduler.CancelInvoke(mb, null);
                }
                if ((object)c.gameObject != null)
                {
                    RemoveRef(c.gameObject._components, c);
                }
                c._destroyed = true;
                c.OnEngineDestroy();
                return;
            }
            obj._destroyed = true;
            lock (_otherObjects)
            {
                RemoveRef(_otherObjects, obj);
            }
            obj.OnEngineDestroy();
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = go.SelfAndDescendants(true).ToList();
            if (go.activeInHierarchy)
            {
                foreach (GameObject g in go.Subtree(false).ToList())
                {
                    foreach (MonoBehaviour mb in g._components.OfType<MonoBehaviour>().ToArray())
                    {
                        Disable(mb);
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (MonoBehaviour mb in g._components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb._awoken)
                    {
                        mb._awoken = false;
                        CallMessage(mb, "OnDestroy");
                    }
                }
            }
            Transform parent = go.transform._parent;
            if ((object)parent != null)
            {
                RemoveRef(parent._children, go.transform);
                go.transform._parent = null;
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components)
                {
                    c._destroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if ((object)mb != null)
                    {
                        Scheduler.StopAll(mb);
                        Scheduler.CancelInvoke(mb, null);
                    }
                    c.OnEngineDestroy();
                }
                g._destroyed = true;
                RemoveRef(GameObjects, g);
            }
        }

        /// <summary>Destroys every GameObject (DontDestroyOnLoad too when asked) at once.</summary>
        internal static void DestroyAllRoots(bool includeDontDestroyOnLoad)
        {
            foreach (GameObject g in GameObjects.Where(g => (object)g.transform._parent == null).ToArray())
            {
                if (includeDontDestroyOnLoad || !g._dontDestroyOnLoad)
                {
                    DestroyNow(g);
                }
            }
        }

        internal static void ResetAll()
        {
            DestroyAllRoots(true);
            _destroyQueue.Clear();
            _delayedDestroys.Clear();
            Behaviours.Clear();
            lock (_otherObjects)
            {
                _otherObjects.Clear();
            }
        }

        // ---- Messages by name ----

        private static MethodInfo[] Methods(Type type, string name)
        {
            lock (_methods)
            {
                MethodInfo[] found;
                if (!_methods.TryGetValue((type, name), out found))
                {
                    List<MethodInfo> list = new List<MethodInfo>();
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                    {
                        list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1));
                    }
                    found = list.ToArray();
                    _methods[(type, name)] = found;
                }
                return found;
            }
        }

        private static MethodInfo FindMethod(Type type, string name, object value, bool hasValue)
        {
            MethodInfo[] candidates = Methods(type, name);
            if (hasValue)
            {
                foreach (MethodInfo m in candidates)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        return m;
                    }
                }
            }
            return candidates.FirstOrDefault(m => m.GetParameters().Length == 0) ?? candidates.FirstOrDefault();
        }

        /// <summary>An engine message (no argument); a message that returns IEnumerator runs as a coroutine.</summary>
        internal static void CallMessage(MonoBehaviour mb, string name)
        {
            MethodInfo[] candidates = Methods(mb.GetType(), name);
            if (candidates.Length == 0)
            {
                return;
            }
            MethodInfo m = candidates.FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null)
            {
                return;
            }
            object result = Call(mb, m, null);
            if (result is IEnumerator routine && !mb._destroyed)
            {
                Scheduler.Start(mb, routine, null);
            }
        }

        internal static void CallScriptableMessage(ScriptableObject so, string name)
        {
            MethodInfo m = Methods(so.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m != null)
            {
                Call(so, m, null);
            }
        }

        /// <summary>An engine message with one argument (OnApplicationPause(bool), ...); false when mb has no such method.</summary>
        internal static bool CallMessage(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, value, true);
            if (m == null)
            {
                return false;
            }
            Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            return true;
        }

        /// <summary>Calls a method by name (Invoke, StartCoroutine(string)); logs as the engine does when it is missing.</summary>
        internal static object InvokeMethod(MonoBehaviour mb, string name, object value, bool hasValue)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, value, hasValue);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.", mb);
                return null;
            }
            return Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
        }

        private static object Call(Object mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(m.IsStatic ? null : mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
            }
            catch (Exception e)
            {
                Debug.LogException(e, mb);
            }
            return null;
        }

        internal static void SendMessage(IList<GameObject> targets, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject g in targets)
            {
                if (g._destroyed || !g.activeInHierarchy)
                {
                    continue;
                }
                foreach (MonoBehaviour mb in g._components.OfType<MonoBehaviour>().ToArray())
                {
                    if (CallMessage(mb, methodName, value))
                    {
                        received = true;
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>A message with an argument to every active behaviour (OnApplicationPause, OnApplicationFocus, ...).</summary>
        internal static void SendToAll(string name, object value, bool hasValue)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (!mb._destroyed && mb.isActiveAndEnabled)
                {
                    if (hasValue)
                    {
                        CallMessage(mb, name, value);
                    }
                    else
                    {
                        CallMessage(mb, name);
                    }
                }
            }
        }
    }

    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException()
        {
        }

        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
