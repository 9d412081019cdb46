// Stand-in for the game engine's UnityEngine.GameObject: a named, taggable holder of components in a
// Transform hierarchy, active or not; adding components delivers Awake/OnEnable as the engine does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] private string _tag = "Untagged";
        [NonSerialized] internal int _sceneHandle;
        [NonSerialized] internal bool _isAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool withTransform)
        {
            EngineState.EnsureMainThread();
            base.name = name;
            _sceneHandle = SceneManager.CreationHandle;
            if (withTransform)
            {
                _components.Add(Transform.CreateFor(this));
            }
        }

        public Transform transform
        {
            get { return _components.Count > 0 ? _components[0] as Transform : null; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return _tag; }
            // Any string is stored as the tag, with null or empty becoming "Untagged"; Unity
            // throws when the tag is not defined in its tag list.
            set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public Scene scene
        {
            get { return transform.root.gameObject._dontDestroyOnLoad ? Scene.DontDestroyOnLoadScene : new Scene(_sceneHandle); }
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || !_activeSelf || _isAsset)
                {
                    return false;
                }
                Transform parent = transform?.parent;
                return (object)parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            _activeSelf = value;
            EngineState.ActivationChanged(this, was);
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return EngineState.AddComponent(this, componentType);
        }

        /// <summary>
        /// Any T is searched for and a miss gives default; Unity throws an ArgumentException when T
        /// is neither a Component type nor an interface.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(type.IsInstanceOfType);
        }

        public Component GetComponent(string type)
        {
            return _components.FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type);
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            return _components.OfType<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(_components.OfType<T>());
        }

        public Component[] GetComponents(Type type)
        {
            return _components.Where(type.IsInstanceOfType).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g._components).OfType<T>().FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g._components).FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g._components).OfType<T>().ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return SelfAndDescendants(includeInactive).SelectMany(g => g._components).Where(type.IsInstanceOfType).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return SelfAndAncestors(includeInactive).SelectMany(g => g._components).OfType<T>().FirstOrDefault();
        }

        public Component GetComponentInParent(Type type)
        {
            return SelfAndAncestors(false).SelectMany(g => g._components).FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return SelfAndAncestors(includeInactive).SelectMany(g => g._components).OfType<T>().ToArray();
        }

        public void GetComponentsInParent<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInParent<T>(includeInactive));
        }

        public Component[] GetComponentsInParent(Type type)
        {
            return GetComponentsInParent(type, false);
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            return SelfAndAncestors(includeInactive).SelectMany(g => g._components).Where(type.IsInstanceOfType).ToArray();
        }

        /// <summary>This object and its descendants, depth first; inactive ones (and below) only when asked.</summary>
        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            foreach (GameObject g in Subtree(includeInactive))
            {
                yield return g;
            }
        }

        /// <summary>As SelfAndDescendants, whether or not this object is active: below it, inactive ones only when asked.</summary>
        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            Stack<GameObject> stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                GameObject g = stack.Pop();
                yield return g;
                List<Transform> children = g.transform._children;
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    GameObject child = children[i].gameObject;
                    if (includeInactive || child._activeSelf)
                    {
                        stack.Push(child);
                    }
                }
            }
        }

        private IEnumerable<GameObject> SelfAndAncestors(bool includeInactive)
        {
            for (Transform t = transform; (object)t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    yield return t.gameObject;
                }
            }
        }

        // ---- Messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            EngineState.SendMessage(new[] { this }, methodName, value, options);
        }

        public void SendMessageUpwards(string methodName)
        {
            SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, object value)
        {
            SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            SendMessageUpwards(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            EngineState.SendMessage(SelfAndAncestors(false).ToList(), methodName, value, options);
        }

        public void BroadcastMessage(string methodName)
        {
            BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            EngineState.SendMessage(SelfAndDescendants(false).ToList(), methodName, parameter, options);
        }

        // ---- Find ----

        /// <summary>An active GameObject by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                bool rootOnly = name.StartsWith("/");
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in EngineState.GameObjects.Where(g => (object)g.transform.parent == null && g.name == parts[0]))
                {
                    Transform found = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                    if ((object)found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                if (rootOnly)
                {
                    return null;
                }
                string[] all = name.Split('/');
                foreach (GameObject g in EngineState.GameObjects.Where(g => g.name == all[0] && g.activeInHierarchy))
                {
                    Transform found = g.transform.Find(string.Join("/", all.Skip(1)));
                    if ((object)found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            return EngineState.GameObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws a
            // UnityException for it.
            return EngineState.GameObjects.FirstOrDefault(g => g._tag == tag && g.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array here, where Unity throws.
            return EngineState.GameObjects.Where(g => g._tag == tag && g.activeInHierarchy).ToArray();
        }
    }
}
