using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Raised when the rivalry view is opened or hidden.
    /// </summary>
    public class RivalryStatsOpenedEvent : IDomainEvent
    {
        public RivalryStatsOpenedEvent()
        {
        }

        /// <summary>
        /// If is open 
        /// </summary>
        /// <value><c>true</c> if is open; otherwise, <c>false</c>.</value>
        public bool IsOpen
        {
            get;
            set;
        }
    }
    
}
