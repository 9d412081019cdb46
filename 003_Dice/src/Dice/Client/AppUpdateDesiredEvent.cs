using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Raised when the server reports that a client update is available.
    /// </summary>
    public class AppUpdateDesiredEvent : IDomainEvent
    {
        public AppUpdateDesiredEvent()
        {
        }

        /// <summary>
        /// The ClientUpdate from the session open response; set before raising.
        /// </summary>
        public ClientUpdate UpdateData { get; set; }
    }
}
