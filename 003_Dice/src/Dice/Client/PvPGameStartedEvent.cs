using TorneVik.Common;
using Dice.Client.Modules.Game;

namespace Dice.Client
{
    /// <summary>
    /// Raised when we're starting a PvP game
    /// </summary>
    public class PvPGameStartedEvent : IDomainEvent
    {
        public PvPGameStartedEvent()
        {            
        }

        /// <summary>
        /// Null unless the raiser sets it.
        /// </summary>
        public Game Game { get; set; }
    }
}
