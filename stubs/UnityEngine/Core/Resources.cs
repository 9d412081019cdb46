// Stand-in for the game engine's UnityEngine.Resources: assets from the folder "Resources" beside the running
// assembly (AppContext.BaseDirectory/Resources) or registered by the host (EngineLoop.AddResource). Text files
// (.json, .txt, .bytes, ...) load as TextAsset, a .json file fills a ScriptableObject; art is not decoded, so a
// missing or art asset is a blank placeholder (Texture2D, Sprite, AudioClip, an empty prefab, ...). A missing
// TextAsset is null, as in the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Load looks first in assets the host registered, where a GameObject yields its component for
    /// a component type. It then looks in a cache keyed by path and type that skips destroyed
    /// objects, and only after that creates the asset. Because the key holds the type,
    /// Load&lt;TextAsset&gt; and Load&lt;Object&gt; of one file give two separate objects, unlike
    /// Unity, which returns the same one.
    /// </summary>
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".md" };
        private static readonly Dictionary<string, Object> _registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();

        internal static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        internal static void Register(string path, Object asset)
        {
            GameObject go = asset as GameObject ?? (asset as Component)?.gameObject;
            if ((object)go != null)
            {
                EngineState.MakeAsset(go);
            }
            lock (_loaded)
            {
                _registered[path] = asset;
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            lock (_loaded)
            {
                Object asset;
                if (_registered.TryGetValue(path, out asset))
                {
                    return Matching(asset, systemTypeInstance);
                }
                if (_loaded.TryGetValue((path, systemTypeInstance), out asset) && !asset._destroyed)
                {
                    return asset;
                }
                asset = Create(path, systemTypeInstance);
                if ((object)asset != null)
                {
                    _loaded[(path, systemTypeInstance)] = asset;
                }
                return asset;
            }
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> found = new List<Object>();
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    string relative = Path.GetRelativePath(Folder, file).Replace('\\', '/');
                    string withoutExtension = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                    Object asset = Load(withoutExtension, systemTypeInstance);
                    if ((object)asset != null)
                    {
                        found.Add(asset);
                    }
                }
            }
            lock (_loaded)
            {
                string prefix = path.TrimEnd('/') + "/";
                found.AddRange(_registered.Where(p => path.Length == 0 || p.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    .Select(p => Matching(p.Value, systemTypeInstance)).Where(o => (object)o != null));
            }
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load runs here and the request is complete on return, unlike Unity, where it
            // finishes on a later frame.
            ResourceRequest request = new ResourceRequest(Load(path, type));
            request.Complete();
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            lock (_loaded)
            {
                // Only cache entries holding this object are dropped, so a later Load builds a new
                // one. Registered assets stay, and a GameObject or component is dropped without
                // error, whereas Unity logs an error for those.
                foreach (var key in _loaded.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToArray())
                {
                    _loaded.Remove(key);
                }
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded here; the operation is only marked complete, while Unity frees
            // assets no longer referenced.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        private static Object Matching(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            return (object)go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(Folder, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string name = Path.GetFileName(full);
            return Directory.GetFiles(dir, name + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        private static Object Create(string path, Type type)
        {
            string file = FindFile(path);
            string name = Path.GetFileName(path);
            bool isText = file != null && TextExtensions.Contains(Path.GetExtension(file).ToLowerInvariant());
            Object asset = null;
            if (isText && (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type)))
            {
                asset = new TextAsset(File.ReadAllBytes(file), name);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                if (isText && Path.GetExtension(file).ToLowerInvariant() == ".json")
                {
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                }
                asset = so;
            }
            else if (type == typeof(Object) && file == null)
            {
                return null;
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Object))
            {
                asset = Placeholder(file);
            }
            else if (type == typeof(Sprite))
            {
                Texture2D texture = Placeholder(file);
                texture.name = name;
                asset = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(AudioClip))
            {
                asset = new AudioClip(name);
            }
            else if (type == typeof(Material))
            {
                asset = new Material(Shader.Find("Standard"));
            }
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = new GameObject(name);
                EngineState.MakeAsset(prefab);
                asset = type == typeof(GameObject) ? (Object)prefab : prefab.AddComponent(type);
            }
            if ((object)asset != null)
            {
                asset.name = name;
            }
            return asset;
        }

        /// <summary>A blank texture of the image file's size (art is not decoded), or 32 by 32.</summary>
        private static Texture2D Placeholder(string file)
        {
            Texture2D texture = new Texture2D(32, 32);
            if (file != null)
            {
                texture.LoadImage(File.ReadAllBytes(file));
            }
            return texture;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        private readonly Object _asset;

        internal ResourceRequest(Object asset)
        {
            _asset = asset;
        }

        public Object asset
        {
            get { return _asset; }
        }
    }
}
