/*
 * Persists JSON-encoded objects as files under Unity's persistent data path. Each save or delete
 * is first recorded in a pending table and then chained onto a single run of thread-pool writes.
 * Reads check that table before the disk, so a read right after a save returns the saved bytes
 * even if the write has not finished. Completion and read callbacks are posted to the main thread
 * through ServiceRunner, and IsWriting stays true from each enqueue until that write's step ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace TorneVik.Client.Services
{
    public static class IOUtility
    {
        public static string PersistentDataPath
        {
            get { return Application.persistentDataPath; }
        }
    }

    /// <summary>
    /// Objects kept in files (JSON) under the persistent data path; a relative path is taken
    /// from there. Writes run one after another off the main thread; a read sees the latest
    /// save even before it reaches the disk. Callbacks run on the main thread.
    /// </summary>
    public static class LocalStorage
    {
        static readonly object _lock = new object();
        // Saves not yet on disk; a null value is a pending delete.
        static readonly Dictionary<string, byte[]> _pending = new Dictionary<string, byte[]>();
        /// <summary>
        /// Tail of the write chain; each Enqueue appends a continuation, so writes reach the disk
        /// in the order they were queued.
        /// </summary>
        static Task _writes = Task.CompletedTask;
        /// <summary>
        /// Writes queued and not yet finished, including ones that end up failing; guarded by
        /// _lock.
        /// </summary>
        static int _writing;

        public static bool IsWriting
        {
            get { lock (_lock) return _writing > 0; }
        }

        public static void SaveObjectAsync(string path, object value, Action callback = null)
        {
            // The full path and the bytes are fixed here on the calling thread, so later changes
            // to value do not change what is written.
            var full = FullPath(path);
            var bytes = Encode(value);
            Enqueue(full, bytes, () => WriteFile(full, bytes), callback);
        }

        public static void DeleteObject(string path)
        {
            var full = FullPath(path);
            // The null entry makes reads treat the file as missing at once, before the delete
            // itself runs.
            Enqueue(full, null, () => { if (File.Exists(full)) File.Delete(full); }, null);
        }

        public static T GetObject<T>(string path)
        {
            return Decode<T>(ReadBytes(FullPath(path)), path);
        }

        public static void GetObjectAsync<T>(string path, Action<T> callback)
        {
            GetDataAsync(path, bytes => callback(Decode<T>(bytes, path)));
        }

        /// <summary>The file's bytes, or null when it does not exist.</summary>
        public static void GetDataAsync(string path, Action<byte[]> callback)
        {
            var full = FullPath(path);
            byte[] pending;
            bool isPending;
            lock (_lock)
                isPending = _pending.TryGetValue(full, out pending);
            ServiceRunner.Ensure();
            if (isPending)
            {
                // A pending delete posts null here, the same result as a missing file.
                ServiceRunner.Post(() => callback(pending));
                return;
            }
            // The disk read runs on the thread pool; ReadBytes checks the pending table again in
            // case a save was queued in the meantime.
            Task.Run(() =>
            {
                var bytes = ReadBytes(full);
                ServiceRunner.Post(() => callback(bytes));
            });
        }

        internal static string FullPath(string path)
        {
            // Path.Combine returns a rooted path unchanged, so an absolute path skips the data
            // directory.
            return Path.Combine(IOUtility.PersistentDataPath, path);
        }

        internal static byte[] Encode(object value)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
        }

        internal static T Decode<T>(byte[] bytes, string path)
        {
            // A missing file, a pending delete and an empty file all decode to default(T); so does
            // unparsable JSON, after a warning.
            if (bytes == null || bytes.Length == 0)
                return default(T);
            try
            {
                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
            }
            catch (Exception e)
            {
                Debug.LogWarning("Could not read " + path + ": " + e.Message);
                return default(T);
            }
        }

        internal static byte[] ReadBytes(string full)
        {
            lock (_lock)
            {
                byte[] pending;
                if (_pending.TryGetValue(full, out pending))
                    return pending;
            }
            try
            {
                // Only an IOException reads as a missing file; other exceptions reach the caller.
                return File.Exists(full) ? File.ReadAllBytes(full) : null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        internal static void WriteFile(string full, byte[] bytes)
        {
            var directory = Path.GetDirectoryName(full);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            // Writing a sibling .tmp file and then moving it over the target means a partly
            // written file is never read under the real name.
            var temp = full + ".tmp";
            File.WriteAllBytes(temp, bytes);
            File.Move(temp, full, true);
        }

        static void Enqueue(string full, byte[] bytes, Action write, Action callback)
        {
            if (callback != null)
                ServiceRunner.Ensure();
            lock (_lock)
            {
                _pending[full] = bytes;
                _writing++;
                // ContinueWith starts this write only after the previous one has ended, whether or
                // not that one threw.
                _writes = _writes.ContinueWith(_ =>
                {
                    try
                    {
                        write();
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("Could not write " + full + ": " + e.Message);
                    }
                    lock (_lock)
                    {
                        byte[] latest;
                        // Reference comparison: the entry is dropped only if no newer save or
                        // delete for the same path replaced it during this write; otherwise the
                        // newer bytes stay visible to reads.
                        if (_pending.TryGetValue(full, out latest) && latest == bytes)
                            _pending.Remove(full);
                        _writing--;
                    }
                    if (callback != null)
                        ServiceRunner.Post(callback);
                }, TaskScheduler.Default);
            }
        }
    }
}
