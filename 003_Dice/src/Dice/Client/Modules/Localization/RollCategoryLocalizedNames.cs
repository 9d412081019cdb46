/*
 * Maps a RollCategory to display text through LocalizationManager.GetString, each case passing a
 * fixed key, an English fallback and a context string. GetString first tries the key with the
 * current theme appended, such as "Ones[THEME]", then the plain key; on a miss it caches the
 * English fallback under the plain key. The large-screen variant swaps in separate keys for the
 * two straights and otherwise reuses GetLocalizedName. Any category that no case matches yields an
 * empty string.
 */
using System;

using TorneVik.Dice.Common;

using TorneVik.Client.Services;

namespace Dice.Client.Modules.Localization
{
    public static class RollCategoryLocalizedNames
    {
        public static string GetLocalizedName(RollCategory cat)
        {
            // Starts as String.Empty, so a category that no case handles comes back as an empty
            // string rather than null.
            String name = String.Empty;
            switch (cat)
            {
                case RollCategory.Ones:
                    name = LocalizationManager.GetString("Ones", "Ones", "Ones score category");
                    break;
                case RollCategory.Twos:
                    name = LocalizationManager.GetString("Twos", "Twos", "Twos score category");
                    break;
                case RollCategory.Threes:
                    name = LocalizationManager.GetString("Threes", "Threes", "Threes score category");
                    break;
                case RollCategory.Fours:
                    name = LocalizationManager.GetString("Fours", "Fours", "Fours score category");
                    break;
                case RollCategory.Fives:
                    name = LocalizationManager.GetString("Fives", "Fives", "Fives score category");
                    break;
                case RollCategory.Sixes:
                    name = LocalizationManager.GetString("Sixes", "Sixes", "Sixes score category");
                    break;
                case RollCategory.ThreeOfAKind:
                    name = LocalizationManager.GetString("ThreeOfAKind", "Three of a Kind", "Three of a Kind score category");
                    break;
                case RollCategory.FourOfAKind:
                    name = LocalizationManager.GetString("FourOfAKind", "Four of a Kind", "Four of a Kind score category");
                    break;
                case RollCategory.LargeStraight:
                    name = LocalizationManager.GetString("LargeStraight", "Large Straight", "Large Straight score category");
                    break;
                case RollCategory.SmallStraight:
                    name = LocalizationManager.GetString("SmallStraight", "Small Straight", "Small Straight score category");
                    break;
                case RollCategory.FullHouse:
                    name = LocalizationManager.GetString("FullHouse", "Full House", "Full House score category");
                    break;
                case RollCategory.Yahtzee:
                    // The Yahtzee category is looked up under the "FiveOfAKind" key with "Five of
                    // a Kind" as its English text.
                    name = LocalizationManager.GetString("FiveOfAKind", "Five of a Kind", "Yahtzee score category");
                    break;
                case RollCategory.Chance:
                    name = LocalizationManager.GetString("Chance", "Chance", "Chance score category");
                    break;
            }
            return name;
        }

        /// <summary>
        /// Returns the name used on large-screen layouts; only the straights differ from
        /// GetLocalizedName.
        /// </summary>
        public static string GetLocalizedLargeScreenName(RollCategory cat)
        {
            String name = String.Empty;
            switch (cat)
            {
                // Need to do this because the Straight English values compress almost all of them together
                case RollCategory.LargeStraight:
                    // Uses its own "Tournament" keys so translators can give the straights
                    // separate wording; until those keys exist the English fallback matches the
                    // regular name.
                    name = LocalizationManager.GetString("LargeStraightTournament", "Large Straight", "Large Straight score category");
                    break;
                case RollCategory.SmallStraight:
                    name = LocalizationManager.GetString("SmallStraightTournament", "Small Straight", "Small Straight score category");
                    break;
                default:
                    // Every other category, including one that GetLocalizedName does not match,
                    // gets the same result as the regular name.
                    name = GetLocalizedName(cat);
                    break;
            }
            return name;
        }

        /// <summary>
        /// Returns a subtitle only for Three of a Kind through Chance; for Ones through Sixes no
        /// case matches and the result is String.Empty.
        /// </summary>
        public static string GetLocalizedSubtitle(RollCategory cat)
        {
            String name = String.Empty;
            switch (cat)
            {
                case RollCategory.ThreeOfAKind:
                    name = LocalizationManager.GetString("ThreeOfAKindSubtitle", "Three of a Kind", "Three of a Kind score category");
                    break;
                case RollCategory.FourOfAKind:
                    name = LocalizationManager.GetString("FourOfAKindSubtitle", "Four of a Kind", "Four of a Kind score category");
                    break;
                case RollCategory.LargeStraight:
                    name = LocalizationManager.GetString("LargeStraightSubtitle", "Large Straight", "Large Straight score category");
                    break;
                case RollCategory.SmallStraight:
                    name = LocalizationManager.GetString("SmallStraightSubtitle", "Small Straight", "Small Straight score category");
                    break;
                case RollCategory.FullHouse:
                    name = LocalizationManager.GetString("FullHouseSubtitle", "Full House", "Full House score category");
                    break;
                case RollCategory.Yahtzee:
                    // As in GetLocalizedName, Yahtzee maps to a "FiveOfAKind"-based key, here
                    // "FiveOfAKindSubtitle".
                    name = LocalizationManager.GetString("FiveOfAKindSubtitle", "Five of a Kind", "Yahtzee score category");
                    break;
                case RollCategory.Chance:
                    name = LocalizationManager.GetString("ChanceSubtitle", "Chance", "Chance score category");
                    break;
            }
            return name;
        }
    }
}
