/*
 * Domain event that carries the trigger for which push approval is requested.
 */
using TorneVik.Common;

namespace Dice.Client
{
    public class RequestPushApprovalEvent : IDomainEvent
    {
        public PushPromptTrigger Reason { get; set; }
    }
}
