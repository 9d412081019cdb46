using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Raised with the push prompt kind and whether the user accepted it.
    /// </summary>
    public class UserPromisedToApprovePushEvent : IDomainEvent
    {
        public UserPromisedToApprovePushEvent()
        {
        }

        /// <summary>
        /// The kind of push request.
        /// </summary>
        public PushPromptTrigger Context
        {
            get;
            set;
        }

        /// <summary>
        /// Whether or not the user accepted the prompt.
        /// </summary>
        public bool DidAccept
        {
            get;
            set;
        }
    }
}
