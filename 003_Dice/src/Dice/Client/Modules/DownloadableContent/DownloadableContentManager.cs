using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client.Modules.DownloadableContent
{
    [RegisteredSingleton]
    public class DownloadableContentManager : MonoBehaviour
    {
        private const string _cachedContentManifestVersionPrefsKey = "DownloadableContentManager.ContentVersion";

        /// <summary>
        /// Registers before any Start runs so other services can look this manager up early, and
        /// makes sure the content root exists.
        /// </summary>
        private void Awake()
        {
            CommonServiceFactory.Register(this);

            if (!Directory.Exists(CachedContentDataDirectory))
                Directory.CreateDirectory(CachedContentDataDirectory);
        }

        private IEnumerator Start()
        {
            var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
            // Requests need initialized services and a ready player, so nothing is loaded until
            // both hold.
            yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);

            // Restores the last manifest version so the server request can report what is already
            // cached.
            _cachedContentManifestVersion = PlayerPrefs.GetString(_cachedContentManifestVersionPrefsKey, null);
            LoadCachedContentManifest();

            // After the startup load, the manifest is refreshed once every
            // refreshContentManifestPeriodSeconds (3600 s) for the life of the component.
            while (true)
            {
                yield return new WaitForSeconds(refreshContentManifestPeriodSeconds);
                UpdateContent();
            }
        }

        #region IDownloadableContentManager

        /// <summary>
        /// Update our downloadable content.  This checks the currently cached downloadable content
        /// version against the content server, and will automatically queue new content for download
        /// if the versions don't match.
        /// </summary>
        [ContextMenu("Update Content Manifest")]
        public void UpdateContent()
        {
            // Crippled devices always ask for the iPhone, low-fidelity content set regardless of
            // the real device.
            var formFactor = DeviceQualityManager.IsCrippledDevice ? FormFactor.Smartphone : (FormFactor)TorneVik.Client.Services.DeviceInfo.Instance.FormFactor;
            var fidelityType = DeviceQualityManager.IsCrippledDevice ? FidelityType.Low : (FidelityType)TorneVik.Client.Services.DeviceInfo.Instance.Fidelity;

            var getContentRequest = CommonServiceFactory.GetService<Dice.Client.Modules.Networking.DiceNetworkRequestFactory>().GetContent(formFactor, fidelityType, _cachedContentManifestVersion, (response) =>
            {
                if (response.Error != null)
                {
                    Debug.LogError("Error refreshing downloadable content manifest: " + response.Error);
                    return;
                }

                // Only a changed version rebuilds the manifest; an equal version keeps the one
                // already loaded.
                if (response.Data.Version != _cachedContentManifestVersion)
                {
                    // if the content manifest has changed, we should also purge the downloaded content
                    PurgeCachedContentData();

                    HandleGetContentResponse(response.Data);

                    // and finally, save the new manifest in the data store so we don't have to refresh it next time we start up
                    LocalStorage.SaveObjectAsync(CachedContentManifestFilename, response.Data, null);
                }

                // Set even when the version is unchanged, so a matching cached manifest still
                // counts as ready.
                _isContentReady = true;
            });

            NetworkService.QueueNetworkRequest(getContentRequest);
        }
        #endregion

        #region Mirrored IDownloadableContentManager calls

        /// <summary>
        /// Gets a ContentManifestItem by name.  To avoid hard-coding download URLs in the
        /// client binary, we use this to retrieve details about an item given a user-friendly
        /// name.  If null is returned, that means we don't have a content catalog.
        /// </summary>
        /// <param name="name">Name of the Content Item to retrieve (typically includes the file path inside downloaded content)</param>
        /// <returns>A ContentItem describing the file, or null if we don't have a content catalog or an item by that name.</returns>
        public ContentItem GetContentManifestItem(string name)
        {
            ContentItem ret = null;
            _contentManifest.TryGetValue(name, out ret);
            return ret;
        }

        /// <summary>
        /// Checks whether a given manifest item exists
        /// </summary>
        /// <param name="name">The manifest name of the item</param>
        public bool HasContentManifestItem(string name)
        {
            return _contentManifest.ContainsKey(name);
        }

        /// <summary>
        /// Polls each frame until the other deployment of the same item finishes, then retries,
        /// which then usually finds the directory cached.
        /// </summary>
        private IEnumerator WaitForDeployment(ContentItem manifestItem, Action<bool> onComplete)
        {
            yield return new WaitWhile(() => _pendingDeployments.Contains(manifestItem.Item));
            Deploy(manifestItem, onComplete);
        }

        /// <summary>
        /// Calls onComplete exactly once with whether the item's directory is present; an item name
        /// is in _pendingDeployments only while its download runs, so concurrent calls share one
        /// download.
        /// </summary>
        private void Deploy(ContentItem manifestItem, Action<bool> onComplete)
        {
            if (manifestItem == null || manifestItem.Item == null)
                onComplete(false);
            
            else if (_pendingDeployments.Contains(manifestItem.Item))
                StartCoroutine(WaitForDeployment(manifestItem, onComplete));

            else
            {
                _pendingDeployments.Add(manifestItem.Item);

                // First, check if we have the content cached
                var deploymentPath = GetCachedContentDataDirectory(manifestItem.Item);
                // An existing directory counts as fully deployed; its contents are not checked
                // here.
                if (Directory.Exists(deploymentPath))
                {
                    _pendingDeployments.Remove(manifestItem.Item);
                    onComplete(true);
                    return;
                }

                // We don't have it, proceed to download and extract the content
                try
                {
                    // The catch only sees exceptions thrown while starting the coroutine; failures
                    // after its first yield come back through the callback as false.
                    StartCoroutine(ExtractContentToDisk(manifestItem, success =>
                    {
                        _pendingDeployments.Remove(manifestItem.Item);
                        onComplete(success);
                    }));
                }
                catch (Exception e)
                {
                    Debug.LogError("Failed to deploy downloadable content: " + e.Message);

                    // Cleanup
                    if (Directory.Exists(deploymentPath))
                    {
                        try
                        {
                            FileUtility.DeleteDirectory(deploymentPath);
                        }
                        catch (Exception innerException)
                        {
                            Debug.LogError("Failed to cleanup download directory after deployment failed: " + innerException.Message);
                        }
                    }

                    _pendingDeployments.Remove(manifestItem.Item);
                    onComplete(false);
                }
            }
        }

        /// <summary>
        /// Trigger the download of a content item.  This call will automatically check for a cached version,
        /// and can be safely called even if the content is already cached.  If the content is not cached
        /// locally, it will be downloaded asynchronously and the deployment will be triggered by the
        /// callback completing successfully.
        /// </summary>
        public void GetContentFilename(ContentItem manifestItem, string contentPath, Action<string> callback)
        {
            Deploy(manifestItem, isDeployed =>
            {
                if (!isDeployed)
                {
                    callback(null);
                }
                else
                {
                    var ret = GetCachedContentDataFilename(manifestItem.Item, contentPath);
                    if (!File.Exists(ret))
                    {
                        // if the file doesn't exist, check for a high-res version with an '@2x' suffix
                        var retHighRes = ret.Replace(".png", "@2x.png").Replace(".jpg", "@2x.jpg");
                        if (File.Exists(retHighRes))
                            ret = retHighRes;
                    }

                    // When neither name exists the item directory is removed, so the next request
                    // downloads it again.
                    if (!File.Exists(ret))
                    {
                        // we have the directory but not the file, somehow. This may have been caused
                        // by us overwriting the downloadable content directories with an update from iTunes.
                        // firstly, delete the entire downloaded contents directory.
                        if (Directory.Exists(GetCachedContentDataDirectory(manifestItem.Item)))
                            FileUtility.DeleteDirectory(GetCachedContentDataDirectory(manifestItem.Item));

                        ret = null;
                    }

                    callback(ret);
                }
            });
        }

        /// <summary>
        /// Trigger the download of a content item.  This call will automatically check for a cached version,
        /// and can be safely called even if the content is already cached.  If the content is not cached
        /// locally, it will be downloaded asynchronously and the deployment will be triggered by the
        /// callback completing successfully.
        /// </summary>
        public void GetContentData(ContentItem manifestItem, string contentPath, Action<byte[]> callback)
        {
            Deploy(manifestItem, isDeployed =>
            {
                if (!isDeployed)
                {
                    callback(null);
                    return;
                }

                var filename = GetCachedContentDataFilename(manifestItem.Item, contentPath);
                if (!File.Exists(filename))
                {
                    // if the file doesn't exist, check for a high-res version with an '@2x' suffix
                    var filenameHighRes = filename.Replace(".png", "@2x.png").Replace(".jpg", "@2x.jpg");
                    if (File.Exists(filenameHighRes))
                        filename = filenameHighRes;
                }

                LocalStorage.GetDataAsync(filename, bytes =>
                {
                    if (bytes == null)
                        Debug.LogWarning("Failed to load deployed content from " + filename);

                    callback(bytes);
                });
            });
        }

        #endregion

        #region Private DownloadableContentManager members
        private IEnumerator ExtractContentToDisk(ContentItem manifestItem, Action<bool> callback)
        {
            var url = manifestItem.Url;
            // Only '>' is escaped; other characters in the URL are passed through unchanged.
            if (url.Contains(">"))
                url = url.Replace(">", "%3E");

            yield return StartCoroutine(NetworkService.DownloadRawContent(url, bytes =>
            {
                if (bytes == null)
                {
                    Debug.LogWarning("Failed to download content data from " + manifestItem.Url);
                    callback(false);
                }

                else
                {
                    ExtractZipToDisk(manifestItem, bytes, bytes.Length, callback);
                }
            }));
        }

        /// <summary>
        /// Single-element arrays that receive the lzip file and byte progress counters; shared by
        /// every extraction.
        /// </summary>
        private static readonly int[] _lZipFileProgress = new int[1];
        private static readonly int[] _lZipBytesProgress = new int[1];

        private void ExtractZipToDisk(ContentItem manifestItem, byte[] zipBuffer, int length, Action<bool> callback)
        {
            bool success = false;
            string destinationDirectory = GetCachedContentDataDirectory(manifestItem.Item);

            try
            {
                // Extraction goes straight into the item's directory, so once it exists Deploy
                // treats the item as cached.
                using (var archive = new System.IO.Compression.ZipArchive(new MemoryStream(zipBuffer, 0, length)))
                    System.IO.Compression.ZipFileExtensions.ExtractToDirectory(archive, destinationDirectory, true);
                success = true;
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to extract downloadable contents to directory [" + destinationDirectory + "]: " + e);
            }

            callback(success);
        }

        private void LoadCachedContentManifest()
        {
            LocalStorage.GetObjectAsync<GetContentResponse>(CachedContentManifestFilename, (cachedContent) =>
            {
                if (cachedContent != null)
                    HandleGetContentResponse(cachedContent);
                else
                    _cachedContentManifestVersion = null;

                // always update content, even if we have a cached version, in case the manifest has changed.
                UpdateContent();
            });
        }

        private void HandleGetContentResponse(GetContentResponse data)
        {
            // Version is stored in PlayerPrefs while the manifest object is saved separately by
            // the caller; both must agree on the next startup.
            _cachedContentManifestVersion = data.Version;
            PlayerPrefs.SetString(_cachedContentManifestVersionPrefsKey, _cachedContentManifestVersion);

            // build the manifest
            _contentManifest.Clear();
            // Duplicate item names keep the last entry.
            foreach (var item in data.Content)
                _contentManifest[item.Item] = item;

            _isContentReady = true;

            // Raised on every manifest build, including the one from the cached file at startup.
            DomainEvents.Raise(new DownloadableContentReadyEvent());
        }


        /// <summary>
        /// The "-v3" in the name separates this format from other manifest files in the same
        /// folder.
        /// </summary>
        private string CachedContentManifestFilename { get { return Path.Combine(IOUtility.PersistentDataPath, "DownloadableContentManifest-v3.dat"); } }
        private string CachedContentDataDirectory { get { return Path.Combine(IOUtility.PersistentDataPath, "DownloadableContent"); } }

        private string GetCachedContentDataDirectory(string manifestItem)
        {
            // Built with '/' and converted, so item names containing '/' become nested directories
            // on every platform.
            var ret = IOUtility.PersistentDataPath + "/DownloadableContent/" + manifestItem;
            if (Path.DirectorySeparatorChar != '/')
                ret = ret.Replace('/', Path.DirectorySeparatorChar);

            return ret;
        }

        private string GetCachedContentDataFilename(string manifestItem, string path)
        {
            path = GetCachedContentDataDirectory(manifestItem) + "/" + path;

            if (Path.DirectorySeparatorChar != '/')
                path = path.Replace('/', Path.DirectorySeparatorChar);

            return path;
        }

        private void PurgeCachedContentData()
        {
            // Removes the whole content root and recreates it empty, so later Directory.Exists
            // checks see no items.
            FileUtility.DeleteDirectory(CachedContentDataDirectory);
            Directory.CreateDirectory(CachedContentDataDirectory);
        }
        #endregion

        public bool IsContentReady { get { return _isContentReady; } }

        /// <summary>
        /// Clears the stored version and in-memory manifest but leaves downloaded files on disk.
        /// </summary>
        public void Reset()
        {
            PlayerPrefs.DeleteKey(_cachedContentManifestVersionPrefsKey);
            _cachedContentManifestVersion = null;
            _contentManifest.Clear();
            _isContentReady = false;
        }

        #region Private Members

        private string _cachedContentManifestVersion;
        private bool _isContentReady = false;
        private const float refreshContentManifestPeriodSeconds = 3600f;  // one hour

        /// <summary>
        /// Content manifest from the server, keyed by item name.
        /// </summary>
        Dictionary<string, ContentItem> _contentManifest = new Dictionary<string, ContentItem>();
        /// <summary>
        /// Item names whose deployment is in progress; an entry is removed on every completion
        /// path.
        /// </summary>
        HashSet<string> _pendingDeployments = new HashSet<string>();
        #endregion

    }

    public class DownloadableContentReadyEvent : IDomainEvent
    {
    }
}
