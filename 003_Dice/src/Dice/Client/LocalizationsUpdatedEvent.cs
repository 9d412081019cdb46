/*
 * Domain event with no payload; raising it is the whole signal.
 */
using TorneVik.Common;

namespace Dice.Client
{
   public class LocalizationsUpdatedEvent : IDomainEvent
   {
      public LocalizationsUpdatedEvent()
      {
      }
   }
}
