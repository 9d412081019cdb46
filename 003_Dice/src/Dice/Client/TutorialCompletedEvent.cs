using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Raised when first level tutorial is completed or skipped.
    /// </summary>
    public class TutorialCompletedEvent : IDomainEvent
    {
        public TutorialCompletedEvent()
        {
        }

        /// <summary>
        /// Gets or sets if tutorial was skipped earlier using a skip button.
        /// </summary>
        /// <value><c>true</c> if skipped; otherwise, <c>false</c>.</value>
        public bool Skipped { get; set; }
    }
}
