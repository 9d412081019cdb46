/*
 * Reads a tower skin's "ImagePaths" entry into a set of named image path strings and caches one
 * instance per tower id. Get either returns the cached instance or builds one through the
 * constructor. The constructor decodes the skin, parses the entry as a JSON string-to-string map
 * and hands it to SetTowerImagePaths. Paths without a key stay null, and HasImages reports whether
 * a map was applied at all.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using TorneVik.Common;

namespace Dice.Client.Modules.DiceMasters
{
    public class TowerSkinImagePaths
    {
        /// <summary>
        /// Every path starts as null and stays null unless the matching key is present in the map.
        /// </summary>
        private string _headerBackgroundImagePath;
        private string _headerTitleImagePath;
        private string _headerBackButtonImagePath;
        private string _headerBackButtonHighlightImagePath;
        private string _headerHelpButtonImagePath;
        private string _headerHelpButtonHighlightImagePath;
        private string _sectionHeaderChevronImagePath;
        private string _avatarSlotImagePath;
        private string _avatarSlotCompletedImagePath;
        private string _challengeButtonImagePath;
        private string _challengeButtonHighlightImagePath;
        private string _highestReachedBannerImagePath;
        private string _winStreakBannerImagePath;
        private string _ftuePage1ImagePath;
        private string _ftueAdvertisementImagePath;
        private string _ftuePage2ImagePath;
        private string _ftuePage3ImagePath;
        private string _towerCellTitleHeaderImagePath;
        private string _towerCellParticleImagePath;

        //True if the current tower has image paths, even if they are null.
        private bool _hasImages = false;

        /// <summary>
        /// Construct with the current tower
        /// </summary>
        /// <param name="tower"></param>
        public TowerSkinImagePaths(TorneVik.Dice.Common.TowerInfoModel tower)
        {
            // Any null link, or a skin without "ImagePaths", leaves the instance empty with
            // HasImages false.
            if (tower != null && tower.Tower != null && tower.Tower.Skin != null)
            {
                Dictionary<string, object> skin = tower.Tower.Skin.Deserialize();
                if (skin.ContainsKey("ImagePaths"))
                {
                    // The entry is JSON text that is decoded a second time into a map of key to
                    // path string.
                    Dictionary<string, string> imagePaths = JsonConvert.DeserializeObject<Dictionary<string, string>>(skin["ImagePaths"].AsString());
                    if (imagePaths != null)
                    {
                        SetTowerImagePaths(imagePaths);
                        // This flag is set even for an empty map, so HasImages can be true while
                        // every path is null.
                        _hasImages = true;
                    }
                    else
                        Debug.LogWarning("Tower has no image paths");
                }
            }
        }

        /// <summary>
        /// Can be used to statically look up tower skinning image paths
        /// </summary>
        static Dictionary<string, TowerSkinImagePaths> _pathsByTower = new Dictionary<string, TowerSkinImagePaths>();


        /// <summary>
        /// Get or create the tower skinning image paths for a given tower
        /// </summary>
        /// <param name="tower"></param>
        /// <returns></returns>
        public static TowerSkinImagePaths Get(TorneVik.Dice.Common.TowerInfoModel tower)
        {
            TowerSkinImagePaths result = null;

            // An unusable tower gets a new, uncached, empty instance on each call.
            if (tower == null || tower.Tower == null || tower.Tower.Id == null)
            {
                // tower skinning unsupported, return empty image paths
                result = new TowerSkinImagePaths(null);
            }
            else
            {
                // The first call per id builds and stores the instance, and later calls return it
                // unchanged even if the tower's skin data changes.
                if (!_pathsByTower.TryGetValue(tower.Tower.Id, out result))
                {
                    result = new TowerSkinImagePaths(tower);
                    _pathsByTower[tower.Tower.Id] = result;
                }
            }

            return result;
        }

        public bool HasImages { get { return _hasImages; } }
        public string HeaderBackgroundImagePath { get { return _headerBackgroundImagePath; } }
        public string HeaderTitleImagePath { get { return _headerTitleImagePath; } }
        public string HeaderBackButtonImagePath { get { return _headerBackButtonImagePath; } }
        public string HeaderBackButtonHighlightImagePath { get { return _headerBackButtonHighlightImagePath; } }
        public string HeaderHelpButtonImagePath { get { return _headerHelpButtonImagePath; } }
        public string HeaderHelpButtonHighlightImagePath { get { return _headerHelpButtonHighlightImagePath; } }
        public string SectionHeaderChevronImagePath { get { return _sectionHeaderChevronImagePath; } }
        public string AvatarSlotImagePath { get { return _avatarSlotImagePath; } }
        public string AvatarSlotCompletedImagePath { get { return _avatarSlotCompletedImagePath; } }
        public string ChallengeButtonImagePath { get { return _challengeButtonImagePath; } }
        public string ChallengeButtonHighlightImagePath { get { return _challengeButtonHighlightImagePath; } }
        public string HighestReachedBannerImagePath { get { return _highestReachedBannerImagePath; } }
        public string WinStreakBannerImagePath { get { return _winStreakBannerImagePath; } }
        public string FtuePage1ImagePath { get { return _ftuePage1ImagePath; } }
        public string FtueAdvertisementImagePath { get { return _ftueAdvertisementImagePath; } }
        public string FtuePage2ImagePath { get { return _ftuePage2ImagePath; } }
        public string FtuePage3ImagePath { get { return _ftuePage3ImagePath; } }
        public string TowerCellTitleHeaderImagePath { get { return _towerCellTitleHeaderImagePath; } }
        public string TowerCellParticleImagePath { get { return _towerCellParticleImagePath; } }

        /// <summary>
        /// This method is public and can be called again. Each call assigns every path field, and a
        /// key missing from the map sets its field back to null, because TryGetValue writes the
        /// default on a miss.
        /// </summary>
        public void SetTowerImagePaths(Dictionary<string, string> values)
        {
            values.TryGetValue("HeaderBackgroundImagePath", out _headerBackgroundImagePath);
            values.TryGetValue("HeaderTitleImagePath", out _headerTitleImagePath);
            values.TryGetValue("HeaderBackButtonImagePath", out _headerBackButtonImagePath);
            values.TryGetValue("HeaderBackButtonHighlightImagePath", out _headerBackButtonHighlightImagePath);
            values.TryGetValue("HeaderHelpButtonImagePath", out _headerHelpButtonImagePath);
            values.TryGetValue("HeaderHelpButtonHighlightImagePath", out _headerHelpButtonHighlightImagePath);
            values.TryGetValue("SectionHeaderChevronImagePath", out _sectionHeaderChevronImagePath);
            values.TryGetValue("AvatarSlotImagePath", out _avatarSlotImagePath);
            values.TryGetValue("AvatarSlotCompletedImagePath", out _avatarSlotCompletedImagePath);
            values.TryGetValue("ChallengeButtonImagePath", out _challengeButtonImagePath);
            values.TryGetValue("ChallengeButtonHighlightImagePath", out _challengeButtonHighlightImagePath);
            values.TryGetValue("HighestReachedBannerImagePath", out _highestReachedBannerImagePath);
            values.TryGetValue("WinStreakBannerImagePath", out _winStreakBannerImagePath);
            // The three FTUE page paths are read from keys with a "V2" in the name, unlike the
            // field names.
            values.TryGetValue("FtueV2Page1ImagePath", out _ftuePage1ImagePath);
            values.TryGetValue("FtueAdvertisementImagePath", out _ftueAdvertisementImagePath);
            values.TryGetValue("FtueV2Page2ImagePath", out _ftuePage2ImagePath);
            values.TryGetValue("FtueV2Page3ImagePath", out _ftuePage3ImagePath);
            values.TryGetValue("TowerCellTitleHeaderImagePath", out _towerCellTitleHeaderImagePath);
            values.TryGetValue("TowerCellParticleImagePath", out _towerCellParticleImagePath);
        }

        /// <summary>
        /// Sets the listed path fields to null. _hasImages is left as it is, so HasImages can stay
        /// true after the paths are cleared.
        /// </summary>
        public void ResetImagePaths()
        {
            _headerBackgroundImagePath = null;
            _headerTitleImagePath = null;
            _headerBackButtonImagePath = null;
            _headerBackButtonHighlightImagePath = null;
            _headerHelpButtonImagePath = null;
            _headerHelpButtonHighlightImagePath = null;
            _sectionHeaderChevronImagePath = null;
            _avatarSlotImagePath = null;
            _avatarSlotCompletedImagePath = null;
            _challengeButtonImagePath = null;
            _challengeButtonHighlightImagePath = null;
            _highestReachedBannerImagePath = null;
            _winStreakBannerImagePath = null;
            _ftuePage1ImagePath = null;
            _ftueAdvertisementImagePath = null;
            _ftuePage2ImagePath = null;
            _ftuePage3ImagePath = null;
            _towerCellTitleHeaderImagePath = null;
        }
    }
}
