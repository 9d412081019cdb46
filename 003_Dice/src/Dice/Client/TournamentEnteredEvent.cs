using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Raised when user enters a new tournament.
    /// </summary>
    public class TournamentEnteredEvent : IDomainEvent
    {
        public TournamentEnteredEvent()
        {
        }

        /// <summary>
        /// Gets or sets the cost key.
        /// </summary>
        /// <value>The cost key.</value>
        public string CostKey { get; set; }

        /// <summary>
        /// Gets or sets the cost quantity.
        /// </summary>
        /// <value>The cost quantity.</value>
        public int CostQuantity { get; set; }

        /// <summary>
        /// Gets or sets the start context.
        /// </summary>
        /// <value>The start context.</value>
        public string StartContext { get; set; }

        /// <summary>
        /// Gets or sets the tournament identifier.
        /// </summary>
        /// <value>The tournament identifier.</value>
        public string TournamentId { get; set; }

        /// <summary>
        /// Gets or sets the type of the tournament. This is a string instead of enum to remove dependancies.
        /// </summary>
        /// <value>The type of the tournament.</value>
        public string TournamentType { get; set; }

        /// <summary>
        /// Gets or sets the new currency balance.
        /// </summary>
        /// <value>The new currency balance.</value>
        public int NewCurrencyBalance { get; set; }
    }
}
