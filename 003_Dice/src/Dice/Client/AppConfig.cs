/*
 * Static app settings: server URLs, the app version, flags set at startup, and user toggles stored
 * in PlayerPrefs as 0 or 1. ClearAllData wipes local storage and every PlayerPrefs key.
 */
namespace Dice.Client
{
	using UnityEngine;
	using TorneVik.Common;
    using System.IO;

    public static class AppConfig
	{
		public const string UrlPreviewNoSsl = "http://preview-dice-api.example";
		public const string UrlPreview = "https://preview-dice-api.example";
		public const string UrlProduction = "https://dice-api.example";
		public const string UrlLocalDevServer = "http://localdev-dice-api.example";
		public const string UrlStagingServer = "http://stage-dice-api.example";

		public const string OverriddenVersionPrefsKey = "Version.Override";

		public static ClientVersion AppVersion = new ClientVersion(4, 26, 4);

		public static bool PreferBots { get; set; }
		public static Bootstrap.ServerConfig CurrentServiceConfig { get; set; }

		/// <summary>
		/// True when Unity's data path contains the given folder fragment, which is a plain
		/// substring match.
		/// </summary>
		public static bool IsRunningOnBuildAgent
		{
			get
			{
				return Application.dataPath.Contains("Documents/jenkins");
			}
		}

		public static int AppBundle
		{
			get { return 51; }
		}

        public static bool IsTorneVikServicesInitialized { get; set; }
        
		/// <summary>
		/// Caches the presence flag after the first read, so later reads do not touch PlayerPrefs;
		/// null means it has not been read yet.
		/// </summary>
		private static bool? _isPresenceEnabled;
        private static readonly string presencePrefsKey = "GAME_PRESENCE_KEY";
        private static readonly string soundPrefsKey = "GAME_SOUND_KEY";
        private static readonly string notificationsSoundPrefsKey = "GAME_NOTIFS_SOUND_KEY";
        private static readonly string scratchersPrefsKey = "GAME_SCRATCHERS_KEY";
        private static readonly string promotedBuddiesPrefsKey = "GAME_PROMOTEDBUDDIES_KEY";

        public static bool IsPresenceEnabled
        {
            get
            {
                if (_isPresenceEnabled == null)
                {
                    // The default of 0 means presence is off until it is explicitly enabled.
                    _isPresenceEnabled = PlayerPrefs.GetInt(presencePrefsKey, 0) == 1;
                }
                return (bool)_isPresenceEnabled;
            }
            set
            {
                _isPresenceEnabled = value;
                PlayerPrefs.SetInt(presencePrefsKey, value ? 1 : 0);
            }
        }

        /// <summary>
        /// This toggle and the ones below default to 1, so they read as enabled until they are set
        /// to false.
        /// </summary>
        public static bool IsNotificationSoundEnabled
        {
            get { return PlayerPrefs.GetInt(notificationsSoundPrefsKey, 1) == 1; }
            set { PlayerPrefs.SetInt(notificationsSoundPrefsKey, value ? 1 : 0); }
        }

        public static bool PromotedBuddiesActivated
        {
            get { return PlayerPrefs.GetInt(promotedBuddiesPrefsKey, 1) == 1; }
            set { PlayerPrefs.SetInt(promotedBuddiesPrefsKey, value ? 1 : 0); }
        }

        public static bool IsAudioEnabled
        {
            get { return PlayerPrefs.GetInt(soundPrefsKey, 1) == 1; }
            set { PlayerPrefs.SetInt(soundPrefsKey, value ? 1 : 0); }
        }

        public static bool AreScratchersEnabled
        {
            get { return PlayerPrefs.GetInt(scratchersPrefsKey, 1) == 1; }
            set { PlayerPrefs.SetInt(scratchersPrefsKey, value ? 1 : 0); }
        }

        /// <summary>
        /// Runs in this order: the disk cache folder, then the files directly in the persistent
        /// data path, then the RemoteContentCache folder, and last all PlayerPrefs keys.
        /// </summary>
        public static void ClearAllData()
        {
            ClearDiskBasedCacheIfExists(log: true);

            var directoryToDelete = TorneVik.Client.Services.IOUtility.PersistentDataPath;

            // Directory.GetFiles does not recurse, so subfolders other than the two cache folders
            // are left in place.
            var files = Directory.GetFiles(directoryToDelete);

            foreach (var file in files)
            {
                // A failed delete is logged and skipped, so one locked file does not stop the
                // rest.
                try
                {
                    File.Delete(file);
                    Debug.Log("Deleted " + file);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("Failed to delete " + file + ": " + e.Message);
                }
            }

            var remoteContentCacheLocation = Path.Combine(directoryToDelete, "RemoteContentCache");
            if (Directory.Exists(remoteContentCacheLocation))
            {
                FileUtility.DeleteDirectory(remoteContentCacheLocation);
                Debug.Log("Deleted " + remoteContentCacheLocation);
            }
            else
            {
                Debug.Log("Nothing to clear at " + remoteContentCacheLocation);
            }

            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// Removes the DiskBasedCacheDirectory folder under the persistent data path if it exists;
        /// log controls only whether the outcome is written to the log.
        /// </summary>
        public static void ClearDiskBasedCacheIfExists(bool log = true)
        {
            var diskBasedCacheLocation = Path.Combine(TorneVik.Client.Services.IOUtility.PersistentDataPath,
                "DiskBasedCacheDirectory");
            if (Directory.Exists(diskBasedCacheLocation))
            {
                FileUtility.DeleteDirectory(diskBasedCacheLocation);
                if (log) Debug.Log("Deleted " + diskBasedCacheLocation);
            }
            else
            {
                if (log) Debug.Log("Nothing to clear at " + diskBasedCacheLocation);
            }
        }
    }
}
