/*
 * Domain event carrying an IndeterminateOperation; the parameterless constructor leaves Operation
 * null until it is set.
 */
using TorneVik.Common;

namespace Dice.Client
{
    public class IndeterminateOperationChangedEvent : IDomainEvent
    {
        public IndeterminateOperationChangedEvent()
        {
        }

        public IndeterminateOperationChangedEvent(IndeterminateOperation op)
        {
            Operation = op;
        }

        public IndeterminateOperation Operation { get; set; }    
    }
}
