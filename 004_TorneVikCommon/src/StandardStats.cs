using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorneVik.Common
{
    /// <summary>
    /// A class containing constants for the Standard Stats that a user might have
    /// </summary>
    public static class StandardStats
    {
        // Helper function for getting constants on a type
        private static IEnumerable<string> GetConstants( Type type ) {
            // Only public static string fields are looked at, so constants in the nested classes
            // are not included unless their own type is passed in.
            var strrings = type.GetFields( BindingFlags.Public | BindingFlags.Static )
                .Where( f => f.FieldType == typeof( string ) );

            // IsLiteral with !IsInitOnly keeps const fields and leaves out static readonly
            // strings. ToArray makes the reflection run once, here, rather than on each
            // enumeration.
            return
            (from strConstant in strrings
             where strConstant.IsLiteral && !strConstant.IsInitOnly //for const.
             select (string) strConstant.GetRawConstantValue()).ToArray();
        }

        #region Common Stats
        
        /// <summary>
        /// Number of ties
        /// </summary>
        public const string Ties = "Ties";

        /// <summary>
        /// Number of wins
        /// </summary>
        public const string Wins = "Wins";
        /// <summary>
        /// Number of losses
        /// </summary>
        public const string Losses = "Losses";
        /// <summary>
        /// Number of resigns
        /// </summary>
        public const string Resigns = "Resigns";      
        /// <summary>
        /// Number of games played
        /// </summary>
        public const string GamesPlayed = "GamesPlayed";
        /// <summary>
        /// Number of games completed
        /// </summary>
        public const string GamesCompleted = "GamesCompleted";
        /// <summary>
        /// Highest score ever achieved
        /// </summary>
        public const string HighScore = "HighScore";
        /// <summary>
        /// Lowest score ever achieved
        /// </summary>
        public const string LowScore = "LowScore";        
        /// <summary>
        /// Total score ever achieved
        /// </summary>
        public const string TotalScore = "TotalScore";
        /// <summary>
        /// Average score per match
        /// </summary>
        public const string AverageScore = "AverageScore"; 

        
               
        /// <summary>
        /// Total stars earned
        /// </summary>
        public const string TotalStarsEarned = "TotalStarsEarned";

        /// <summary>
        /// Number of COmmunity Events Qaulified
        /// </summary>
        public const string CommunityEventQualifications = "CommunityEventQualifications";

        /// <summary>
        /// Current community event currency
        /// </summary>
        public const string SeasonCommunityEventCurrency = "SeasonCommunityEventCurrency";

        /// <summary>
        /// Gets a stat for a commodity category that a user owns
        /// </summary>
        /// <param name="commodityCategoryKey">The commodity key</param>
        /// <returns>The stat</returns>
        public static string GetCategoryOwnedStat(string commodityCategoryKey)
        {
            // The commodity key goes first and the suffix after, so "dice" gives
            // "diceCategoryOwned". A null key formats as empty and gives just "CategoryOwned".
            return string.Format("{0}CategoryOwned", commodityCategoryKey);
        }
        #endregion Common Stats

        /// <summary>
        /// A class containing constants for the dice
        /// </summary>
        public static class Dice
        {
            #region Fixed Stats
            
            /// <summary>
            /// The high score for the dice game
            /// </summary>
            public const string HighestScore = "HighestScore";

            /// <summary>
            /// The total score for the last ten games
            /// </summary>
            public const string LastTenGames = "LastTenGames";
            
            /// <summary>
            /// The lowest score
            /// </summary>
            public const string LowestScore = "LowestScore";

            /// <summary>
            /// Number of games played 
            /// </summary>
            public const string NumberOfGamesPlayed = "NumberOfGamesPlayed";

            /// <summary>
            /// Number of games completed 
            /// </summary>
            public const string NumberOfGamesCompleted = "NumberOfGamesCompleted";

            /// <summary>
            /// The rank
            /// </summary>
            public const string Rank = "Rank";

            /// <summary>
            /// Number of times anything has been reset
            /// </summary>
            public const string ResetGames = "ResetGames";

            /// <summary>
            /// Number of games played 
            /// </summary>
            public const string TotalGames = "TotalGames";

            /// <summary>
            /// The ratio of wins
            /// </summary>
            public const string WinRatio = "WinRatio";

            /// <summary>
            /// The number of bonus rolls used this week.  Wins + Losses = 1 roll
            /// </summary>
            public const string BonusRollUsedWeek = "BonusRollUsedWeek";

            /// <summary>
            /// The number of turns used this week.  Includes PvP and FastPlay, doesn't include Tournaments
            /// </summary>
            public const string TurnsPerWeek = "TurnsPerWeek";

            #region Category/SubCategory Stats

            /// <summary>
            /// The number of bonus rolls used in tournamnts this week.  Wins + Losses = 1 roll
            /// </summary>
            public const string BonusRollUsedWeekTournament = "BonusRollUsedWeekTournament";

            /// <summary>
            /// The number of turns used in tournaments this week and new turns added this week
            /// </summary>
            public const string TurnsPerWeekTournament = "TurnsPerWeekTournament";

            /// <summary>
            /// The number of bonus rolls used in PvP this week.  Wins + Losses = 1 roll
            /// </summary>
            public const string BonusRollUsedWeekPvp = "BonusRollUsedWeekPvp";

            /// <summary>
            /// The number of turns used in Pvp this week and new turns added this week
            /// </summary>
            public const string TurnsPerWeekPvp = "TurnsPerWeekPvp";

            /// <summary>
            /// The number of bonus rolls used in Dms this week.  Wins + Losses = 1 roll
            /// </summary>
            public const string BonusRollUsedWeekDms = "BonusRollUsedWeekDms";

            /// <summary>
            /// The number of turns used in Dms this week and new turns added this week
            /// </summary>
            public const string TurnsPerWeekDms = "TurnsPerWeekDms";

            /// <summary>
            /// The number of bonus rolls used in FastPlay this week.  Win + Loss = 1 roll
            /// </summary>
            public const string BonusRollUsedWeekFastPlay = "BonusRollUsedWeekFastPlay";

            /// <summary>
            /// The number of turns used in FastPlay this week and new turns added this week
            /// </summary>
            public const string TurnsPerWeekFastPlay = "TurnsPerWeekFastPlay";

            /// <summary>
            /// The number of games completed in Pvp this week
            /// </summary>
            public const string GamesCompletedPerWeekPvp = "GamesCompletedPerWeekPvp";

            /// <summary>
            /// The number of games forfeited in Pvp this week
            /// </summary>
            public const string GamesForfeitedPerWeekPvp = "GamesForfeitedPerWeekPvp";

            /// <summary>
            /// The number of games accepted in Pvp this week
            /// </summary>
            public const string GamesAcceptedPerWeekPvp = "GamesAcceptedPerWeekPvp";

            /// <summary>
            /// The number of games declined in Pvp this week
            /// </summary>
            public const string GamesDeclinedPerWeekPvp = "GamesDeclinedPerWeekPvp";

            #endregion Category/SubCategory Stats

            #region Yahtzee Stats

            /// <summary>
            /// UpperBonuses
            /// </summary>
            public const string UpperBonuses = "UpperBonuses";

            /// <summary>
            /// ThreeOfAKinds
            /// </summary>
            public const string ThreeOfAKinds = "ThreeOfAKinds";

            /// <summary>
            /// FourOfAKinds
            /// </summary>
            public const string FourOfAKinds = "FourOfAKinds";

            /// <summary>
            /// FullHouses
            /// </summary>
            public const string FullHouses = "FullHouses";

            /// <summary>
            /// SmallStraights
            /// </summary>
            public const string SmallStraights = "SmallStraights";

            /// <summary>
            /// LargeStraights
            /// </summary>
            public const string LargeStraights = "LargeStraights";

            /// <summary>
            /// Yahtzees
            /// </summary>
            public const string Yahtzees = "Yahtzees";

            /// <summary>
            /// Chances
            /// </summary>
            public const string Chances = "Chances";

            /// <summary>
            /// UpperBonusesPct
            /// </summary>
            public const string UpperBonusesPct = "UpperBonusesPct";

            /// <summary>
            /// ThreeOfAKindsPct
            /// </summary>
            public const string ThreeOfAKindsPct = "ThreeOfAKindsPct";

            /// <summary>
            /// FourOfAKindsPct
            /// </summary>
            public const string FourOfAKindsPct = "FourOfAKindsPct";

            /// <summary>
            /// FullHousesPct
            /// </summary>
            public const string FullHousesPct = "FullHousesPct";

            /// <summary>
            /// SmallStraightsPct
            /// </summary>
            public const string SmallStraightsPct = "SmallStraightsPct";

            /// <summary>
            /// LargeStraightsPct
            /// </summary>
            public const string LargeStraightsPct = "LargeStraightsPct";

            /// <summary>
            /// YahtzeesPct
            /// </summary>
            public const string YahtzeesPct = "YahtzeesPct";
            
            /// <summary>
            /// MultiFiveOfAKindGames
            /// </summary>
            public const string MultiFiveOfAKindGames = "MultiFiveOfAKindGames";

            #endregion

            /// <summary>
            /// OverallAverageTotal
            /// </summary>
            public const string OverallAverageTotal = "OverallAverageTotal";

            /// <summary>
            /// OverallAverageGames
            /// </summary>
            public const string OverallAverageGames = "OverallAverageGames";

            /// <summary>
            /// OverallAverageScore
            /// </summary>
            public const string OverallAverageScore = "OverallAverageScore";

            /// <summary>
            /// RecurringChallengeHighestScore - this is a recurring challenge stat representing the highest achieved score for a dice game
            /// </summary>
            public const string RecurringChallengeHighestScore = "RecurringChallengeHighestScore";

            /// <summary>
            /// RecurringChallengeCompletions - Recurring Challenge stat representing # of games played
            /// </summary>
            public const string RecurringChallengeCompletions = "RecurringChallengeCompletions";

            /// <summary>
            /// PvPWageringTotalScore
            /// </summary>
            public const string PvPWageringTotalScore = "PvPWageringTotalScore";

            /// <summary>
            /// PvPWageringTotalGames
            /// </summary>
            public const string PvPWageringTotalGames = "PvPWageringTotalGames";

            /// <summary>
            /// PvPWageringGamesWon
            /// </summary>
            public const string PvPWageringGamesWon = "PvPWageringGamesWon";
            #endregion Fixed Stats

            #region Key Generation
            /// <summary>
            /// Gets the stat for the specified Biggest Winner level
            /// </summary>
            /// <param name="level">The level</param>
            /// <returns>The stat</returns>
            public static string GetBiggestWinnerLevelStat(int level)
            {
                // The level is appended with no separator, so level 3 gives "BiggestWinnerLevel3".
                // GetLevelFromBiggestWinnerStat depends on the prefix being exactly
                // GetBiggestWinnerLevelPrefix().
                return string.Format("{0}{1}", GetBiggestWinnerLevelPrefix(), level);
            }

            /// <summary>
            /// Gets the biggest winner level prefix
            /// </summary>
            /// <returns>The stat</returns>
            public static string GetBiggestWinnerLevelPrefix()
            {
                // Generation and parsing both read this value, so changing it changes every key
                // built and parsed with it. Stats already stored under the old text would no
                // longer parse to a level.
                return "BiggestWinnerLevel";
            }
            #endregion Key Generation

            #region Key Parsing
            /// <summary>
            /// Parses the specified stat as a Biggest Winner Level stat
            /// </summary>
            /// <param name="stat">The stat</param>
            /// <returns>The stat</returns>
            public static string GetLevelFromBiggestWinnerStat(string stat)
            {
                // This removes the first 18 characters (the prefix length) without checking that
                // they are the prefix, so "BiggestWinnerLevel3" gives "3". A stat shorter than the
                // prefix throws ArgumentOutOfRangeException, and a null stat throws
                // NullReferenceException. The result is a string, not a number.
                return stat.Remove(0, GetBiggestWinnerLevelPrefix().Length);
            }
            #endregion Key Parsing
        }

        /// <summary>
        /// A class containing constants for the Master Showdown
        /// </summary>
        public static class MasterShowdown
        {
            #region Fixed Stats
            /// <summary>
            /// The prefix of the stat containing the user's highest defeated master tier in Master Showdown
            /// </summary>
            public const string DmsMaxDefeatedMasterTierPrefix = "DmsMaxDefeatedMasterTier";

            /// <summary>
            /// DmsGamesPlayed
            /// </summary>
            public const string DmsGamesPlayed = "DmsGamesPlayed";

            /// <summary>
            /// DmsGamesWon
            /// </summary>
            public const string DmsGamesWon = "DmsGamesWon";

            /// <summary>
            /// DmsTotalScore
            /// </summary>
            public const string DmsTotalScore = "DmsTotalScore";

            /// <summary>
            /// DmsAverageGames
            /// </summary>
            public const string DmsAverageGames = "DmsAverageGames";

            /// <summary>
            /// DmsAverageTotal
            /// </summary>
            public const string DmsAverageTotal = "DmsAverageTotal";

            /// <summary>
            /// DmsAverageScore
            /// </summary>
            public const string DmsAverageScore = "DmsAverageScore";            

            /// <summary>
            /// The user's lifetime DMS season currency sum
            /// </summary>
            public const string LifetimeDmsSeasonEventCurrency = "LifetimeDmsSeasonEventCurrency";            
            #endregion Fixed Stats

            #region Key Parsing
            /// <summary>
            /// Parses a stat to determine the tier number from a stat generated by <see cref="GetDmsMaxDefeatedMasterTierStat"/>
            /// </summary>
            /// <param name="stat">The stat to parse</param>
            /// <returns>The tier of the stat</returns>
            public static string GetTierFromDmsMaxDefeatedMasterTierStat(string stat)
            {
                // As with the Biggest Winner parser, this drops the first 24 characters (the
                // prefix length) without checking them, so "DmsMaxDefeatedMasterTier5" gives "5".
                // A shorter stat throws ArgumentOutOfRangeException, and a null stat throws
                // NullReferenceException.
                return stat.Remove(0, DmsMaxDefeatedMasterTierPrefix.Length);
            }
            #endregion Key Parsing

            #region Key Generation
            /// <summary>
            /// Gets the stat modeling the highest defeated Master tier for a user
            /// </summary>
            /// <param name="tier">The tier</param>
            /// <returns>The stat</returns>
            public static string GetDmsMaxDefeatedMasterTierStat(int tier)
            {
                // The tier is appended directly after the constant prefix, so tier 5 gives
                // "DmsMaxDefeatedMasterTier5", and GetTierFromDmsMaxDefeatedMasterTierStat turns
                // that back into "5".
                return string.Format("{0}{1}", DmsMaxDefeatedMasterTierPrefix, tier);
            }
            #endregion Key Generation
        }

        /// <summary>
        /// A class containing constants for the tournaments
        /// </summary>
        public static class Tournaments
        {
            #region Winning Stats
            /// <summary>
            /// The number of times a user won a tournament entitled "Winner's Circle"
            /// </summary>
            public const string WinnerCircle = "WinnerCircleTournament";

            /// <summary>
            /// The number of times a user won a tournament entitled "Winner's Circle (Premium)"
            /// </summary>
            public const string WinnerCirclePremium = "WinnerCirclePremiumTournament";

            /// <summary>
            /// The number of times a user won a tournament entitled "Honorable Mention"
            /// </summary>
            public const string HonorableMention = "HonorableMentionTournament";

            /// <summary>
            /// The number of times a user won a tournament entitled "Honorable Mention (Premium)"
            /// </summary>
            public const string HonorableMentionPremium = "HonorableMentionPremiumTournament";

            /// <summary>
            /// Win - total number of times win any tournament 
            /// </summary>
            public const string Win = "WinTournament";

            /// <summary>
            /// Win (Premium) - total number of times  win any (premium) tournament 
            /// </summary>
            public const string WinPremium = "WinPremiumTournament";

            /// <summary>
            /// The number of times a user won a fast play tournament
            /// </summary>
            public const string WinFastPlay = "WinFastPlay";

            /// <summary>
            /// The number of fast plays completed
            /// </summary>
            public const string FastPlaysCompleted = "FastPlaysCompleted";

            /// <summary>
            /// The number of tournaments a user has participated in at least once without leaving at the end
            /// </summary>
            public const string TournamentsCompleted = "TournamentsCompleted";

            /// <summary>
            /// A stat that tracks the number of times a user has won FastPlay; users can unlock profile vanity items for meeting stat criteria
            /// </summary>
            public const string VanityFrameWinFastPlay = "VanityFrameWinFastPlay";

            /// <summary>
            /// A stat that tracks the number of times a user has won a Tournament; users can unlock profile vanity items for meeting stat criteria
            /// </summary>
            public const string VanityFrameWinTournament = "VanityFrameWinTournament";
            #endregion Winning Stats

            #region Ranked Play Stats

            /// <summary>
            /// Ranked Play Legendary
            /// </summary>
            public const string RankedPlayLegendary = "RankedPlayLegendary";

            /// <summary>
            /// The ranked play tier that the user has reached the most times
            /// </summary>
            public const string RankedPlayHighestLevelReached = "RankedPlayHighestLevel";

            /// <summary>
            /// Reached master tier 
            /// </summary>
            public const string RankedPlayReachedMaster = "RankedPlayReachedMaster";

            /// <summary>
            /// The user's lifetime tournament season event currency sum
            /// </summary>
            public const string LifetimeTournamentSeasonEventCurrency = "LifetimeTournamentSeasonEventCurrency";

            #endregion Ranked Play Stats

            #region Key Generation
            /// <summary>
            /// Gets a stat to report a user participation in a tournament of the specified tier
            /// </summary>
            /// <param name="tierIndex">The tierIndex of the tournament that the user participated in.
            /// make sure to subtract one from the tier before calling this method
            /// </param>
            /// <returns>The stat</returns>
            public static string GetRankedPlayTierStat(int tierIndex)
            {
                // The index is appended as given, so callers pass tier minus one. Tier 1 should
                // become "RankedPlayTier0". Passing the tier itself shifts every key up by one.
                return string.Format("{0}{1}", GetRankedPlayTierPrefix(), tierIndex);
            }

            /// <summary>
            /// Gets the reported ranked play tier prefix
            /// </summary>
            /// <returns>The stat</returns>
            public static string GetRankedPlayTierPrefix()
            {
                // GetRankedPlayTierStat builds on this prefix, so a change here changes every
                // ranked play tier key.
                return "RankedPlayTier";
            }

            /// <summary>
            /// Gets the stat denoting the number of times a user won a fast play tournament in the given tier
            /// </summary>
            /// <param name="tierName">The tier</param>
            /// <returns>The stat</returns>            
            public static string GetWinFastPlayTierStat(string tierName)
            {
                // Spaces are removed from the tier name so the key is one word: "Gold Tier" gives
                // "WinFastPlayGoldTier". Other characters, such as tabs, are kept as they are. A
                // null tierName throws NullReferenceException.
                var stat = string.Format("{0}{1}", WinFastPlay, tierName.Replace(" ", ""));                
                return stat;
            }

             /// <summary>
            /// Gets the stat denoting the number of times a user played any game in the given fd tier
            /// </summary>
            /// <param name="tierName">The tier</param>
            /// <returns>The stat</returns>
            public static string GetFastPlaysCompletedTierStat(string tierName)
            {
                // The same space removal as GetWinFastPlayTierStat, on the FastPlaysCompleted
                // prefix, so "Gold Tier" gives "FastPlaysCompletedGoldTier". A null tierName
                // throws NullReferenceException.
                return string.Format("{0}{1}", FastPlaysCompleted, tierName.Replace(" ",""));
            }
            #endregion Key Generation
        }

 	    /// <summary>
        /// A class containing values for stats regarding prize boxes
        /// </summary>
        public static class PrizeBoxes
        {
            /// <summary>
            /// Both prefixes end with a dot, so the appended key is separated by it: "coins" gives
            /// "PrizeBox.TimesCommodityReceived.coins". Keys are matched by their exact text, so
            /// editing these strings produces different keys.
            /// </summary>
            private const string TimesCommodityReceived = "PrizeBox.TimesCommodityReceived.";
            /// <summary>
            /// The literal text here differs from the constant's name. Only the string value ends
            /// up in the key.
            /// </summary>
            private const string TimesClaimed = "PrizeBox.TimedClaimed.";
            
            /// <summary>
            /// Gets the number of times a player has received the specified commodity from opening a prize box
            /// </summary>
            /// <param name="commodityKey">The commodity to check</param>
            /// <returns>The stat</returns>
            public static string GetTimesCommodityReceivedStat(string commodityKey)
            {
                // A null commodityKey formats as empty and gives just the prefix with its trailing
                // dot.
                return string.Format("{0}{1}",TimesCommodityReceived, commodityKey);
            }
            
            /// <summary>
            /// Gets the number of times a player has claimed the specified prize box type
            /// </summary>
            /// <param name="prizeBoxType">The type to check</param>
            /// <returns>The stat</returns>
            public static string GetTimesClaimedStat(string prizeBoxType)
            {
                // The prize box type is appended after the dot unchanged, including its case and
                // any spaces.
                return string.Format("{0}{1}", TimesClaimed, prizeBoxType);
            }
        }

  	    /// <summary>
        /// A class containing values for stats regarding the gifting game
        /// </summary>
        public static class GiftingGame
        {
            /// <summary>
            /// The number of gifts sent in the gifting game
            /// </summary>
            public const string GiftsSent = "GiftingGame.GiftsSent";

            /// <summary>
            /// The number of gifts received in the gifting game
            /// </summary>
            public const string GiftsReceived = "GiftingGame.GiftsReceived";
        }

        /// <summary>
        /// A class containing values for stats regarding the PvP wagering
        /// </summary>
        public static class PvPWagering
        {
            /// <summary>
            /// The number of wagering games a user has played
            /// </summary>
            public const string NumberOfGamesCompleted = "PvPWagering.NumberOfGamesCompleted";            
        }

        /// <summary>
        /// A class containing values for stats regarding ranked play
        /// </summary>
        public static class RankedPlay
        {
            /// <summary>
            /// The user's lifetime ranked play season event currency sum
            /// </summary>
            public const string LifetimeRankedPlaySeasonEventCurrency = "LifetimeRankedPlaySeasonEventCurrency";
            /// <summary>
            /// Lifetime count of ranked play season games for the user.
            /// </summary>
            public const string LifetimeRankedPlaySeasonGamesPlayed = "LifetimeRankedPlaySeasonGamesPlayed";
            /// <summary>
            /// Lifetime sum of ranked play season score for the user.
            /// </summary>
            public const string LifetimeRankedPlaySeasonScore = "LifetimeRankedPlaySeasonScore";
        }
    }
}
