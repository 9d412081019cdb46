/*
 * Reads a tower skin's "TextSettings" entry into display strings, a font path and name, and a
 * count of FTUE pages, with one cached instance per tower id. Get returns the cached instance or
 * builds one through the constructor. The constructor decodes the skin, parses the entry as a JSON
 * string-to-string map and passes it to SetTextSettings. Without that entry, every string stays
 * null and PagesInFtue stays 0.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using TorneVik.Common;

namespace Dice.Client.Modules.DiceMasters
{
    public class TowerSkinTextSettings
    {
        /// <summary>
        /// The value ranges from 0 to 3, and it is set only by SetTextSettings.
        /// </summary>
        public int PagesInFtue { get; private set; }

        // store text settings
        private string _lockedMasterName;
        private string _mainMenuTitleFontPath;
        private string _mainMenuTitleFontName;
        private string _mainMenuSubtitleText;
        private string _ftueAdvertisementTopText;
        private string _ftueAdvertisementTitleText;
        private string _ftueAdvertisementBottomText;
        private string _ftuePage1TitleText;
        private string _ftuePage1BodyText;
        private string _ftuePage2TitleText;
        private string _ftuePage2BodyText;
        private string _ftuePage3TitleText;
        private string _ftuePage3BodyText;
        private string _towerTimerText;

        /// <summary>
        /// Construct with the current tower
        /// </summary>
        /// <param name="tower"></param>
        public TowerSkinTextSettings(TorneVik.Dice.Common.TowerInfoModel tower)
        {
            // A null link or a missing "TextSettings" key leaves all text null without a warning.
            // Only a JSON null value logs one.
            if (tower != null && tower.Tower != null && tower.Tower.Skin != null)
            {
                Dictionary<string, object> skin = tower.Tower.Skin.Deserialize();
                if (skin.ContainsKey("TextSettings"))
                {
                    // The entry is JSON text that is decoded again into a map of key to string.
                    Dictionary<string, string> textSettings = JsonConvert.DeserializeObject<Dictionary<string, string>>(skin["TextSettings"].AsString());
                    if (textSettings != null)
                    {
                        SetTextSettings(textSettings);
                    }
                    else
                    {
                        Debug.LogWarning("Tower has no TextSettings");
                    }
                }
            }
        }

        /// <summary>
        /// Can be used to statically look up tower skinning text settings
        /// </summary>
        static Dictionary<string, TowerSkinTextSettings> _settingsByTower = new Dictionary<string, TowerSkinTextSettings>();


        /// <summary>
        /// Get or create the tower skinning text settings for a given tower
        /// </summary>
        /// <param name="tower"></param>
        /// <returns></returns>
        public static TowerSkinTextSettings Get(TorneVik.Dice.Common.TowerInfoModel tower)
        {
            TowerSkinTextSettings result = null;

            // An unusable tower gets a new, uncached instance with null text on each call.
            if (tower == null || tower.Tower == null || tower.Tower.Id == null)
            {
                result = new TowerSkinTextSettings(null); //default settings
            }
            else
            {
                // Instances are cached by tower id, so the first skin seen for an id is the one
                // used afterwards.
                if (!_settingsByTower.TryGetValue(tower.Tower.Id, out result))
                {
                    result = new TowerSkinTextSettings(tower);
                    _settingsByTower[tower.Tower.Id] = result;
                }
            }

            return result;
        }

        private void SetTextSettings(Dictionary<string, string> values)
        {
            // The count restarts at 0 and then goes up once for each page title key that is
            // present.
            PagesInFtue = 0;
            values.TryGetValue("LockedMasterName", out _lockedMasterName);
            values.TryGetValue("MainMenuTitleFontPath", out _mainMenuTitleFontPath);
            values.TryGetValue("MainMenuTitleFontName", out _mainMenuTitleFontName);
            values.TryGetValue("MainMenuSubtitleText", out _mainMenuSubtitleText);

            // The count depends on title keys only, not on bodies or on the value being non-empty.
            // For example, a map with Page1 and Page3 titles gives 2, even though page 2 is
            // missing.
            if (values.TryGetValue("FtueV2Page1TitleText", out _ftuePage1TitleText))
                PagesInFtue++;
            values.TryGetValue("FtueV2Page1BodyText", out _ftuePage1BodyText);
            if (values.TryGetValue("FtueV2Page2TitleText", out _ftuePage2TitleText))
                PagesInFtue++;
            values.TryGetValue("FtueV2Page2BodyText", out _ftuePage2BodyText);
            if (values.TryGetValue("FtueV2Page3TitleText", out _ftuePage3TitleText))
                PagesInFtue++;
            values.TryGetValue("FtueV2Page3BodyText", out _ftuePage3BodyText);

            // The advertisement and timer strings don't affect PagesInFtue. Missing keys leave
            // them null.
            values.TryGetValue("FtueAdvertisementTitleText", out _ftueAdvertisementTitleText);
            values.TryGetValue("FtueAdvertisementTopText", out _ftueAdvertisementTopText);
            values.TryGetValue("FtueAdvertisementBottomText", out _ftueAdvertisementBottomText);
            values.TryGetValue("TowerTimerText", out _towerTimerText);
        }

        public string LockedMasterName { get { return _lockedMasterName; } }
        public string MainMenuTitleFontPath { get { return _mainMenuTitleFontPath; } }
        public string MainMenuTitleFontName { get { return _mainMenuTitleFontName; } }
        public string MainMenuSubtitleText { get { return _mainMenuSubtitleText; } }
        public string FtueAdvertisementTopText { get { return _ftueAdvertisementTopText; } }
        public string FtueAdvertisementTitleText { get { return _ftueAdvertisementTitleText; } }
        public string FtueAdvertisementBottomText { get { return _ftueAdvertisementBottomText; } }
        public string FtuePage1TitleText { get { return _ftuePage1TitleText; } }
        public string FtuePage1BodyText { get { return _ftuePage1BodyText; } }
        public string FtuePage2TitleText { get { return _ftuePage2TitleText; } }
        public string FtuePage2BodyText { get { return _ftuePage2BodyText; } }
        public string FtuePage3TitleText { get { return _ftuePage3TitleText; } }
        public string FtuePage3BodyText { get { return _ftuePage3BodyText; } }
        public string TowerTimerText { get { return _towerTimerText; } }
    }
}
