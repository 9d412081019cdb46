/*
 * String constants naming dice features, with a read-only collection that holds all twelve so
 * callers can enumerate them.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace TorneVik.Dice.Common
{
    public static class DiceFeatures {

        public const string RollValidation = "RollValidation";
        public const string TurnValidation = "TurnValidation";
        public const string NewCurrency = "NewCurrency";
        public const string TowerReward = "TowerReward";
        public const string MasterShowdownV2 = "MasterShowdownV2";
        public const string NoChallengeExpiry = "NoChallengeExpiry";
        public const string DmsSeasons = "DmsSeasons";
        public const string DiceBotLogicV2 = "DiceBotLogicV2";
        public const string PvPWagering = "PvPWagering";
        public const string ScratchersV2 = "ScratchersV2";
        public const string TreeClimb = "TreeClimb";
        public const string GiftingGame = "GiftingGame";

        /// <summary>
        /// A new constant must also be added to this list, or enumerating Features will not return
        /// it. AsReadOnly wraps the list so callers cannot add or remove entries, and the order
        /// follows the constants above.
        /// </summary>
        public static readonly ReadOnlyCollection<string> Features = new List<string>
	    {
	    	RollValidation,
            TurnValidation,
            NewCurrency,
            TowerReward,
	    	MasterShowdownV2,
            NoChallengeExpiry,
            DmsSeasons,
            DiceBotLogicV2,
            PvPWagering,
            ScratchersV2,
            TreeClimb,
            GiftingGame
	    }.AsReadOnly();
    }
}
