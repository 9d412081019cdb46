using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Raised when the tournament lobby is opened.
    /// </summary>
    public class TournamentLobbyShownEvent : IDomainEvent
    {
        /// <summary>
        /// Context stays null unless the raiser sets it.
        /// </summary>
        public TournamentLobbyShownEvent()
        {
        }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public string Context { get; set; }
    }
}
