/*
 * Caches objects as files, using LocalStorage to encode and decode them. A file's path comes from
 * the key's name and version and the shared CacheVersionSuffix. The synchronous methods read or
 * write at once. The async ones read the file on the thread pool and post the callback through
 * ServiceRunner. GetOrCreate writes the created value, so the next read finds it.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace TorneVik.Client.Services
{
    /// <summary>Names an entry of the DiskBasedCache; a new version makes older entries unused.</summary>
    public class CacheKey
    {
        public CacheKey(string name, int version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; private set; }
        public int Version { get; private set; }
    }

    /// <summary>
    /// Objects cached in files under PersistentDataPath/DiskBasedCacheDirectory. The file name
    /// holds the key's name and version and CacheVersionSuffix, so changing the suffix starts an
    /// empty cache. Async callbacks run on the main thread.
    /// </summary>
    public static class DiskBasedCache
    {
        public static string CacheVersionSuffix { get; set; }

        public static void Set(CacheKey key, object value)
        {
            // Overwrites any file already at the key's path.
            LocalStorage.WriteFile(PathOf(key), LocalStorage.Encode(value));
        }

        public static T Get<T>(CacheKey key)
        {
            return LocalStorage.Decode<T>(Read(key), key.Name);
        }

        public static T GetOrCreate<T>(CacheKey key, Func<T> create)
        {
            return DecodeOrCreate(key, Read(key), create);
        }

        public static void GetAsync<T>(CacheKey key, Action<T> callback)
        {
            // ServiceRunner.Ensure is called on the calling thread, before the work moves to the
            // pool.
            ServiceRunner.Ensure();
            Task.Run(() =>
            {
                // GetAsync decodes on the worker thread.
                var value = Get<T>(key);
                ServiceRunner.Post(() => callback(value));
            });
        }

        public static void GetOrCreateAsync<T>(CacheKey key, Func<T> create, Action<T> callback)
        {
            ServiceRunner.Ensure();
            Task.Run(() =>
            {
                // Only the file read happens on the worker, so decoding and create run inside the
                // posted callback.
                var bytes = Read(key);
                ServiceRunner.Post(() => callback(DecodeOrCreate(key, bytes, create)));
            });
        }

        static T DecodeOrCreate<T>(CacheKey key, byte[] bytes, Func<T> create)
        {
            // A file that exists is always decoded, and create runs only when the file is missing.
            if (bytes != null)
                return LocalStorage.Decode<T>(bytes, key.Name);
            var value = create();
            Set(key, value);
            return value;
        }

        static byte[] Read(CacheKey key)
        {
            var path = PathOf(key);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        static string PathOf(CacheKey key)
        {
            var name = key.Name;
            // Characters not allowed in file names become '_', so the names "a/b" and "a_b" share
            // one file.
            foreach (var c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            // Name "scores", version 2 and suffix "v1" give "scores-2-v1.json", and a null suffix
            // gives "scores-2-.json".
            return Path.Combine(IOUtility.PersistentDataPath, "DiskBasedCacheDirectory",
                name + "-" + key.Version + "-" + (CacheVersionSuffix ?? string.Empty) + ".json");
        }
    }
}
