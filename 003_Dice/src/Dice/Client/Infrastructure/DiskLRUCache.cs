/*
 * Keeps downloaded content as files on disk, keyed by URL, and trims it by last access time. Start
 * loads the manifest and purges on background work, then sets IsReady. Get and Put map a URL to a
 * disk path through UrlToFilename and stamp the entry's LastAccessed. Those changes, and Evict's,
 * only mark the manifest dirty, so callers must call SaveChanges to persist them; Purge rewrites
 * the manifest itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dice.Client.LocalDtos;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
namespace Dice.Client.Infrastructure
{
    public class DiskLRUCache
    {
        /// <summary>
        /// The manifest lives in the persistent data path, outside the cache directory, and the
        /// cache name is appended after the extension: a cache named Images uses
        /// CacheManifest-v3.datImages.
        /// </summary>
        static readonly string _manifestFilename = "CacheManifest-v3.dat";
        /// <summary>
        /// 200 * 1024 * 1024 = 209,715,200 bytes.
        /// </summary>
        const ulong DefaultMaxSize = 200 * 1024 * 1024;
        string _cacheDirectory;
        /// <summary>
        /// Keyed by full disk path, which is also each entry's Filename. It is null until
        /// LoadManifest runs, so Get, Put, Evict and DeleteAll depend on Start having reached that
        /// step.
        /// </summary>
        Dictionary<string, DiskLRUCacheEntry> _cacheEntries;
        string _persistentDataPath;
        bool _isReady = false;
        string _cacheName;

        public DiskLRUCache(string cacheName = "")
        {
            _cacheName = cacheName;
            _persistentDataPath = IOUtility.PersistentDataPath;
            _cacheDirectory = Path.Combine(_persistentDataPath, "RemoteContentCache" + cacheName);
            MaxSize = DefaultMaxSize;
        }

        public ulong MaxSize { get; set; }
        public string CacheDirectory { get { return _cacheDirectory; } }

        /// <summary>
        /// Removes the manifest, every file directly inside the cache directory, and all in-memory
        /// entries. Subdirectories are left alone.
        /// </summary>
        public void DeleteAll()
        {
            if (File.Exists(ManifestFilename))
            {
                File.Delete(ManifestFilename);
            }

            foreach (var fileName in Directory.GetFiles(_cacheDirectory))
            {
                File.Delete(fileName);
            }
            lock (_cacheEntries)
            {
                _cacheEntries.Clear();
            }
        }

        public bool IsReady { get { return _isReady; } }

        public void Stop()
        {
            _isReady = false;
        }

        public void Start()
        {
            // The first delegate runs as background work and the second runs when it finishes, so
            // IsReady turns true only after the manifest is loaded and purged. A failure to create
            // the directory is logged, and loading continues anyway.
            CommonServiceFactory.GetService<Cymetec.BackgroundWork>().ScheduleBackgroundWork(() =>
            {
                if (!Directory.Exists(_cacheDirectory))
                {
                    try
                    {
                        Directory.CreateDirectory(_cacheDirectory);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to initialize cache directory; won't be able to locally cache content:" + e);
                    }
                }
                // LoadManifest must come first because it guarantees _cacheEntries is non-null
                // before Purge sums over it.
                LoadManifest();
                Purge();
            },
            () =>
            {
                _isReady = true;
            }

            );
        }

        string ManifestFilename
        {
            get { return Path.Combine(_persistentDataPath, _manifestFilename + _cacheName); }
        }

        void LoadManifest()
        {
            if (File.Exists(ManifestFilename))
            {
                try
                {
                    // A read that throws is logged and ignored, and a null result is skipped. In
                    // either case the null check below supplies an empty map.
                    var ondiskCollection = LocalStorage.GetObject<DiskLRUCacheCollection>(ManifestFilename);
                    if (ondiskCollection != null)
                    {
                        _cacheEntries = ondiskCollection.Entries;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Failed to read cache manifest, will continue without it: " + e);
                    // Not fatal; just have to populate the cache again.
                }
            }

            if (_cacheEntries == null)
            {
                _cacheEntries = new Dictionary<string, DiskLRUCacheEntry>();
            }
        }

        void SaveManifest()
        {
            var filename = ManifestFilename;
            // Copying into a new dictionary keeps later changes to _cacheEntries out of the map
            // being saved asynchronously. The entry objects themselves are shared.
            DiskLRUCacheCollection diskCollection = new DiskLRUCacheCollection()
            {
                Entries = new Dictionary<string, DiskLRUCacheEntry>(_cacheEntries)
            };

            LocalStorage.SaveObjectAsync(filename, diskCollection);
        }

        void Purge()
        {
            // Determine total size
            ulong totalSize = 0;
            foreach (var item in _cacheEntries.Values)
            {
                totalSize += item.Size;
            }

            if (totalSize > MaxSize)
            {
                ulong targetSize = MaxSize / 2; // Delete until we're at 1/2 of max size. 
                // If we only deleted until we're under max size we'd 
                // just be doing this against for every byte downloaded.
                // Getting down to 1/2 of max gives us breathing room here.

                var toSort = new List<DiskLRUCacheEntry>(_cacheEntries.Values);
                // The comparer orders by LastAccessed ascending, so the least recently used
                // entries go first. With the default max and 250 MiB recorded, entries are removed
                // until at most 104,857,600 bytes remain.
                toSort.Sort(new DiskLRUCacheEntryComparer());
                for (var i = 0; i < toSort.Count && totalSize > targetSize; i++)
                {
                    var item = toSort[i];
                    try
                    {
                        File.Delete(item.Filename);
                        // Size is subtracted only when the delete succeeds, but the entry leaves
                        // the map either way. A file that fails to delete therefore keeps the loop
                        // moving on to newer entries.
                        totalSize -= item.Size;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to purge expired cache content file " + item.Filename + ": " + e);
                    }
                    _cacheEntries.Remove(item.Filename);
                }
                SaveManifest(); // Rewrite manifest after purge.
            }
        }

        bool _isManifestDirty = false;

        /// <summary>
        /// Writes the manifest only if Get, Put or Evict changed entries since the last save;
        /// otherwise it does nothing.
        /// </summary>
        public void SaveChanges()
        {
            if (_isManifestDirty)
            {
                SaveManifest();
                _isManifestDirty = false;
            }
        }

        string UrlToFilename(string url)
        {
            var filename = url;
            var protocolPos = filename.IndexOf("//", StringComparison.InvariantCulture);
            if (protocolPos >= 0)
            {
                filename = filename.Substring(protocolPos + 2);
            }
            
            filename = filename.Replace("%", string.Empty).Replace("?", "_").Replace("&", "_").Replace("/", "_");
            return Path.Combine(_cacheDirectory, filename);
        }

        /// <summary>
        /// Returns the disk path for a cached URL, or null if there is no entry. A hit refreshes
        /// LastAccessed, which reaches disk only on SaveChanges.
        /// </summary>
        public string Get(string url)
        {
            var filename = UrlToFilename(url);
            DiskLRUCacheEntry entry = null;
            _cacheEntries.TryGetValue(filename, out entry);

            if (entry != null)
            {
                entry.LastAccessed = NetworkService.ApproximateServerTime;
                _isManifestDirty = true;
                return entry.Filename;
            }

            return null;
        }

        public string Put(string url, byte[] data, string contentType)
        {
            string diskPath = null;

            // A null or empty URL or data array is logged and returns null, with nothing stored.
            if (String.IsNullOrEmpty(url) || data == null || data.Length == 0)
            {
                Debug.LogWarning("Ignoring attempt to put empty cache entry");
            }
            else
            {
                diskPath = UrlToFilename(url);
                DiskLRUCacheEntry entry = null;
                _cacheEntries.TryGetValue(diskPath, out entry);
                // An existing entry keeps the Size it was first recorded with; only a new entry
                // takes the length of data.
                if (entry == null)
                {
                    entry = new DiskLRUCacheEntry()
                        {
                            Filename = diskPath,
                            Size = (ulong) data.Length
                        };
                    _cacheEntries[entry.Filename] = entry;
                }

                entry.LastAccessed = NetworkService.ApproximateServerTime;
                // The write is queued as background work, so the returned path can reach the
                // caller before the bytes are on disk.
                CommonServiceFactory.GetService<Cymetec.BackgroundWork>().ScheduleBackgroundWork(() =>
                {
                    File.WriteAllBytes(entry.Filename, data);
                });
                _isManifestDirty = true;
            }
            return diskPath;
        }

        /// <summary>
        /// Drops the entry even when deleting the file throws.
        /// </summary>
        public void Evict(string url)
        {
            var diskPath = UrlToFilename(url);
            var exists = File.Exists(diskPath);
            if (exists)
            {
                try
                {
                    File.Delete(diskPath);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("Failed to delete cached content during evict for " +  diskPath + ": " + e);
                    // Not a high priority item; the file could be deleted later.
                }
            }
            _cacheEntries.Remove(diskPath);
            _isManifestDirty = true;
        }
    }

    public class DiskLRUCacheEntryComparer : IComparer<DiskLRUCacheEntry>
    {
        /// <summary>
        /// Compares only LastAccessed, earliest first.
        /// </summary>
        public int Compare(DiskLRUCacheEntry x, DiskLRUCacheEntry y)
        {
            return x.LastAccessed.CompareTo(y.LastAccessed);
        }
    }
}
