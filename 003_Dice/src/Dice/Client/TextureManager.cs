/*
 * The sprite and texture getters all end in LoadTexture, either as a coroutine returned for the
 * caller to run or one started here on this component. LoadTexture lets one load per path run at a
 * time and takes a cached texture when there is one. Otherwise it loads from Resources, or fetches
 * bytes through LoadBytes, which reads the disk cache before downloading, then decodes and caches
 * the result. Callers hand textures back through ReleaseTexture or ReleaseSprite, which find the
 * cache key through a reverse map kept in step with the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cymetec;
using Dice.Client.Infrastructure;
using UnityEngine;
using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Loads images by URL (http, https or file) through WWW, or by resource name (no scheme)
    /// through Resources, and hands textures or sprites to callbacks. Loaded textures stay in a
    /// size-bounded reference-counted LRU cache keyed by path; downloaded bytes also go to a disk
    /// cache, except profile pictures, which can change behind the same URL. A failed load hands
    /// the callback null.
    /// </summary>
    [RegisteredSingleton]
    public class TextureManager : MonoBehaviour
    {
        /// <summary>
        /// 64 MB of decoded RGBA pixels.
        /// </summary>
        const int MaxCachedBytes = 64 * 1024 * 1024;

        RefCountedLRUCache<string, Texture2D> _textures;
        /// <summary>
        /// Reverse map from texture to its cache key, so a release by texture can reach the cache;
        /// OnEvict removes the entry before the texture is destroyed.
        /// </summary>
        Dictionary<Texture, string> _pathsByTexture = new Dictionary<Texture, string>();
        HashSet<string> _loading = new HashSet<string>();
        DiskLRUCache _diskCache;

        private void Awake()
        {
            _textures = new RefCountedLRUCache<string, Texture2D>(MaxCachedBytes);
            _textures.OnEvict = texture =>
            {
                _pathsByTexture.Remove(texture);
                Destroy(texture);
            };
            // Registered only after the cache is built, so a caller that finds this service
            // through CommonServiceFactory never meets a null cache.
            CommonServiceFactory.Register(this);
        }

        private void Start()
        {
            // The disk cache writes through BackgroundWork, which Bootstrap registers.
            if (CommonServiceFactory.GetService<BackgroundWork>() != null)
            {
                _diskCache = new DiskLRUCache("Textures");
                // Until IsReady is true, downloads bypass the disk cache instead of waiting for
                // it.
                _diskCache.Start();
            }
        }

        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused && _diskCache != null && _diskCache.IsReady)
            {
                // Saves the disk cache's changes when the app goes to the background; skipped when
                // the cache is absent or not ready.
                _diskCache.SaveChanges();
            }
        }

        private void OnDestroy()
        {
            // Reuses the pause path so changes are also saved when this object is torn down.
            OnApplicationPause(true);
        }

        public static Sprite BuildSprite(Texture2D texture, Vector4 border)
        {
            if (texture == null)
            {
                return null;
            }
            // Pivot at the centre, 100 pixels per unit and a full-rect mesh; border gives the
            // nine-slice edges in pixels.
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.FullRect, border);
        }

        public IEnumerator GetSprite(string path, Action<Sprite> handler)
        {
            return GetSprite(path, false, handler);
        }

        public IEnumerator GetSprite(string path, bool isProfilePicture, Action<Sprite> handler)
        {
            return LoadTexture(path, isProfilePicture, false, texture => handler(BuildSprite(texture, Vector4.zero)));
        }

        public void GetSpriteAsync(string path, Action<Sprite> handler)
        {
            StartCoroutine(GetSprite(path, false, handler));
        }

        public void GetSpriteAsync(string path, bool isProfilePicture, Action<Sprite> handler)
        {
            StartCoroutine(GetSprite(path, isProfilePicture, handler));
        }

        /// <summary>
        /// compress only takes effect on the load that fills the cache; a later call that finds the
        /// texture cached gets it as stored.
        /// </summary>
        public IEnumerator GetTexture(string path, Action<Texture2D> handler, bool compress)
        {
            return LoadTexture(path, false, compress, handler);
        }

        public void GetTextureAsync(string path, Action<Texture2D> handler, bool compress)
        {
            StartCoroutine(GetTexture(path, handler, compress));
        }

        /// <summary>
        /// Downloads past both caches; the caller owns the texture and destroys it.
        /// </summary>
        public IEnumerator DownloadReadableTemporaryTexture(string url, Action<Texture2D> handler)
        {
            // Kept out of _pathsByTexture, so ReleaseTexture ignores this texture; a failed
            // download reaches the handler as null.
            byte[] data = null;
            yield return Download(url, bytes => data = bytes);
            handler(DecodeTexture(url, data));
        }

        /// <summary>
        /// Drops one reference; the texture is destroyed only when the cache evicts it.
        /// </summary>
        public void ReleaseTexture(Texture texture)
        {
            string path;
            if (texture != null && _pathsByTexture.TryGetValue(texture, out path))
            {
                _textures.Release(path);
            }
        }

        public void ReleaseSprite(ref Sprite sprite)
        {
            if (sprite != null)
            {
                ReleaseTexture(sprite.texture);
                sprite = null;
            }
        }

        IEnumerator LoadTexture(string path, bool isProfilePicture, bool compress, Action<Texture2D> handler)
        {
            if (string.IsNullOrEmpty(path))
            {
                handler(null);
                yield break;
            }

            // One load per path at a time; later callers take the cached result.
            while (_loading.Contains(path))
            {
                // Waits a frame at a time; if the earlier load failed, the cache is still empty
                // and this caller loads the path itself.
                yield return null;
            }

            var texture = _textures.Get(path);
            if (texture == null)
            {
                // Marked before the first yield so callers arriving during the download wait
                // instead of starting a second one.
                _loading.Add(path);
                try
                {
                    if (!IsUrl(path))
                    {
                        texture = Resources.Load<Texture2D>(path);
                    }
                    else
                    {
                        byte[] data = null;
                        // Profile pictures pass false, so LoadBytes skips the disk cache and
                        // always goes to the network for them.
                        yield return LoadBytes(path, !isProfilePicture, bytes => data = bytes);
                        texture = DecodeTexture(path, data);
                    }

                    if (texture != null)
                    {
                        if (compress)
                        {
                            texture.Compress(false);
                        }
                        // Counted as 4 bytes per pixel even after compression: a 512 × 512 texture
                        // counts 1,048,576 bytes, so 64 of them fill MaxCachedBytes.
                        _textures.Set(path, texture, texture.width * texture.height * 4);
                        _pathsByTexture[texture] = path;
                    }
                }
                finally
                {
                    // Runs even when loading throws, so waiting callers are not left looping on
                    // this path.
                    _loading.Remove(path);
                }
            }
            handler(texture);
        }

        IEnumerator LoadBytes(string url, bool useDiskCache, Action<byte[]> handler)
        {
            // file: URLs are local already, so only remote URLs go through the disk cache.
            var diskCache = useDiskCache && _diskCache != null && _diskCache.IsReady && !url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? _diskCache : null;
            byte[] data = null;

            var cachedFile = diskCache != null ? diskCache.Get(url) : null;
            if (cachedFile != null)
            {
                yield return Download("file://" + cachedFile, bytes => data = bytes);
                if (data == null)
                {
                    // An unreadable cached file is dropped, and the bytes are fetched again from
                    // the network below.
                    diskCache.Evict(url);
                }
            }

            if (data == null)
            {
                yield return Download(url, bytes => data = bytes);
                if (data != null && diskCache != null)
                {
                    // Only a successful network download is stored: the first fetch of a URL fills
                    // the cache, and later ones read the local file.
                    diskCache.Put(url, data, null);
                }
            }
            handler(data);
        }

        IEnumerator Download(string url, Action<byte[]> handler)
        {
            using (var www = new WWW(url))
            {
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogWarning("Failed to load texture from [" + url + "]: " + www.error);
                    handler(null);
                }
                else
                {
                    handler(www.bytes);
                }
            }
        }

        static Texture2D DecodeTexture(string path, byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            // The 2 × 2 size is a placeholder; LoadImage replaces it with the image's own size
            // when it decodes PNG or JPG data.
            var texture = new Texture2D(2, 2);
            if (!texture.LoadImage(data))
            {
                Debug.LogWarning("Failed to decode texture from [" + path + "]");
                Destroy(texture);
                return null;
            }
            texture.name = path;
            return texture;
        }

        static bool IsUrl(string path)
        {
            // Anything containing "://", such as an http or file URL, counts as a URL; a name like
            // "Icons/Dice" goes to Resources.
            return path.Contains("://");
        }
    }
}
