namespace TorneVik.Dice.Common
{
    /// <summary>
    ///     Constant values for store front context strings.
    /// </summary>
    /// <remarks>
    ///     Order these by area in the app, then alphabetical. Status: Active is our current list of used values;
    ///     Deprecated means new code shouldn't use it, and should eventually move out of our code base.
    /// </remarks>
    public static class StoreFrontContexts
    {
        /// <summary>
        /// Values are matched as raw strings elsewhere, so changing text breaks existing consumers.
        /// </summary>
        public const string BonusRollStore = "BonusRollStore"; //STATUS: Active

        public const string DiamondStore = "DiamondStore"; //STATUS: Active

        // This DOESN'T include (at the moment) Master Challenge
        public const string Gameboard = "Gameboard"; //STATUS: Active

        /// <summary>
        /// The four DMS entries name separate store entry points and must stay distinct.
        /// </summary>
        public const string DMSRewind = "DMSRewind"; //STATUS: Active

        public const string DMSExpired = "DMSExpired"; //STATUS: Active

        public const string DMSPayAhead = "DMSPayAhead"; //STATUS: Active

        public const string DMSResurrect = "DMSResurrect"; //STATUS: Active

        public const string NGMStartRankedGame = "NGMStartRankedGame"; //STATUS: Active

        /// <summary>
        /// Deprecated values remain so existing senders still match; new code should use
        /// NGMStartRankedGame.
        /// </summary>
        public const string RankedPlayStartGame = "RankedPlayStartGame"; //STATUS: Deprecated

        public const string SitAndGoEnter = "SitAndGoEnter"; //STATUS: Deprecated

        public const string TournamentsEnter = "TournamentsEnter"; //STATUS: Deprecated

        public const string NewUserOffers = "NewUserOffers"; //STATUS: Active

        /// <summary>
        /// Not a store location; it labels leaving the store without buying.
        /// </summary>
        public const string ExitStoreWithoutPurchase = "ExitStoreWithoutPurchase"; //STATUS: Active

        public const string ScratchersStore = "ScratchersStore"; //STATUS: Active

        public const string VanityDiceStore = "VanityDiceStore"; //STATUS: Active

        public const string ScratcherPrize = "ScratcherPrize"; //STATUS: Active

        public const string DirectSaleOffers = "DirectSaleOffers"; //STATUS: Active
    }
}
