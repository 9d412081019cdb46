/*
 * Turns a tower's skin data into a fixed set of Unity colors for the tower screens and keeps one
 * instance per tower id. Get is the entry point: it looks the tower id up in a static cache and,
 * on a miss, runs the constructor. The constructor decodes the skin, takes its "ColorSettings"
 * entry as a JSON string-to-string map and passes it to SetTowerColors, or calls SetDefaultColors
 * when any piece is absent. SetTowerColors runs every color string through SwapArgbToRgba before
 * Unity's HTML color parser reads it. Each color is parsed once per instance and then served
 * through read-only properties.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using TorneVik.Common;

namespace Dice.Client.Modules.DiceMasters
{
    public class TowerSkinColorSettings
    {
        // default color settings
        public static readonly Color DefaultPrimaryTextColor = new Color32(43, 78, 101, 255);
        /// <summary>
        /// Color32 channels become floats by dividing by 255 in the implicit conversion, so 43
        /// becomes about 0.169. Primary text and tower background start out with the same value.
        /// </summary>
        public static readonly Color DefaultTowerBackgroundColor = new Color32(43, 78, 101, 255);
        public static readonly Color DefaultTimerBackgroundColor = new Color32(14, 147, 0, 255);
        public static readonly Color DefaultTimerTextColor = new Color32(243, 250, 255, 255);
        /// <summary>
        /// An alpha of 0 makes this fully transparent, so the section header and the difficulty
        /// container draw no background unless a skin sets one.
        /// </summary>
        public static readonly Color DefaultSectionHeaderBackgroundColor = new Color32(0, 0, 0, 0);
        public static readonly Color DefaultSecondaryTextColor = new Color32(0, 89, 147, 255);
        public static readonly Color DefaultAvgScoreTextColor = new Color32(0, 157, 222, 255);
        public static readonly Color DefaultDifficultyContainerBackgroundColor = new Color32(0, 0, 0, 0);
        public static readonly Color DefaultVsButtonBackgroundColor = new Color32(230, 245, 255, 255);
        public static readonly Color DefaultChallengeButtonTextColor = new Color32(255, 255, 255, 255);
        /// <summary>
        /// Alpha 122 converts to 122/255, about 0.48, so the prizes background is half see-through
        /// by default.
        /// </summary>
        public static readonly Color DefaultPrizesBackgroundColor = new Color32(0, 157, 222, 122);
        public static readonly Color DefaultHighestReachedTextColor = new Color32(230, 245, 255, 255);
        public static readonly Color DefaultWinStreakTextColor = new Color32(112, 88, 4, 255);
        /// <summary>
        /// This is white with alpha 0, which means nothing shows until a skin supplies a color.
        /// </summary>
        public static readonly Color DefaultTierRewardsBackgroundColor = new Color32(255, 255, 255, 0);
        public static readonly Color DefaultEndGameBlurTintColor = new Color32(41, 56, 75, 255);
        public static readonly Color DefaultChallengeButtonBackgroundColor = new Color32(124, 212, 72, 255);
        public static readonly Color DefaultTowerCellTimerColor = new Color32(255, 196, 0, 255);

        // store colors for reuse since parsing is relatively expensive
        private Color _towerBackgroundColor;
        /// <summary>
        /// This field and the progress, streak and cell-title fields further down are assigned only
        /// in SetTowerColors. On the default path they keep the zero Color value (0,0,0,0).
        /// </summary>
        private Color _towerBackgroundSecondaryColor;
        private Color _timerBackgroundColor;
        private Color _timerTextColor;
        private Color _sectionHeaderBackgroundColor;
        private Color _primaryTextColor;
        private Color _secondaryTextColor;
        private Color _avgScoreTextColor;
        private Color _difficultyContainerBackgroundColor;
        private Color _vsButtonBackgroundColor;
        private Color _challengeButtonTextColor;
        private Color _challengeButtonBackgroundColor;
        private Color _prizesBackgroundColor;
        private Color _highestReachedTextColor;
        private Color _winStreakTextColor;
        private Color _tierRewardsBackgroundColor;
        private Color _endGameBlurTintColor;
        /// <summary>
        /// SetTowerColors forces this color's alpha to 0.5 after parsing. On the default path it
        /// takes the opaque tower background default.
        /// </summary>
        private Color _towerCellInfoBackgroundColor;
        private Color _progressBarPrimaryColor;
        private Color _progressTextColor;
        private Color _progressBarBackgroundColor;
        private Color _progressBarEmptyColor;
        private Color _streakBackgroundPrimaryColor;
        private Color _streakBackgroundSecondaryColor;
        private Color _towerCellTitleTextColor;
        private Color _towerCellTimerColor;

        /// <summary>
        /// Construct with the current tower
        /// </summary>
        /// <param name="tower"></param>
        public TowerSkinColorSettings(TorneVik.Dice.Common.TowerInfoModel tower)
        {
            // Each link of the chain is checked for null in order. A missing tower, inner tower or
            // skin all lead to SetDefaultColors.
            if (tower != null && tower.Tower != null && tower.Tower.Skin != null)
            {
                // The skin is decoded each time an instance is built. Get's cache keeps that to
                // once per tower id.
                Dictionary<string, object> skin = tower.Tower.Skin.Deserialize();
                if (skin.ContainsKey("ColorSettings"))
                {
                    // The "ColorSettings" entry is itself JSON text and is decoded a second time,
                    // for example {"TimerTextColor":"#80FFFFFF"} gives a one-entry map.
                    Dictionary<string, string> colorSettings = JsonConvert.DeserializeObject<Dictionary<string, string>>(skin["ColorSettings"].AsString());
                    // A JSON "null" value deserialises to null here. In that case a warning
                    // is logged and the defaults are used.
                    if (colorSettings != null)
                    {
                        // A present map doesn't need every key, because SetTowerColors falls back
                        // per field for each missing key.
                        SetTowerColors(colorSettings);
                    }
                    else
                    {
                        Debug.LogWarning("Tower has no color settings");
                        SetDefaultColors();
                    }
                }
                else // tower has no skin info, use defaults
                {
                    SetDefaultColors();
                }
            }
            else // tower has no info at all, use defaults
            {
                SetDefaultColors();
            }
        }

        /// <summary>
        /// Can be used to statically look up tower skinning color settings
        /// </summary>
        static Dictionary<string, TowerSkinColorSettings> _settingsByTower = new Dictionary<string, TowerSkinColorSettings>();

        /// <summary>
        /// Get or create the tower skinning theme for a given tower
        /// </summary>
        /// <param name="tower"></param>
        /// <returns></returns>
        public static TowerSkinColorSettings Get(TorneVik.Dice.Common.TowerInfoModel tower)
        {
            // With no usable id, a fresh default instance is built on every call and nothing is
            // cached.
            TowerSkinColorSettings result = null;

            // A tower that has an id but no skin still goes to the cache branch, so its defaults
            // are stored under that id.
            if (tower == null || tower.Tower == null || tower.Tower.Id == null)
            {
                result = new TowerSkinColorSettings(null); //default settings
            }
            else
            {
                // The first call for an id builds the settings and stores them. Later calls return
                // that same object, so skin changes under an already-seen id are not picked up
                // while the static cache lives.
                if (!_settingsByTower.TryGetValue(tower.Tower.Id, out result))
                {
                    result = new TowerSkinColorSettings(tower);
                    _settingsByTower[tower.Tower.Id] = result;
                }
            }

            return result;
        }

        /// <summary>
        /// The properties only return the stored fields. Nothing is parsed on read.
        /// </summary>
        public Color TowerBackgroundColor { get { return _towerBackgroundColor; } }
        public Color TowerBackgroundSecondaryColor { get { return _towerBackgroundSecondaryColor; } }
        public Color TimerBackgroundColor { get { return _timerBackgroundColor; } }
        public Color TimerTextColor { get { return _timerTextColor; } }
        public Color SectionHeaderBackgroundColor { get { return _sectionHeaderBackgroundColor; } }
        public Color PrimaryTextColor { get { return _primaryTextColor; } }
        public Color SecondaryTextColor { get { return _secondaryTextColor; } }
        public Color AvgScoreTextColor { get { return _avgScoreTextColor; } }
        public Color DifficultyContainerBackgroundColor { get { return _difficultyContainerBackgroundColor; } }
        public Color VsButtonBackgroundColor { get { return _vsButtonBackgroundColor; } }
        public Color ChallengeButtonTextColor { get { return _challengeButtonTextColor; } }
        public Color ChallengeButtonBackgroundColor { get { return _challengeButtonBackgroundColor; } }
        public Color PrizesBackgroundColor { get { return _prizesBackgroundColor; } }
        public Color HighestReachedTextColor { get { return _highestReachedTextColor; } }
        public Color WinStreakTextColor { get { return _winStreakTextColor; } }
        public Color TierRewardsBackgroundColor { get { return _tierRewardsBackgroundColor; } }
        public Color EndGameBlurTintColor { get { return _endGameBlurTintColor; } }
        public Color TowerCellInfoBackgroundColor { get { return _towerCellInfoBackgroundColor; } }
        public Color ProgressBarPrimaryColor { get { return _progressBarPrimaryColor; } }
        public Color ProgressTextColor { get { return _progressTextColor; } }
        public Color ProgressBarBackgroundColor { get { return _progressBarBackgroundColor; } }
        public Color ProgressBarEmptyColor { get { return _progressBarEmptyColor; } }
        public Color StreakBackgroundPrimaryColor { get { return _streakBackgroundPrimaryColor; } }
        public Color StreakBackgroundSecondaryColor { get { return _streakBackgroundSecondaryColor; } }
        public Color TowerCellTitleTextColor { get { return _towerCellTitleTextColor; } }
        public Color TowerCellTimerColor { get { return _towerCellTimerColor; } }


        /// <summary>
        /// Use the default color settings
        /// </summary>
        private void SetDefaultColors()
        {
            // These are the fields the default path assigns. The rest keep the zero value they
            // were created with.
            _towerBackgroundColor = DefaultTowerBackgroundColor;
            _timerBackgroundColor = DefaultTimerBackgroundColor;
            _timerTextColor = DefaultTimerTextColor;
            _sectionHeaderBackgroundColor = DefaultSectionHeaderBackgroundColor;
            _primaryTextColor = DefaultPrimaryTextColor;
            _secondaryTextColor = DefaultSecondaryTextColor;
            _avgScoreTextColor = DefaultAvgScoreTextColor;
            _difficultyContainerBackgroundColor = DefaultDifficultyContainerBackgroundColor;
            _vsButtonBackgroundColor = DefaultVsButtonBackgroundColor;
            _challengeButtonTextColor = DefaultChallengeButtonTextColor;
            _prizesBackgroundColor = DefaultPrizesBackgroundColor;
            _highestReachedTextColor = DefaultHighestReachedTextColor;
            _winStreakTextColor = DefaultWinStreakTextColor;
            _tierRewardsBackgroundColor = DefaultTierRewardsBackgroundColor;
            _endGameBlurTintColor = DefaultEndGameBlurTintColor;
            _challengeButtonBackgroundColor = DefaultChallengeButtonBackgroundColor;
			// This reuses the tower background default at full opacity, whereas a parsed cell-info
			// color gets alpha 0.5.
			_towerCellInfoBackgroundColor = DefaultTowerBackgroundColor;
            _towerCellTimerColor = DefaultTowerCellTimerColor;
        }

        private void SetTowerColors(Dictionary<string, string> values)
        {
            // The same pattern repeats for each key below. If the key is present, its string is
            // normalised and parsed straight into the field. If it is absent, the field takes a
            // fallback.
            string colorString;
            if (values.TryGetValue("TowerBackgroundColor", out colorString))
            {
                // For example, "#80FF0000" becomes "#FF000080" before parsing.
                colorString = SwapArgbToRgba(colorString);
                // The parser writes through the out argument directly into the cached field, and
                // its boolean result is not used.
                ColorUtility.TryParseHtmlString(colorString, out _towerBackgroundColor);
            }
            else _towerBackgroundColor = DefaultTowerBackgroundColor;

            // With no key, the secondary background falls back to the primary background default,
            // not to a default of its own.
            if (values.TryGetValue("TowerBackgroundSecondaryColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _towerBackgroundSecondaryColor);
            }
            else _towerBackgroundSecondaryColor = DefaultTowerBackgroundColor;

            if (values.TryGetValue("TimerBackgroundColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _timerBackgroundColor);
            }
            else _timerBackgroundColor = DefaultTimerBackgroundColor;

            if (values.TryGetValue("TimerTextColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _timerTextColor);
            }
            else _timerTextColor = DefaultTimerTextColor;

            if (values.TryGetValue("SectionHeaderBackgroundColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _sectionHeaderBackgroundColor);
            }
            else _sectionHeaderBackgroundColor = DefaultSectionHeaderBackgroundColor;

            if (values.TryGetValue("PrimaryTextColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _primaryTextColor);
            }
            else _primaryTextColor = DefaultPrimaryTextColor;

            if (values.TryGetValue("SecondaryTextColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _secondaryTextColor);
            }
            else _secondaryTextColor = DefaultSecondaryTextColor;

            if (values.TryGetValue("AvgScoreTextColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _avgScoreTextColor);
            }
            else _avgScoreTextColor = DefaultAvgScoreTextColor;

            if (values.TryGetValue("DifficultyContainerBackgroundColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _difficultyContainerBackgroundColor);
            }
            else _difficultyContainerBackgroundColor = DefaultDifficultyContainerBackgroundColor;

            if (values.TryGetValue("VsButtonBackgroundColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _vsButtonBackgroundColor);
            }
            else _vsButtonBackgroundColor = DefaultVsButtonBackgroundColor;

            if (values.TryGetValue("ChallengeButtonTextColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _challengeButtonTextColor);
            }
            else _challengeButtonTextColor = DefaultChallengeButtonTextColor;

            if (values.TryGetValue("ChallengeButtonBackgroundColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _challengeButtonBackgroundColor);
            }
            else _challengeButtonBackgroundColor = DefaultChallengeButtonBackgroundColor;

            if (values.TryGetValue("PrizesBackgroundColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _prizesBackgroundColor);
            }
            else _prizesBackgroundColor = DefaultPrizesBackgroundColor;

            if (values.TryGetValue("HighestReachedTextColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _highestReachedTextColor);
            }
            else _highestReachedTextColor = DefaultHighestReachedTextColor;

            if (values.TryGetValue("WinStreakTextColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _winStreakTextColor);
            }
            else _winStreakTextColor = DefaultWinStreakTextColor;

            if (values.TryGetValue("TierRewardsBackgroundColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _tierRewardsBackgroundColor);
            }
            else _tierRewardsBackgroundColor = DefaultTierRewardsBackgroundColor;

            if (values.TryGetValue("EndGameBlurTintColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _endGameBlurTintColor);
            }
            else _endGameBlurTintColor = DefaultEndGameBlurTintColor;

            if (values.TryGetValue("TowerCellInfoBackgroundColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _towerCellInfoBackgroundColor);
                // The alpha is overwritten after parsing, so "#FF102030" ends with the RGB taken
                // from 102030 but an alpha of 0.5, not 1.
                _towerCellInfoBackgroundColor.a = 0.5f;
            }
            else _towerCellInfoBackgroundColor = DefaultTowerBackgroundColor;

            // From here on, fallbacks for most keys are Unity's built-in colors (white, black,
            // blue) rather than the static defaults above.
            if (values.TryGetValue("ProgressBarPrimaryColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _progressBarPrimaryColor);
            }
            else _progressBarPrimaryColor = Color.white;

            if (values.TryGetValue("ProgressTextColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _progressTextColor);
            }
            else _progressTextColor = Color.white;
            // Both progress-bar background fallbacks are Color.black, meaning opaque (0,0,0,1).
            if (values.TryGetValue("ProgressBarBackgroundColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _progressBarBackgroundColor);
            }
            else _progressBarBackgroundColor = Color.black;

            if (values.TryGetValue("ProgressBarEmptyColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _progressBarEmptyColor);
            }
            else _progressBarEmptyColor = Color.black;

            // Color.blue is (0,0,1,1). It is used for both streak backgrounds when their keys are
            // missing.
            if (values.TryGetValue("StreakBackgroundPrimaryColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _streakBackgroundPrimaryColor);
            }
            else _streakBackgroundPrimaryColor = Color.blue;

            if (values.TryGetValue("StreakBackgroundSecondaryColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _streakBackgroundSecondaryColor);
            }
            else _streakBackgroundSecondaryColor = Color.blue;

            if (values.TryGetValue("TowerCellTitleTextColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _towerCellTitleTextColor);
            }
            else _towerCellTitleTextColor = Color.white;

            // The cell timer is the last key. Without it, the field uses the same default that
            // SetDefaultColors uses.
            if (values.TryGetValue("TowerCellTimerColor", out colorString))
            {
                colorString = SwapArgbToRgba(colorString);
                ColorUtility.TryParseHtmlString(colorString, out _towerCellTimerColor);
            }
            else _towerCellTimerColor = DefaultTowerCellTimerColor;
        }

        /// <summary>
        /// The HtmlString->Color conversion function expects "rgbaff", but our string is formatted "argbff". This function will swap them.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string SwapArgbToRgba(string s)
        {
            // For strings that don't specify a, we append 'ff', making the data explicitly 'rgbaff'. Phew.
            if (s.Length == 7)
            {
                // Seven characters means "#RRGGBB". For example, "#1A2B3C" becomes "#1A2B3Cff", an
                // explicitly opaque color.
                s = s + "ff";
                return s;
            }
            // For strings that don't specify a, we prepend '#' and append 'ff', making the data explicitly 'rgbaff'. Phew.
            if(s.Length == 6)
            {
                // Six characters means a bare "RRGGBB", so "1A2B3C" becomes "#1A2B3Cff".
                s = "#" + s + "ff";
                return s;
            }
            // If the string is longer than 8, it uses argb, so swap them.
            if (s.Length > 8)
            {
                // This branch assumes a leading '#', since character 0 is dropped. For example,
                // "#801A2B3C" gives a = "80" and rest "1A2B3C", which is rebuilt as "#1A2B3C80".
                string a = s.Substring(1,2);
                s = s.Substring(3);
                s = "#" + s + a;
                return s;
            }

            // Strings of length 8 or fewer than 6 characters come back unchanged and go to the
            // parser as they are.
            return s;
        }

    }
}
