using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Raised when user updates social auths on profile or someone account update.
    /// </summary>
    public class SocialAuthChangedEvent : IDomainEvent
    {
        /// <summary>
        /// Carries no data; listeners must reload the social auths themselves.
        /// </summary>
        public SocialAuthChangedEvent()
        {
        }
    }
}
